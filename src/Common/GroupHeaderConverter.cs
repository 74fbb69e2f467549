using System.Globalization;
using Syncfusion.Maui.DataSource;
using talreZa.Commerce.App.Models;

namespace talreZa.Commerce.App.Common;

/// <summary>
/// Shows a field of a cart group's first row; the parameter names the field. The rows of a group
/// share one server cart line, so any row carries its item's values.
/// </summary>
public class GroupHeaderConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var item = (value as GroupResult)?.Items.OfType<CartItemModel>().FirstOrDefault();
        if (item == null)
        {
            return null;
        }

        switch (parameter as string)
        {
            case "quantity":
                return item.Quantity.ToString();
            case "productname":
                return item.Description;
            case "itemtotal":
                return "$" + item.ItemTotal.ToString("###,##0.00");
            case "cartitemid":
                // DeleteItemCommand is a Command<string>.
                return item.ID.ToString();
            default:
                return null;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
