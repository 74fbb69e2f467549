using System.Globalization;

namespace talreZa.Commerce.App.Common;

/// <summary>
/// Turns an event's args into the command parameter. Item events hand on their args; an event
/// with bare EventArgs (Loaded) hands on the sender, the list view itself.
/// </summary>
public class EventArgsConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value?.GetType() == typeof(EventArgs) ? parameter : value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
