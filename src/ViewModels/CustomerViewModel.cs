/*
 * Backs the customer loyalty card screen. It sizes the barcode and the rows around it for the
 * device, fetches the customer's points from the loyalty service, and shows them with the stored
 * customer's name or an error state. UpdateCustomerInfo resets the display flags and, when not
 * busy, assigns the service result to VerifiedPoint. That setter starts OnLoyaltyPointVerified,
 * which parses the points, looks up the stored user, and then either finishes loading or forces a
 * logout. Commands open the terms popup, send navigation messages, and add or switch between users
 * stored on the phone by rewriting each stored user's IsLogin flag and the Settings user fields.
 */
using System.Globalization;
using System.Runtime;
using System.Windows.Input;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using CommunityToolkit.Mvvm.Messaging;

namespace talreZa.Commerce.App.ViewModels;

public class CustomerViewModel : BaseViewModel
{
    private int _currentPoints;
    private bool _displayPopup = false;
    private string _customerFullName = String.Empty;
    private string _termAndCondHtmlContent = String.Empty;
    private string _barcodeText = "0000";
    /// <summary>
    /// Bar width for the barcode. The device branches choose 4, 6 or 10, and this 6 stays only when
    /// the device matches none of them.
    /// </summary>
    private float _xDimension = 6f;
    private bool _showAddUser = false;
    private bool _showChangeUser = false;
    private bool _showHistoryMultiUser = false;
    private bool _showHistory = false;
    private bool _isFinishedLoading = false;
    /// <summary>
    /// Shown while the points are fetched. It becomes "Your Loyalty Points:" on success or is
    /// blanked when the fetch or save fails.
    /// </summary>
    private string _loyaltyPointTitle = "Updating points balance, please wait";
    private string _errorMessage = "Unable to connect to server.\r\nPlease check internet and try again.";
    private bool _isError = false;
    /// <summary>
    /// UpdateCustomerInfo restores 300 on every call. After a successful load,
    /// OnLoyaltyPointVerified narrows it to 200 on phones or widens it to 400 on tablets.
    /// </summary>
    private int _loyaltyPointTitleWidth = 300;
    private bool _showShopOnlineButton = false;
    private string _shopOnlineButtonText = String.Empty;

    private const int _smallWidthResolution = 829;
    private const int _smallHeightResolution = 1793;

    private const int _mediumWidthResolution = 1440;
    private const int _mediumHeightResolution = 2688;

    /// <summary>
    /// These heights are the values kept when the device matches none of the sizing branches.
    /// </summary>
    private int _loyaltyCaptionHeight = 80;
    private int _barcodeHeight = 120;
    private int _loyaltyNameHeight = 80;
    private int _termsCondHeight = 60;
    private int _extraButtonHeight = 100;

    private bool _enableLoyalty = false;
    private HtmlWebViewSource _htmlSource;
    private LoyaltyPoint _verifiedPoint;

    public bool DisplayPopup
    {
        get => _displayPopup;
        set => SetProperty(ref _displayPopup, value);
    }

    public int CurrentPoints
    {
        get => _currentPoints;
        set => SetProperty(ref _currentPoints, value);
    }

    public string CustomerFullName
    {
        get => _customerFullName;
        set => SetProperty(ref _customerFullName, value);
    }

    public string BarcodeText
    {
        get => _barcodeText;
        set => SetProperty(ref _barcodeText, value);
    }

    public string TermAndCondHtmlContent
    {
        get => _termAndCondHtmlContent;
        set => SetProperty(ref _termAndCondHtmlContent, value);
    }

    public bool ShowAddUser
    {
        get => _showAddUser;
        set => SetProperty(ref _showAddUser, value);
    }

    public bool ShowChangeUser
    {
        get => _showChangeUser;
        set => SetProperty(ref _showChangeUser, value);
    }

    public bool ShowHistoryMultiUser
    {
        get => _showHistoryMultiUser;
        set => SetProperty(ref _showHistoryMultiUser, value);
    }

    public bool ShowHistory
    {
        get => _showHistory;
        set => SetProperty(ref _showHistory, value);
    }

    public float XDimension
    {
        get => _xDimension;
        set => SetProperty(ref _xDimension, value);
    }

    public bool IsFinishedLoading
    {
        get => _isFinishedLoading;
        set => SetProperty(ref _isFinishedLoading, value);
    }

    public string LoyaltyPointTitle
    {
        get => _loyaltyPointTitle;
        set => SetProperty(ref _loyaltyPointTitle, value);
    }

    public string ErrorMessage
    {
        get => _errorMessage;
        set => SetProperty(ref _errorMessage, value);
    }

    public bool IsError
    {
        get => _isError;
        set => SetProperty(ref _isError, value);
    }

