namespace talreZa.Commerce.App.Common;

public class ObservableRangeCollection<T> : MvvmHelpers.ObservableRangeCollection<T>
{
}
