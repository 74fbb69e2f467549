/*
 * Shows a tab strip whose tapped index is saved in the shared Settings value before the page pops
 * itself off the navigation stack, and that saved index is reapplied whenever the page appears.
 */
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.ViewModels;

namespace talreZa.Commerce.App;

public partial class SettingPage : ContentPage
{
	public SettingPage()
	{
		InitializeComponent();
        Microsoft.Maui.Controls.NavigationPage.SetHasNavigationBar(this, false);
    }

    private void navTab_TabItemTapped(object sender, Syncfusion.Maui.TabView.TabItemTappedEventArgs e)
    {
        // Indices 1 to 3 are stored as they are, and any other value, including 0 or a negative
        // index, is stored as 0.
        switch (navTab.SelectedIndex)
        {
            case 1:
                {
                    Settings.CurrentSelectedTabIndex = 1;
                    break;
                }
            case 2:
                {
                    Settings.CurrentSelectedTabIndex = 2;
                    break;
                }
            case 3:
                {
                    Settings.CurrentSelectedTabIndex = 3;
                    break;
                }
            default:
                Settings.CurrentSelectedTabIndex = 0;
                break;
        }
        try
        {
            // Pops the top page without animation, and the returned task is not awaited.
            Application.Current.MainPage.Navigation.PopAsync(false);
        }
        catch (Exception)
        {

        }
    }
    protected override void OnAppearing()
    {
        // Reapplies the index saved by the last tap, so reopening the page shows the tab chosen
        // before.
        navTab.SelectedIndex = Settings.CurrentSelectedTabIndex;
    }

}
