using talreZa.Commerce.App.ViewModels;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.DataSource.Extensions;
using Syncfusion.Maui.Picker;
using System.Linq;
using talreZa.Commerce.App.Models; 
namespace talreZa.Commerce.App.Views;

public partial class ProductView : ContentView
{
    public ProductView()
	{
		InitializeComponent();
		InitializeGroupDescriptor();
	}
    private void QuantityList_OkButtonClicked(object sender, PickerSelectionChangedEventArgs e)
    {
        if (BindingContext is ProductOrderViewModel productOrderViewModel)
        {
            var qty = e.NewValue;
            productOrderViewModel.Quantity = qty;
            // The total is computed and sent in work queued to the main thread, after the new
            // quantity has been stored.
            Device.InvokeOnMainThreadAsync(() =>
            {
                (BindingContext as ProductOrderViewModel).SelectedItem.Quantity = qty;
                decimal price = (BindingContext as ProductOrderViewModel).SelectedItem.Price;
                decimal condPrice = 0;
                if ((BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment != null && (BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment.Count > 0)
                {
                    foreach (talreZa.Commerce.App.Models.CondimentItem condiment in (BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment)
                    {
                        if (condiment.Price > 0)
                        {
                            condPrice = condPrice + condiment.Price;
                        }
                    }
                }
                // Only add-ons with a positive price count, and their sum is added per unit, e.g.
                // qty 2, price 5.00, add-ons 1.50 and 0 gives 2 × 6.50 = 13.00.
                decimal itemTotal = qty * (price + condPrice);
                // The view model is the message sender, so subscribers filter by it.
                MessagingCenter.Send(this.BindingContext as ProductOrderViewModel, "UpdateItemTotal", itemTotal);
            });
            // The picker is hidden at once and may close before the queued total has been sent.
            productOrderViewModel.IsQuantityVisible = false;
        }
    }
    
    public void InitializeGroupDescriptor()
    {
        // The check stops a second descriptor being added if this method runs again on the same
        // list.
        if (condiments.DataSource.GroupDescriptors.Any(x => x.PropertyName == "CondimentGroupID") != true)
        {
            condiments.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "CondimentGroupID",
                KeySelector = (object obj1) =>
                {
                    // Groups are keyed by Description, so condiment groups sharing a description
                    // fall under one header.
                    var item = (obj1 as CondimentGroupViewModel);
                    return item.Description;
                }
            });
        }
    }

    private void quantity_ValueChanged(object sender, Syncfusion.Maui.Inputs.ValueChangedEventArgs e)
    {
        Device.InvokeOnMainThreadAsync(() =>
        {
            int qty = 0;
            // If e.Value does not parse as an integer, qty stays 0, so the item quantity and the
            // announced total both become 0.
            Int32.TryParse(e.Value.ToString(), out qty);
            (BindingContext as ProductOrderViewModel).SelectedItem.Quantity = qty;
            decimal price = (BindingContext as ProductOrderViewModel).SelectedItem.Price;
            decimal condPrice = 0;
            if ((BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment != null && (BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment.Count > 0)
            {
                foreach (CondimentItem condiment in (BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment)
                {
                    if (condiment.Price > 0)
                    {
                        condPrice = condPrice + condiment.Price;
                    }
                }
            }
            decimal itemTotal = qty * (price + condPrice);
            MessagingCenter.Send(this.BindingContext as ProductOrderViewModel, "UpdateItemTotal", itemTotal);
        });
    }

    /// <summary>
    /// Dropping focus keeps the keyboard from opening, and the quantity picker is shown in its
    /// place.
    /// </summary>
    private void Entry_Focused(object sender, FocusEventArgs e)
    {
        (sender as Entry).Unfocus();
        (BindingContext as ProductOrderViewModel).IsQuantityVisible = true;
    }

    private void QuantityList_CancelButtonClicked(object sender, PickerSelectionChangedEventArgs e)
    {
        (BindingContext as ProductOrderViewModel).IsQuantityVisible = false;
    }
}
