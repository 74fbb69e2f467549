/*
 * Shared bindable state for the app's view models: each property stores its value through
 * SetProperty from ObservableObject, so bound views are notified when it changes. Beyond these
 * flags, SetBusyIndicator pushes a loading flag into the view model of the current tabbed or
 * settings page, reached through the NavigationPage at Application.Current.MainPage. LoadTopic
 * fetches the special and about-us content, compares modification stamps with the persisted
 * Settings values, and then updates Settings, Config and the tab badge.
 */
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
namespace talreZa.Commerce.App.ViewModels
{
    public class BaseViewModel : ObservableObject
    {
        bool isBusy = false;
        bool isXpress;
        bool _customerLoyaltyVisible = false;
        private bool isLoyalty = true;
        private int padding = 10;
        private bool isLoading = false;
        private bool isLoadingForSetting = false;
        private bool active = false;
        private string loadingText = string.Empty;
        /// <summary>
        /// Read once for each instance at construction, so a later login change reaches HomeVisible
        /// only when the property is set.
        /// </summary>
        bool _homeVisible = !Settings.IsLoggedIn ;
        string title = string.Empty;

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public bool IsLoyalty
        {
            get => isLoyalty;
            set => SetProperty(ref isLoyalty, value);
        }

        public bool IsXpress
        {
            get => isXpress;
            set => SetProperty(ref isXpress, value);
        }

        public int Padding
        {
            get => padding;
            set => SetProperty(ref padding, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public bool IsLoadingForSetting
        {
            get => isLoadingForSetting;
            set => SetProperty(ref isLoadingForSetting, value);
        }

        public bool Active
        {
            get => active;
            set => SetProperty(ref active, value);
        }

        public string LoadingText
        {
            get => loadingText;
            set => SetProperty(ref loadingText, value);
        }

        public bool HomeVisible
        {
            get => _homeVisible;
            set => SetProperty(ref _homeVisible, value);
        }

        public bool CustomerLoyaltyVisible
        {
            get => _customerLoyaltyVisible;
            // Only derived view models may change this flag.
            protected set => SetProperty(ref _customerLoyaltyVisible, value);
        }

        /// <summary>
        /// The direct cast means MainPage must be a NavigationPage or this throws. A current page
        /// that is neither a TabbedPage nor a SettingPage is left untouched, and each matched page
        /// is expected to carry the matching view model as its BindingContext.
        /// </summary>
        public void SetBusyIndicator(bool busy)
        {
            var page = ((NavigationPage)(Application.Current.MainPage)).CurrentPage;
            if (page != null)
            {
                if (page is TabbedPage)
                {
                    var tabbedPageModel = (page as TabbedPage).BindingContext as TabbedPageViewModel;

                    tabbedPageModel.IsLoading = busy;
                }
                if (page is SettingPage)
                {
                    var settingPageModel = (page as SettingPage).BindingContext as SettingPageViewModel;
                    settingPageModel.IsLoading = busy;
                }
            }
        }

        public async Task LoadTopic()
        {
            var dataService = ServiceHelper.GetService<IProductService>();

            var utcNow = DateTime.UtcNow;
            var special = await dataService.GetSpecial(utcNow);
            if (special != null)
            {
                // TryParse leaves 0 when a stamp is missing or not a number, so an unparsable
                // server stamp never counts as newer. Example: server "200" and local "150" give
                // 150 < 200, so the special is marked new and stored.
                long serverLastMod = 0, localLastMod = 0;
                long.TryParse(special.ServerModifiedDate, out serverLastMod);
                long.TryParse(Settings.LastModifiedSpecial, out localLastMod);

                // On first installation the special is marked new even when the two stamps are
                // equal.
                Config.NewSpecial = Settings.FirstInstallation ||
                                    localLastMod < serverLastMod;

                // The body and stamp are stored only when no special is saved yet or the server
                // copy is newer; the badge then shows "new" only if Config.NewSpecial was set
                // above.
                if (string.IsNullOrEmpty(Settings.Special) || localLastMod < serverLastMod)
                {
                    Settings.LastModifiedSpecial = special.ServerModifiedDate;
                    Settings.NewSpecial = special.Body;
                    var page = ((NavigationPage)(Application.Current.MainPage)).CurrentPage;
                    if (page != null && page is TabbedPage)
                    {
                        ((page as TabbedPage).BindingContext as TabbedPageViewModel).SpecialBadgeText = Config.NewSpecial ? "new" : string.Empty;
                    }
                }
            }

            var aboutUs = await ServiceHelper.GetService<ISettingsService>().GetAboutUs();
            if (aboutUs != null)
            {
                // The about-us body is stored on every non-null fetch, and the update flag is
                // taken from the server response.
                Config.NeedUpdateAboutUs = aboutUs.NeedUpdate;
                Settings.NewAboutUs = aboutUs.Body;            
            }
        }

        public void SetWebViewBackgroundColor(Color color)
        {
            // Appends to the static WebView handler mapper, so the callback applies to every
            // WebView mapped afterwards rather than to a single view.
            WebViewHandler.Mapper.AppendToMapping("WebViewCustomisation", (handler, view) => {
                color.ToNativeColor();
            });
        }
    }
}
