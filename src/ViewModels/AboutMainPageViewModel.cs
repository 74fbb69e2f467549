/*
 * Holds the About and Settings child view models for one page, and the methods here leave at most
 * one of them active, whether they are called directly or driven by navigation messages. The
 * constructor builds both children inactive and then registers for AboutPageNavigationMessage. Any
 * sender in the app can then switch the shown section while this instance is alive, since
 * WeakReferenceMessenger holds recipients only weakly.
 */
using CommunityToolkit.Mvvm.Messaging;
using talreZa.Commerce.App.Common;
using System.Runtime.CompilerServices;

namespace talreZa.Commerce.App.ViewModels;

public class AboutMainPageViewModel : BaseViewModel
{
    private AboutViewModel _aboutViewModel;
    private SettingsViewModel _settingsViewModel;

    public AboutViewModel AboutViewModel
    {
        get => _aboutViewModel;
        set => SetProperty(ref _aboutViewModel, value);
    }

    public SettingsViewModel SettingsViewModel
    {
        get => _settingsViewModel;
        set => SetProperty(ref _settingsViewModel, value);
    }

    public AboutMainPageViewModel()
    {

        AboutViewModel = new AboutViewModel();
        AboutViewModel.Active = false;

        SettingsViewModel = new SettingsViewModel();
        SettingsViewModel.Active = false;
        // Registration happens only after both children exist, because the message handler
        // dereferences them.
        Receive();

    }

    public void LoadAboutUs()
    {
        AboutViewModel.Active = true;
        SettingsViewModel.Active = false;
        // The flags are switched before the content is built; LoadSettings has no matching load
        // call.
        AboutViewModel.LoadAboutUs();
    }

    public void LoadSettings()
    {
        AboutViewModel.Active = false;
        SettingsViewModel.Active = true;
    }

    public void Receive()
    {
        // The handler ignores the recipient argument r and forwards only the PageState carried by
        // the message.
        WeakReferenceMessenger.Default.Register<AboutPageNavigationMessage>(this, (r, m) =>
        {
            OnMessageReceived(m.Value);
        });
    }

    /// <summary>
    /// Settings and Main are checked separately; Home (sent after log out, clear data and delete
    /// account) returns to the first tab as Main does.
    /// </summary>
    private void OnMessageReceived(PageState value)
    {
        // A PageState matching neither check falls through both branches and changes nothing.
        if (value == PageState.Settings)
        {
            AboutViewModel.Active = false;
            SettingsViewModel.Active = true;
        }
        if (value == PageState.Main || value == PageState.Home)
        {
            AboutViewModel.Active = false;
            SettingsViewModel.Active = false;

            // RESET THE SETTING BACK TO INDEX ZERO!
            ContentPage contentPage = null;
            // If the "MainPage" key is missing, maps to null or is not a TabbedPage, the tab reset
            // is skipped while both children stay inactive.
            if (App.PageContents.ContainsKey("MainPage"))
            {
                contentPage = App.PageContents["MainPage"];
                if(contentPage != null)
                {
                    (contentPage as TabbedPage)?.SetTabviewIndex(0); // fall back to zero
                    (contentPage as TabbedPage)?.SetContentTabview();
                }
            }
        }
    }
}