    public int LoyaltyPointTitleWidth
    {
        get => _loyaltyPointTitleWidth;
        set => SetProperty(ref _loyaltyPointTitleWidth, value);
    }

    public bool ShowShopOnlineButton
    {
        get => _showShopOnlineButton;
        set => SetProperty(ref _showShopOnlineButton, value);
    }

    public string ShopOnlineButtonText
    {
        get => _shopOnlineButtonText;
        set => SetProperty(ref _shopOnlineButtonText, value);
    }

    public int BarcodeHeight
    {
        get => _barcodeHeight;
        set => SetProperty(ref _barcodeHeight, value);
    }

    public int LoyaltyCaptionHeight
    {
        get => _loyaltyCaptionHeight;
        set => SetProperty(ref _loyaltyCaptionHeight, value);
    }

    public int LoyaltyNameHeight
    {
        get => _loyaltyNameHeight;
        set => SetProperty(ref _loyaltyNameHeight, value);
    }

    public int TermsCondHeight
    {
        get => _termsCondHeight;
        set => SetProperty(ref _termsCondHeight, value);
    }

    public int ExtraButtonHeight
    {
        get => _extraButtonHeight;
        set => SetProperty(ref _extraButtonHeight, value);
    }

    public bool EnableLoyalty
    {
        get => _enableLoyalty;
        set => SetProperty(ref _enableLoyalty, value);
    }

    public HtmlWebViewSource HtmlSource
    {
        get => _htmlSource;
        set => SetProperty(ref _htmlSource, value);
    }

    public LoyaltyPoint VerifiedPoint
    {
        get => _verifiedPoint;
        // A property setter cannot await, so assigning VerifiedPoint does not wait for
        // OnLoyaltyPointVerified to finish. UpdateCustomerInfo's await therefore covers only the
        // service call.
        set => SetProperty(ref _verifiedPoint, value, "LoyaltyPoint", async () =>
        {
            await OnLoyaltyPointVerified();
        });
    }
    
    private ISettingsService _settingsService;
    private IStorageService _storageService;
    private ILoyaltyService _loyaltyService;
    private IPlatformMethods _platformMethods;

    public CustomerViewModel()
    {
        // Services come from the ServiceHelper locator rather than constructor parameters.
        _settingsService = ServiceHelper.GetService<ISettingsService>();
        _storageService = ServiceHelper.GetService<IStorageService>();
        _loyaltyService = ServiceHelper.GetService<ILoyaltyService>();
        _platformMethods = ServiceHelper.GetService<IPlatformMethods>();
        EnableLoyalty = Settings.EnableLoyalty;
        CustomerFullName = Settings.CustomerFullName;
        // With multiple users allowed, Add shows when nobody is logged in and Change when someone
        // is. For example, allowed and logged in gives ShowAddUser false and ShowChangeUser true;
        // when multiple users are not allowed, both are false and ShowHistory is true.
        ShowAddUser = Settings.AllowMultipleUser && !Settings.IsLoggedIn ? true : false;
        ShowChangeUser = Settings.AllowMultipleUser && Settings.IsLoggedIn ? true : false;
        ShowHistoryMultiUser = Settings.AllowMultipleUser;
        ShowHistory = !Settings.AllowMultipleUser;
        ShowShopOnlineButton = Settings.EnableShopOnlineButton;
        ShopOnlineButtonText = Settings.ShopOnlineButtonText;
        HtmlSource = new HtmlWebViewSource();
        InitializeCommands();
        // Branches are checked in the order small, medium, phone, tablet, and the first match
        // wins, so a phone that Utility reports as small gets the small values.
        // SetDimensionBarcode repeats this table, so a change here must be made there too to keep
        // the two equal.
        if (Utility.IsASmallDevice())
        {
            XDimension = 4f;
            LoyaltyCaptionHeight = 20;
            BarcodeHeight = 120;
            LoyaltyNameHeight = 80;
            TermsCondHeight = 30;
            ExtraButtonHeight = 50;
        }
        else if (Utility.IsAMediumDevice())
        {
            XDimension = 6f;
            LoyaltyCaptionHeight = 60;
            BarcodeHeight = 150;
            LoyaltyNameHeight = 120;
            TermsCondHeight = 70;
            ExtraButtonHeight = 120;
        }
        else if (DeviceInfo.Idiom == DeviceIdiom.Phone)
        {
            XDimension = 6f;
            LoyaltyCaptionHeight = 80;
            BarcodeHeight = 150;
            LoyaltyNameHeight = 120;
            TermsCondHeight = 100;
            ExtraButtonHeight = 150;
        }
        else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
        {
            XDimension = 10f;
            LoyaltyCaptionHeight = 80;
            BarcodeHeight = 200;
            LoyaltyNameHeight = 200;
            TermsCondHeight = 80;
            ExtraButtonHeight = 200;
        }

    }

