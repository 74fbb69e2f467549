/*
 * Shows the cart list and groups its records by cart item ID once the XAML is built; callers can
 * reload the cart through the bound view model or pass the list control to an order view model.
 */
using System.Linq;
using System.Threading.Tasks;

namespace talreZa.Commerce.App.Views
{
	
	[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
	public partial class ShoppingCartView : global::Microsoft.Maui.Controls.ContentView
	{
		
		public ShoppingCartView()
		{
			InitializeComponent();
			// Must follow InitializeComponent, which creates the cart control this reads.
			InitializeGroupDescriptor();
		}

		public void InitializeGroupDescriptor()
        {
            // The check stops a second ID grouping being added if this public method is called
            // again.
            if (!this.cart.DataSource.GroupDescriptors.Any(x => { return x.PropertyName == "ID"; }))
            {
                this.cart.DataSource.GroupDescriptors.Add(new Syncfusion.Maui.DataSource.GroupDescriptor()
                {
                    PropertyName = "ID",
                    KeySelector = (object record) =>
                    {
                        var cartItem = record as talreZa.Commerce.App.Models.CartItemModel;
                        return cartItem.ID;
                    },
                });
            }
        }

		public async Task LoadCart()
		{
			// If the binding context is any other type, nothing loads.
			if (BindingContext is talreZa.Commerce.App.ViewModels.ShoppingCartViewModel _model)
			{
				await _model.LoadShoppingCart(false);
			}
		}

		public void GetListView(talreZa.Commerce.App.ViewModels.OrderViewModel model)
		{
			// Lets the order view model reach the cart list directly.
			model.CartListView = cart;
		}
	}
}
