using talreZa.Commerce.App.ViewModels;

namespace talreZa.Commerce.App.Views;

public partial class OrderPage : ContentPage
{
	public OrderPage()
	{
		// Builds the XAML page, including its OrderViewModel.
		InitializeComponent();

		// The view model rebuilds the cart inside this host and keeps the cart's list view.
		var model = (OrderViewModel)BindingContext;
		model.CartView = cartView;
		model.InitializeCartModel(cartView);
		shoppingCart.GetListView(model);
	}

	/// <summary>
	/// Each time the page is shown it loads the catalog and opens on it, with Prev as "Home".
	/// </summary>
	protected override async void OnAppearing()
	{
		base.OnAppearing();
		await catalog.LoadCatalog();
		await ((OrderViewModel)BindingContext).InitializeCatalogModel();
	}
}
