using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.ViewModels;
using Syncfusion.Maui.DataGrid;
using Syncfusion.Maui.ListView;

namespace talreZa.Commerce.App.Views;

public partial class TransactionHistoryView : ContentView
{
	public TransactionHistoryView()
	{
		// InitializeComponent creates the XAML-declared view model that every binding here uses.
		InitializeComponent();
	}
}
