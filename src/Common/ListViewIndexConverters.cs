using System.Collections;
using System.Globalization;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.ListView;

namespace talreZa.Commerce.App.Common;

/// <summary>
/// The position of a bound item in a list view's ItemsSource. A group header stands at the
/// place of its first item.
/// </summary>
internal static class ListViewIndex
{
    public static int Of(object item, object listView, out int count)
    {
        var items = ((listView as SfListView)?.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
        if (item is GroupResult group)
        {
            item = group.Items.Cast<object>().FirstOrDefault();
        }
        count = items.Count;
        return items.IndexOf(item);
    }
}

/// <summary>
/// Alternates the catalogue row colours.
/// </summary>
public class ListViewIndexToColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var key = ListViewIndex.Of(value, parameter, out _) % 2 == 0 ? "CatalogItemPrimary" : "CatalogItemAlternate";
        Application.Current.Resources.TryGetValue(key, out var color);
        return color;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// No padding above the first row, 5 above the others.
/// </summary>
public class ListViewIndexToPaddingConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return new Thickness(0, ListViewIndex.Of(value, parameter, out _) <= 0 ? 0 : 5, 0, 0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Cart rows sit flush under their item; the last row keeps a gap below it.
/// </summary>
public class ListViewIndexToMarginCartItemConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var index = ListViewIndex.Of(value, parameter, out var count);
        return new Thickness(0, 0, 0, index == count - 1 ? 10 : 0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Rounds the last cart row.
/// </summary>
public class ListViewIndexToCornerRadiusCondimentConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var index = ListViewIndex.Of(value, parameter, out var count);
        return index == count - 1 ? 10f : 0f;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Rounds the first group header.
/// </summary>
public class ListViewIndexToCornerRadiusGroupConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return ListViewIndex.Of(value, parameter, out _) == 0 ? 10f : 0f;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// A gap above every group header but the first.
/// </summary>
public class ListViewIndexToMarginGroupHeaderConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return new Thickness(0, ListViewIndex.Of(value, parameter, out _) <= 0 ? 0 : 10, 0, 0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
