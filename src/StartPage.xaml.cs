namespace talreZa.Commerce.App;

public partial class StartPage : ContentPage
{
    public StartPage()
	{
		InitializeComponent();
        // Hides the bar only when this page sits inside a NavigationPage.
        NavigationPage.SetHasNavigationBar(this, false);
    }
}
