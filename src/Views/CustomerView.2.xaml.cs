using talreZa.Commerce.App.ViewModels;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.Barcode;
using talreZa.Commerce.App.Common;

namespace talreZa.Commerce.App.Views;

public partial class CustomerView : ContentView
{
	/// <summary>
	/// Sets no BindingContext, so the XAML bindings resolve against the inherited one.
	/// </summary>
	public CustomerView()
	{
		// Builds the XAML tree; named elements stay null until this runs.
		InitializeComponent();
	}
}
