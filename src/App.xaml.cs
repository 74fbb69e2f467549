/*
 * Application root that resolves its singleton services from the container, merges a size-specific
 * style dictionary, and builds a navigation stack whose root is a start page, caching the tabbed
 * main page, setting page and order page in static dictionaries keyed by name. On start it
 * promotes pending "New" settings values to their active fields, prepares the local database and
 * remote settings, pushes the cached tabbed page, refreshes settings, and then fetches the special
 * and about-us content. On resume it warns if a settings update is pending, reapplies tab state or
 * reloads the order page, and fetches the same content again. Config.NewSpecial drives the tabbed
 * page's "new" badge from both the content loading and the special check.
 */
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Resources.Styles;
using talreZa.Commerce.App.Services;
using talreZa.Commerce.App.ViewModels;
using talreZa.Commerce.App.Views;
using System.Linq;
using Syncfusion.Licensing;

namespace talreZa.Commerce.App;

public partial class App : Application
{
    /// <summary>
    /// Caches of views and pages by string key, static so they outlive any one App instance;
    /// SetMainPage fills PageContents with MainPage, SettingPage and OrderPage, and LoadingContents
    /// reads them back.
    /// </summary>
    private static Dictionary<string, ContentView> _tabContents;
    private static Dictionary<string, ContentPage> _pageContents;
    private static App _instance = null;

    private ISettingsService _settingService;
    private IStorageService _storageService;
    private IShoppingCartService _shoppingCartService;
    private IPlatformMethods _platformMethods;

    public static string InitializeAPIServiceUrl { get; set; }
    public static string BaseAPIServiceUrl { get; set; }

    public static string IOS_APP_CENTER_SECRET = "YOUR_IOS_APP_CENTER_SECRET";

    public static string ANDROID_APP_CENTER_SECRET = "YOUR_ANDROID_APP_CENTER_SECRET";

    public static double ScreenSizeInInches { get; set; }
    private string _licenseKey = "YOUR_SYNCFUSION_LICENSE_KEY";

    /// <summary>
    /// The getter creates an empty dictionary on first access, so a get never returns null; if the
    /// setter stores null, the next get replaces it with a new empty dictionary.
    /// </summary>
    public static Dictionary<string, ContentView> TabContents
    {
        get
        {
            if (_tabContents == null)
            {
                _tabContents = new Dictionary<string, ContentView>();
            }
            return _tabContents;
        }
        set
        {
            _tabContents = value;
        }
    }

    public static Dictionary<string, ContentPage> PageContents
    {
        get
        {
            if (_pageContents == null)
            {
                _pageContents = new Dictionary<string, ContentPage>();
            }
            return _pageContents;
        }
        set
        {
            _pageContents = value;
        }
    }

    public App()
    {
        _instance = this;

        // Services are resolved before InitializeComponent and before any page exists; the
        // shopping cart and settings services are used later in LoadingContents.
        _settingService = ServiceHelper.GetService<ISettingsService>();
        _shoppingCartService = ServiceHelper.GetService<IShoppingCartService>();
        _storageService = ServiceHelper.GetService<IStorageService>();
        _platformMethods = ServiceHelper.GetService<IPlatformMethods>();

        // Config defaults are set before SetMainPage constructs any page.
        Config.InitializeDefaults();

        InitializeComponent();
        SyncfusionLicenseProvider.RegisterLicense(_licenseKey);

        // LoadStyles merges into the dictionary set up by InitializeComponent, so it has to follow
        // that call.
        LoadStyles();
        SetMainPage();
    }

