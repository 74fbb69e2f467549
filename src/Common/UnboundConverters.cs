using System.Globalization;

namespace talreZa.Commerce.App.Common;

// ProductView and TabbedPage add these to their resources, but nothing binds through them, so
// each hands its value on unchanged.

public abstract class UnboundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
}

public class LeftNavigationVisibilityConverter : UnboundConverter { }

public class RightNavigationVisibilityConverter : UnboundConverter { }

public class ProductListviewHeightConverter : UnboundConverter { }

public class ImageProductVisibilityConverter : UnboundConverter { }

public class TabContentItemTemplateConverter : UnboundConverter { }

public class TabContentIconConverter : UnboundConverter { }
