/*
 * Drives account signup. SignUp copies the four bound fields, plus device details from Settings,
 * into a user record and registers it through the loyalty service. On success it logs the same
 * record in. Assigning the login result to VerifiedUser runs OnUserVerified, which merges the two
 * records, stores the display name and notification tags in Settings and sends an AccessCode
 * navigation message; if login returned nothing, it shows an alert instead. TermCondCommand builds
 * the terms HTML into HtmlSource before raising DisplayPopup, and Cancel sends a Home navigation
 * message.
 */
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;

namespace talreZa.Commerce.App.ViewModels
{
    /// <summary>
    /// Viewmodel for signup in views.
    /// </summary>
    public class SignupViewModel : BaseViewModel
    {
        private bool _displayPopup;
        private string _termCondText;
        private string _firstName;
        private string _lastName;
        private string _mobileNumber;
        private string _email;
        private HtmlWebViewSource _htmlSource;
        private IStorageService _storageService;
        private ILoyaltyService _loyaltyService;
        private IPlatformMethods _platformMethods;
        private const int _smallWidthResolution = 829;
        private const int _smallHeightResolution = 1793;
        private const int _mediumWidthResolution = 1440;
        private const int _mediumHeightResolution = 2688;
        private UniqueUser _verifiedUser;
        private UniqueUser _user;

        /// <summary>
        /// HtmlSource is created once here, so LoadTermsAndCond sets its Html and BaseUrl in place
        /// instead of replacing the object.
        /// </summary>
        public SignupViewModel()
        {
            _storageService = ServiceHelper.GetService<IStorageService>();
            _loyaltyService = ServiceHelper.GetService<ILoyaltyService>();
            _platformMethods = ServiceHelper.GetService<IPlatformMethods>();
            HtmlSource = new HtmlWebViewSource();
            InitializeCommands();
        }

        #region "Commands"
        public ICommand TermCondCommand { get; set; }
        public ICommand SignUp { get; set; }
        public ICommand Cancel { get; set; }
        public ICommand CloseTermsAndCond { get; set; }
        #endregion

        #region "Properties"
        public bool DisplayPopup
        {
            get => _displayPopup;
            set => SetProperty(ref _displayPopup, value);
        }