    protected override async void OnStart()
    {
        // Captured before the URL can change below: the setting service is re-initialized only
        // when no base URL was stored yet, not when a new URL is promoted.
        bool reloadSettingService = string.IsNullOrEmpty(Settings.BaseAPIServiceUrl);

        if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl) && !string.IsNullOrEmpty(Settings.NewBaseAPIServiceUrl))
        {
            if (Settings.BaseAPIServiceUrl.ToLower().Trim() != Settings.NewBaseAPIServiceUrl.ToLower().Trim())
            {
                Settings.BaseAPIServiceUrl = Settings.NewBaseAPIServiceUrl;
            }
        }
        if (Settings.EnableLoyalty != Settings.NewEnableLoyalty)
        {
            Settings.EnableLoyalty = Settings.NewEnableLoyalty;
        }
        if (Settings.EnableXpressOrdering != Settings.NewEnableXpressOrdering)
        {
            Settings.EnableXpressOrdering = Settings.NewEnableXpressOrdering;
        }

        // Order matters: database and, if needed, the setting service first, then the tabbed page
        // is pushed, then settings are fetched, then special and about-us content.
        await InitializeData(reloadSettingService);

        await LoadingContents();

        await InitializeSettings();

        await LoadTopic();
    }

    protected override async void OnResume()
    {        
        // The alert only informs; the resume continues and content still reloads afterward.
        if (Settings.SettingUpdate)
        {
            await Current.MainPage.DisplayAlert("Settings update", "The app has received an update, Please close and start the app again to continue using it.", "OK");
        }

        // With isResume true the tabbed page is not pushed again; the page already on top is
        // refreshed instead.
        await LoadingContents(isResume: true);

        await LoadTopic();
    }

    public static void SetMainPage()
    {
        // The start page becomes the navigation root; LoadingContents pushes the cached tabbed
        // page onto it during OnStart.
        var startPage = new StartPage();
        App.Current.MainPage = new NavigationPage(startPage);

        TabbedPage tabbedPage = new TabbedPage();

        // Each page is created on every call but stored only the first time, so a second call
        // keeps the earlier instances and drops the new ones.
        if (!PageContents.ContainsKey("MainPage"))
        {
            PageContents.Add("MainPage", tabbedPage);
        }

        var settingPage = new SettingPage();
        if (!PageContents.ContainsKey("SettingPage"))
        {
            PageContents.Add("SettingPage", settingPage);
        }

        if (!PageContents.ContainsKey("OrderPage"))
        {
            PageContents.Add("OrderPage", new OrderPage());
        }

        // Each call resets the selected tab to the first and raises the RunCheckVersion and
        // SpecialFirstLoading flags.
        Settings.CurrentSelectedTabIndex = 0;
        Settings.RunCheckVersion = true;
        Settings.SpecialFirstLoading = true;
    }

    private void LoadStyles()
    {
        // Exactly one style dictionary is merged; the small check is tried before the medium one,
        // and any other device gets the general styles.
        if (Utility.IsASmallDevice())
        {
            this.dictionary.MergedDictionaries.Add(SmallDevicesStyle.SharedInstance);
        }
        else if (Utility.IsAMediumDevice())
        {
            this.dictionary.MergedDictionaries.Add(MediumDevicesStyle.SharedInstance);
        }
        else
        {
            this.dictionary.MergedDictionaries.Add(GeneralDevicesStyle.SharedInstance);
        }
    }

    private async Task InitializeData(bool reloadSettingService = false)
    {
        // A service that resolves to null just skips its step.
        var storageService = ServiceHelper.GetService<IStorageService>();

        if (storageService != null)
        {
            await storageService.InitializeDatabase();
        }

        var settingService = ServiceHelper.GetService<ISettingsService>();
        if (settingService != null)
        {
            // Runs only with internet access and when OnStart found no stored base URL; if offline
            // on such a start, the setting service is not initialized during that start.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet && reloadSettingService)
            {
                await settingService.InitializeSettingService();
            }
        }
    }

    private async Task InitializeSettings()
    {
        var settingService = ServiceHelper.GetService<ISettingsService>();

        if (settingService != null)
        {
            // Skipped when offline; OnResume does not call this method.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await settingService.InitializeSettings();
            }
        }
    }

    private async Task LoadTopic()
    {
        var productService = ServiceHelper.GetService<IProductService>();
        DateTime utcNow = DateTime.UtcNow;
        var special = await productService.GetSpecial(utcNow);
        if (special != null)
        {
            long newModifiedDate = 0;
            long currentModifiedDate = 0;
            // TryParse leaves 0 on failure, so an unparsable server date never counts as newer,
            // while an empty or unparsable stored date makes any positive server date newer.
            // Example: stored "100", server "250" gives 100 < 250, so the badge turns on and the
            // body is stored.
            long.TryParse(special.ServerModifiedDate, out newModifiedDate);
            long.TryParse(Settings.LastModifiedSpecial, out currentModifiedDate);
            // The badge shows on every start of a first installation even if the stored special is
            // current; storage of the body below depends only on the date comparison or an empty
            // stored special. A special the tabbed page's own fetch already found new (and whose date
            // it already stored) stays new.
            Config.NewSpecial = Config.NewSpecial || Settings.FirstInstallation || currentModifiedDate < newModifiedDate;
            // The body is also stored when none is stored yet, even with equal dates.
            if (string.IsNullOrEmpty(Settings.Special) || currentModifiedDate < newModifiedDate)
            {
                Settings.LastModifiedSpecial = special.ServerModifiedDate;
                Settings.Special = special.Body;
                Settings.NewSpecial = special.Body;

                // Expects MainPage to be the NavigationPage set by SetMainPage; the badge is
                // refreshed here only when the tabbed page is on top, otherwise the next
                // LoadingContents run sets it.
                var page = ((NavigationPage)Current.MainPage).CurrentPage;
                if(page != null && page is TabbedPage)
                {
                    var bindingContext = ((TabbedPage)page).BindingContext as TabbedPageViewModel;
                    bindingContext.SpecialBadgeText = Config.NewSpecial ? "new" : string.Empty;
                }             
            }
        }

        var aboutUs = await ServiceHelper.GetService<ISettingsService>().GetAboutUs();
        if (aboutUs != null)
        {
            // About-us content is stored whenever it is returned, unlike the special, which
            // depends on the dates; the update flag comes from the response.
            Config.NeedUpdateAboutUs = aboutUs.NeedUpdate;
            Settings.AboutUs = aboutUs.Body;
            Settings.NewAboutUs = aboutUs.Body;
        }
    }

    private async Task LoadingContents(bool isResume = false)
    {
        Page mainTabPage = null;
        Page orderPage = null;

        // A missing key leaves the page null, which skips the push and the cached order-state
        // lookup.
        if (PageContents.ContainsKey("MainPage"))
        {
            mainTabPage = PageContents["MainPage"];
        }

        if (PageContents.ContainsKey("OrderPage"))
        {
            orderPage = PageContents["OrderPage"];
        }

        // Only on start is the cached tabbed page pushed; a failed push shows an alert and
        // execution continues with the checks below.
        if (!isResume && mainTabPage != null)
        {
            try
            {
                await Current.MainPage.Navigation.PushAsync(mainTabPage);
            }
            catch (Exception)
            {
                await Current.MainPage.DisplayAlert("Error", "Failed on loading content", "OK");
            }

            // The offline message is added only when there is no network access at all; limited or
            // local access does not trigger it.
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                (mainTabPage as TabbedPage)?.AddMessage("No Connectivity", "There is a problem connecting to the server. Please check your internet connection and try again later. Some features will be unavailable while offline");
            }
        }

        // Whichever page is now on top picks the branch: the tabbed page has its tab reset and
        // badge set, the order page is reloaded.
        var page = ((NavigationPage)Current.MainPage).CurrentPage;
        if (page is TabbedPage)
        {
            // Start and resume both return to the first tab; on resume the tab index, colors and
            // content are reapplied to the live page.
            Settings.CurrentSelectedTabIndex = 0;

            if (isResume)
            {
                ((TabbedPage)page).SetTabviewIndex(Settings.CurrentSelectedTabIndex);
                ((TabbedPage)page).SetTabViewItemColor();
                ((TabbedPage)page).SetContentTabview();
            }

            var bindingContext = ((TabbedPage)page).BindingContext as TabbedPageViewModel;
            bindingContext.SpecialBadgeText = Config.NewSpecial ? "new" : string.Empty;

            // Incomplete orders are checked only when express ordering is on, the stored user id
            // parses to a positive number, and the cart is missing or empty; a user id of "abc"
            // parses to 0 and skips the check.
            if (Settings.EnableXpressOrdering)
            {

                int userId = 0;
                int.TryParse(Settings.UserId, out userId);

                if (userId > 0)
                {
                    var shoppingCart = await _shoppingCartService.GetShoppingCart(userId);
                    if (shoppingCart == null || shoppingCart.ShoppingCartItems == null || shoppingCart.ShoppingCartItems.Count <= 0)
                    {
                        // A single incomplete order with a Forbidden status is enough to force the
                        // logout.
                        var hasForbiddenOrder = (await _shoppingCartService.GetIncompleteOrders(userId)).Any(x => x.StatusCode == StatusCode.Forbidden);
                        if (hasForbiddenOrder)
                        {
                            // The user is logged out, told, and shown the logged-out Home tab.
                            await _settingService.HandleForceLogout();
                            await Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");
                            ((TabbedPage)page).SetContentTabview();
                        }
                    }
                }
            }
        }

        if (page is OrderPage)
        {
            // Defaults to the catalog view when no order page is cached; otherwise the view state
            // comes from the cached order page, not from the page on top.
            OrderViewState orderViewState = OrderViewState.CatalogView;
            if (orderPage != null)
            {
                orderViewState = (orderPage.BindingContext as OrderViewModel).OrderViewState;
            }

            if (Settings.EnableXpressOrdering)
            {
                // The order page is reloaded with that state only while express ordering is
                // enabled.
                await (page.BindingContext as OrderViewModel).ReloadOrderPage(orderViewState);
            }
        }
    }
}
