using System.Globalization;

namespace talreZa.Commerce.App.Common;

/// <summary>
/// The expand/collapse arrow of a catalogue group header.
/// </summary>
public class BoolToImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return new ImageResourceExtension
        {
            Source = value is true
                ? "talreZa.Commerce.App.Resources.AppIcon.arrow_down.png"
                : "talreZa.Commerce.App.Resources.AppIcon.arrow_right.png"
        }.ProvideValue(null);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
