/*
 * Backs the tabbed shell. The constructor records device identity in Settings, reads the login
 * state and sets the specials badge, then builds three commands. SettingsCommand moves to the
 * settings tab and sends a settings navigation message, while AcceptUpgrade and RejectUpgrade
 * answer the update prompt shown through DisplayUpdateMessage.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using Syncfusion.Maui.TabView;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace talreZa.Commerce.App.ViewModels
{
    public class TabbedPageViewModel : BaseViewModel
    {
        public bool UserAuthenticated
        {
            get => _userAuthenticated;
            set => SetProperty(ref _userAuthenticated, value);
        }

        public string SpecialBadgeText
        {
            get => _specialBadgeText;
            set => SetProperty(ref _specialBadgeText, value); 
        }

        public string HeaderUpdateText
        {
            get => _headerUpdateText;
            set => SetProperty(ref _headerUpdateText, value);
        }

        public string ContentUpdateText
        {
            get => _contentUpdateText;
            set => SetProperty(ref _contentUpdateText, value);
        }
        
        public bool DisplayUpdateMessage
        {
            get => _displayUpdateMessage; 
            set => SetProperty(ref _displayUpdateMessage, value); 
        }

        public ICommand SettingsCommand {get; set;}
        public ICommand AcceptUpgrade {get; set;}

        public ICommand RejectUpgrade {get; set;}

        private ObservableCollection<TabItem> _tabItems;
        private bool _userAuthenticated;
        private string _specialBadgeText = string.Empty;
        private string _headerUpdateText = string.Empty;
        private string _contentUpdateText = string.Empty;
        private bool _displayUpdateMessage;

        private IPlatformMethods _platformMethods;

        public TabbedPageViewModel()
        {
            _platformMethods = ServiceHelper.GetService<IPlatformMethods>();
            // UserAuthenticated is captured from Settings.IsLoggedIn once, at construction.
            UserAuthenticated = Models.Settings.IsLoggedIn;
            // DeviceId, DeviceModel and DevicePlatform are stored here. SignupViewModel later
            // copies them into the user record it registers.
            Models.Settings.DeviceId = _platformMethods.GetDeviceID();
            Models.Settings.DeviceModel = Microsoft.Maui.Devices.DeviceInfo.Model;
            Models.Settings.DevicePlatform = Microsoft.Maui.Devices.DeviceInfo.Platform.ToString();
            // The badge reads "new" when Config.NewSpecial is set and is empty otherwise.
            SpecialBadgeText = Config.NewSpecial ? "new" : string.Empty;
            
            SettingsCommand = new Command<object>((param) =>
            {
                // Does nothing unless the user is authenticated.
                if (UserAuthenticated)
                {
                    // Settings sits at index 3 when EnableXpressOrdering is on and at 2 otherwise.
                    // The view's SfTabView is moved only when it is passed as the parameter, but
                    // the index is stored either way.
                    Models.Settings.CurrentSelectedTabIndex = Models.Settings.EnableXpressOrdering ? 3 : 2;
                    if(param is SfTabView tabView) {
                        tabView.SelectedIndex = Models.Settings.CurrentSelectedTabIndex;
                    }
                    WeakReferenceMessenger.Default.Send(new AboutPageNavigationMessage(PageState.Settings));
                }
            });

            AcceptUpgrade = new Command(()=>{
                _platformMethods.UpdateApp();
            });

            RejectUpgrade = new Command(()=>{
                // A forced upgrade leaves no way to decline, so rejecting closes the app.
                // Otherwise the prompt is just hidden.
                if(Models.Settings.ForceUpgradeApp){
                    _platformMethods.CloseApp();
                }else{
                    DisplayUpdateMessage = false;
                }
            });
        }
    }
}
