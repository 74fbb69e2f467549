/*
 * Builds the main view without a navigation bar and registers its two tab views in the shared
 * App.TabContents under fixed keys.
 */
using talreZa.Commerce.App.ViewModels;

namespace talreZa.Commerce.App.Views;

public partial class MainPage : ContentView
{
    public MainPage()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        // Each key keeps its first view, so a later MainPage leaves earlier views registered.
        if (!App.TabContents.ContainsKey("LoyaltyBenefit"))
        {
            App.TabContents.Add("LoyaltyBenefit", loyaltybenefit);
        }
        if (!App.TabContents.ContainsKey("Customer"))
        {
            App.TabContents.Add("Customer", loyalty);
        }
    }
}