    public ICommand TermCondCommand { get; set; }
    public ICommand LoyaltyBenefits { get; set; }
    public ICommand ViewHistory { get; set; }
    public ICommand AddUser { get; set; }
    public ICommand ChangeUser { get; set; }
    public ICommand CloseTermsAndCond { get; set; }
    public ICommand ShopOnline { get; set; }


    private void InitializeCommands()
    {
        TermCondCommand = new Command(async () =>
        {
            // The HTML is rebuilt before DisplayPopup becomes true, so the popup opens on the
            // current terms from Settings.
            await UpdateTermsAndCond();
            DisplayPopup = true;
        });

        CloseTermsAndCond = new Command(() =>
        {
            DisplayPopup = false;
        });

        LoyaltyBenefits = new Command(() =>
        {
            // Navigation only sends a PageNavigationMessage on the default WeakReferenceMessenger;
            // the page switch happens in whichever recipient handles it.
            WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.LoyaltyBenefit));
        });

        ViewHistory = new Command(() =>
        {
            WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.TransactionHistory));
        });

        // Stored users stay on the phone, none of them current, while another customer signs up or
        // logs in from Home; the PIN step then stores that customer as the current user.
        AddUser = new Command(async () =>
        {
            foreach (var user in await _storageService.GetUniqueUsersAsync())
            {
                user.IsLogin = false;
                await _storageService.SaveUniqueUserAsync(user);
            }
            Settings.IsLoggedIn = false;
            WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.Home));
        });

        // The stored user after the current one (round the list) becomes the current user, as a
        // logout makes another stored user current, and the card reloads for them.
        ChangeUser = new Command(async () =>
        {
            var users = await _storageService.GetUniqueUsersAsync();
            // FindIndex gives -1 when no stored user matches Settings.UserId, and (-1 + 1) % Count
            // picks the first stored user. With three users and the current one at index 2, (2 +
            // 1) % 3 selects index 0.
            var next = users[(users.FindIndex(u => u.CustomerId == Settings.UserId) + 1) % users.Count];
            foreach (var user in users)
            {
                // Every stored user is saved again, with IsLogin set by comparing it with the
                // chosen user.
                user.IsLogin = user == next;
                await _storageService.SaveUniqueUserAsync(user);
            }
            // Settings now identify the chosen user, and UpdateCustomerInfo passes Settings.UserId
            // to the loyalty service on the next load.
            Settings.UserId = next.CustomerId;
            Settings.UserEmail = next.Email;
            Settings.UserPhone = next.Phone;
            WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.Loyalty));
        });

        ShopOnline = new Command(async () =>
        {
            // An empty or null URL makes the button do nothing. A URL that is not absolute, such
            // as "shop/page", or whose scheme is not http or https, such as "mailto:x", shows the
            // same invalid-URL alert.
            if (!string.IsNullOrEmpty(Settings.ShopOnlineUrl))
            {
                if (Uri.TryCreate(Settings.ShopOnlineUrl, UriKind.Absolute, out var uri))
                {
                    if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    {
                        await Launcher.OpenAsync(new Uri(Settings.ShopOnlineUrl));
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Invalid Shop URL", "Unable to open Shop, the URL was invalid.", "OK");
                    }
                }
                else 
                {
                    await Application.Current.MainPage.DisplayAlert("Invalid Shop URL", "Unable to open Shop, the URL was invalid.", "OK");
                }
            }
        });
    }

    public async Task LoadCustomerInfo()
    {
        await UpdateCustomerInfo();
    }

    public async Task UpdateCustomerInfo()
    {
        // Flags are reset before the fetch, so the view leaves any previous result or error and
        // shows the loading state.
        IsFinishedLoading = false;
        IsError = false;
        LoyaltyPointTitleWidth = 300;
        CustomerLoyaltyVisible = true;
        IsLoyalty = Settings.EnableLoyalty;
        IsXpress = Settings.EnableXpressOrdering;
        // Sizing is recomputed on every update with the same table the constructor used.
        SetDimensionBarcode();


        // While IsBusy is set, the fetch is skipped and the screen stays in its reset state. This
        // method never sets IsBusy to true; OnLoyaltyPointVerified and the catch below only clear
        // it.
        if (!IsBusy)
        {
            try
            {
                this.VerifiedPoint = await _loyaltyService.GetLoyaltyPointAsync(Settings.UserId, Settings.DeviceId);
            }
            catch (Exception exc)
            {
                // A failed fetch blanks the title and sets IsError, leaving IsFinishedLoading
                // false, so no balance is marked as loaded.
                IsBusy = false;
                LoyaltyPointTitle = "";
                IsError = true;
            }
        }
    }

    public async Task UpdateTermsAndCond()
    {
        await LoadTermsAndCond();
    }

    private async Task LoadTermsAndCond()
    {
        // The terms text from Settings is inserted as raw HTML inside a padded div. A viewport tag
        // at initial scale 1.0 makes the web view render it at device width instead of zoomed out.
        TermAndCondHtmlContent = "<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head>" +
                                     "<body><div style=\"padding:5px !important;\">" + Settings.TermsAndCondition + "</div></body></html>";

        // Stripping target="_blank" in both quote styles means links no longer ask for a new
        // window. Only HtmlSource gets the stripped copy; TermAndCondHtmlContent keeps the
        // original.
        HtmlSource.Html = TermAndCondHtmlContent.Replace("target=\"_blank\"", "").Replace("target='_blank'", "");

        // Relative links and resources in the terms resolve against the platform base URL.
        HtmlSource.BaseUrl = _platformMethods.GetBaseUrl();
    }


    /// <summary>
    /// Gives the same values as the constructor's sizing block, and is rerun on each
    /// UpdateCustomerInfo.
    /// </summary>
    private void SetDimensionBarcode()
    {

        if (Utility.IsASmallDevice())
        {
            XDimension = 4f;
            LoyaltyCaptionHeight = 20;
            BarcodeHeight = 120;
            LoyaltyNameHeight = 80;
            TermsCondHeight = 30;
            ExtraButtonHeight = 50;
        }
        else if (Utility.IsAMediumDevice())
        {
            XDimension = 6f;
            LoyaltyCaptionHeight = 60;
            BarcodeHeight = 150;
            LoyaltyNameHeight = 120;
            TermsCondHeight = 70;
            ExtraButtonHeight = 120;
        }
        else if (DeviceInfo.Idiom == DeviceIdiom.Phone)
        {
            XDimension = 6f;
            LoyaltyCaptionHeight = 80;
            BarcodeHeight = 150;
            LoyaltyNameHeight = 120;
            TermsCondHeight = 100;
            ExtraButtonHeight = 150;
        }
        else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
        {
            XDimension = 10f;
            LoyaltyCaptionHeight = 80;
            BarcodeHeight = 200;
            LoyaltyNameHeight = 200;
            TermsCondHeight = 80;
            ExtraButtonHeight = 200;
        }
    }

    private async Task OnLoyaltyPointVerified()
    {
        // A null result only clears IsBusy at the end, so the screen keeps its loading state with
        // IsFinishedLoading false.
        if (VerifiedPoint != null)
        {
            if (!VerifiedPoint.HasLoggedOut)
            {
                // The server writes the points with a dot whatever the device culture. If parsing
                // fails, the value stays 0 and the balance shows 0. Convert.ToInt32 rounds to even,
                // so "12.5" becomes 12 and "13.5" becomes 14.
                decimal.TryParse(VerifiedPoint.LoyaltyPoints, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal points);
                CurrentPoints = Convert.ToInt32(points);

                // ToTitleCase capitalises the first letter of each word and leaves all-capital
                // words as they are, so "mary" becomes "Mary" but "SMITH" stays "SMITH".
                TextInfo textInfo = new CultureInfo("en-AU", false).TextInfo;
                var user = await _storageService.GetUniqueUserAsync(Settings.UserId);

                // With no stored record for the id, Settings.UserId is cleared and
                // IsFinishedLoading stays false, even though CurrentPoints was already set above.
                if (user == null)
                {
                    Settings.UserId = string.Empty;
                }
                else
                {
                    CustomerFullName = textInfo.ToTitleCase(user.FirstName) + " " + textInfo.ToTitleCase(user.LastName);

                    try
                    {
                        // The stored user is written back unchanged. If the save fails, the error
                        // state is shown and the method returns before the final IsBusy reset.
                        await _storageService.SaveUniqueUserAsync(user);
                    }
                    catch (Exception)
                    {
                        LoyaltyPointTitle = "";
                        IsError = true;
                        return;
                    }

                    LoyaltyPointTitle = "Your Loyalty Points:";
                    if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                    {
                        LoyaltyPointTitleWidth = 200;
                    }
                    else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                    {
                        LoyaltyPointTitleWidth = 400;
                    }
                    IsFinishedLoading = true;
                }
            }
            else
            {
                // HasLoggedOut from the server ends the session. The settings service's forced
                // logout runs first, Home is requested next, and the alert is shown last.
                await _settingsService.HandleForceLogout();
                WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.Home));
                await Application.Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");

            }
        }
        // Reached on every path except the early return after a failed save.
        IsBusy = false;
    }
}