        public string TermCondText
        {
            get => _termCondText;
            set => SetProperty(ref _termCondText, value);
        }
        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }
        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }
        public string MobileNumber
        {
            get => _mobileNumber;
            set => SetProperty(ref _mobileNumber, value);
        }
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }
        public UniqueUser VerifiedUser
        {
            get => _verifiedUser;
            // OnUserVerified is passed to SetProperty as the callback for this property, so the
            // assignment in PerformSignUp is what starts the post-login steps.
            set => SetProperty(ref _verifiedUser, value, nameof(VerifiedUser), OnUserVerified);
        }

        public HtmlWebViewSource HtmlSource
        {
            get { return _htmlSource; }
            set => SetProperty(ref _htmlSource, value);
        }
        #endregion

        private void InitializeCommands()
        {
            // The HTML is loaded before DisplayPopup is raised, so the popup opens with the terms
            // already in HtmlSource.
            TermCondCommand = new Command(async () =>
            {
                await UpdateTermsAndCond();
                DisplayPopup = true;
            });

            CloseTermsAndCond = new Command(() =>
            {
                DisplayPopup = false;
            });

            Cancel = new Command(() =>
            {
                WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.Home));
            });

            // IsNewUser is set before the attempt and stays set whatever the outcome. The busy
            // indicator is cleared once PerformSignUp returns.
            SignUp = new Command(async () =>
            {
                SetBusyIndicator(true);
                Settings.IsNewUser = true;

                await PerformSignUp();

                SetBusyIndicator(false);
            });
        }

        private async Task PerformSignUp()
        {
            // _user is kept in a field because OnUserVerified, which runs later from the
            // VerifiedUser setter, reads the entered names and phone from it and writes server
            // values back into it.
            _user = new UniqueUser()
            {
                FirstName = this.FirstName,
                LastName = this.LastName,
                Phone = this.MobileNumber,
                Email = this.Email,
                DeviceId = Settings.DeviceId,
                DeviceModel = Settings.DeviceModel,
                Platform = Settings.DevicePlatform
            };

            bool completeDetail = true;

            // Any null or empty field shows an alert and leaves completeDetail false, so the
            // guarded block below skips the service calls. Phone and email formats are not checked
            // here.
            if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName) || string.IsNullOrEmpty(MobileNumber) || string.IsNullOrEmpty(Email))
            {
                completeDetail = false;
                await Application.Current.MainPage.DisplayAlert("Registration", "Please complete your details", "OK");
            }

            try
            {
                if (completeDetail == true)
                {
                    var result = await _loyaltyService.UserRegister(_user);
                    if (result != null)
                    {
                        // Only a Success status leads to login. Any other status is shown as
                        // "{StatusCode}-{Message}" and the method returns.
                        if (result.StatusCode == StatusCode.Success)
                        {
                            VerifiedUser = await _loyaltyService.CustomerLogin(_user);
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Registration", $"{result.StatusCode.ToString()}-{result.Message}", "OK");
                            return;
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Registration", $"Failed to register new user", "OK");
                    }
                }

            }
            catch (OperationCanceledException)
            {
                // A cancelled call (OperationCanceledException or a subclass) is reported as a
                // timeout. Any other exception from registration or login is reported below as a
                // connection problem.
                await Application.Current.MainPage.DisplayAlert("Registration", "Registration timeout, please try again later", "OK");
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Registration", $"You have internet outage issue, please try again later or fix the connection problem", "OK");
            }
        }

        private async Task UpdateTermsAndCond()
        {
            await LoadTermsAndCond();
        }

        /// <summary>
        /// Loads all terms and condition.
        /// </summary>
        /// <returns></returns>
        private async Task LoadTermsAndCond()
        {
            // Settings.TermsAndCondition is inserted as raw HTML inside a padded div, with a
            // viewport meta tag so the web view renders it at scale 1.
            TermCondText = @"<html><head><meta name=""viewport"" content=""initial-scale=1.0"" /></head><body><div style=""padding:5px !important;"">" + Settings.TermsAndCondition + "</div></body></html>";

            var baseUrl = _platformMethods.GetBaseUrl();
            // target="_blank" is stripped in both quote styles so links are no longer marked to
            // open in a new window. BaseUrl from the platform lets relative links and images
            // resolve.
            HtmlSource.Html = TermCondText.Replace("target=\"_blank\"", "").Replace("target='_blank'", "");
            HtmlSource.BaseUrl = baseUrl;
        }

        private void OnUserVerified()
        {
            // LoadingText is overwritten at each step and appended to once at the end. After
            // success it holds the access-code line followed by the navigation line.
            this.LoadingText = "Login is finished processing." + Environment.NewLine;
            if (VerifiedUser != null)
            {
                this.LoadingText = "Verification is finished processing." + VerifiedUser.CustomerId + Environment.NewLine;
                // VerifiedUser takes the names and phone the user typed, while _user takes the
                // server's CustomerId, Email and PIN, so both records end up with the same merged
                // details.
                VerifiedUser.FirstName = _user.FirstName;
                VerifiedUser.LastName = _user.LastName;
                VerifiedUser.Phone = _user.Phone;
                _user.CustomerId = VerifiedUser.CustomerId;
                _user.Email = VerifiedUser.Email;
                _user.PINNumber = VerifiedUser.PINNumber;
                // Names are title-cased with the en-AU culture: "jane smith" becomes "Jane Smith",
                // while a word typed all in capitals, such as "SMITH", is left unchanged by
                // ToTitleCase.
                TextInfo textInfo = new CultureInfo("en-AU", false).TextInfo;
                Settings.CustomerFullName = $"{textInfo.ToTitleCase(_user.FirstName)} {textInfo.ToTitleCase(_user.LastName)}";
                this.LoadingText = $"Access Code model is constructed. {_user.CustomerId} {_user.Email}{Environment.NewLine}";
                Settings.SubscriptionTags = string.Format("id:{0},email:{1}", _user.CustomerId, _user.Email);
                if (_user.Email?.Contains("talreza.com") == true)
                {
                    Settings.SubscriptionTags += string.Format(",DEBUG");
                }
                this.LoadingText += "AccessCode page is created by passing model - before navigation to access code. " + VerifiedUser.CustomerId + Environment.NewLine;

                // A failure to send the navigation message is shown as an alert instead of
                // propagating.
                try
                {
                    WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.AccessCode));
                }
                catch (Exception ex)
                {
                    Application.Current.MainPage.DisplayAlert("Registration Process", "Failed to navigate to access code. Exception: " + ex.Message, "OK");
                }
            }
            else
            {
                // Login returned null. The busy indicator is cleared here and an alert says the
                // details could not be verified; no navigation happens.
                SetBusyIndicator(false);
                Application.Current.MainPage.DisplayAlert("User Registration", "Unfortunately we could not verify your details with the details supplied.\nPlease check the details or contact us for assistance.", "OK");
            }
        }

    }
}
