/*
 * Code-behind for a customer view that, once bound to a CustomerViewModel, shows a waiting message
 * for the loyalty points and sets the view model's XDimension from the device's size class and
 * idiom.
 */
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.ViewModels;
using System.Windows.Input;
using CommunityToolkit.Maui.Core.Extensions;
using Syncfusion.Maui.DataGrid;
using talreZa.Commerce.App;
using Microsoft.Extensions.DependencyInjection;
namespace talreZa.Commerce.App.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CustomerView : ContentView
{
    public CustomerView()
    {
        InitializeComponent();
    }
    /// <summary>
    /// LoadCustomerInfo needs BindingContext to be a CustomerViewModel; this overload sets it, but
    /// the parameterless one does not.
    /// </summary>
    public CustomerView(CustomerViewModel model)
    {
        InitializeComponent();

        BindingContext = model;
    }

    #region Local Consts

    const int _smallWidthResolution = 829;
    const int _smallHeightResolution = 1793;
    const int _mediumWidthResolution = 1440;
    const int _mediumHeightResolution = 2688;

    #endregion

    public async Task LoadCustomerInfo()
    {
        (BindingContext as CustomerViewModel).LoyaltyPointTitle = "Updating points balance, please wait";

        // Small and medium devices both get 4, so only larger screens reach the idiom check below.
        if (Utility.IsASmallDevice())
        {
            (BindingContext as CustomerViewModel).XDimension = 4;
        }
        else if (Utility.IsAMediumDevice())
        {
            (BindingContext as CustomerViewModel).XDimension = 4;
        }
        else
        {
            // On a larger screen a phone gets 6 and a tablet gets 14, while any other idiom, such
            // as desktop, keeps its current XDimension.
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                (BindingContext as CustomerViewModel).XDimension = 6;
            }
            else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                (BindingContext as CustomerViewModel).XDimension = 14;
            }
        }
    }
}
