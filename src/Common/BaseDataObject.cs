namespace talreZa.Commerce.App.Common;

/// <summary>
/// A bound data item that notifies through SetProperty.
/// </summary>
public class BaseDataObject : ObservableObject
{
}
