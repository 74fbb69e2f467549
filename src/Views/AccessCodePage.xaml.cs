namespace talreZa.Commerce.App.Views;
public partial class AccessCodePage : ContentView
{
	public AccessCodePage()
	{
		// MainPage replaces the XAML-declared view model with its own AccessCodeViewModel.
		InitializeComponent();
	}
}
