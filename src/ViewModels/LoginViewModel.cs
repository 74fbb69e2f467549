/*
 * Collects a customer's name and mobile number, checks them with the loyalty service, and on a
 * match records the customer in Settings before moving to the access code step. SubmitCommand runs
 * PerformLogin, which validates the input, calls CustomerLogin and assigns the result to
 * VerifiedUser. That setter calls OnUserVerified, which merges the typed details with the server
 * record, sets the full name and subscription tags, and sends the AccessCode navigation message.
 * An unmatched login, a timeout and other failures are each reported through an alert on the main
 * page.
 */
using System.Globalization;
using System.Windows.Input;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using CommunityToolkit.Mvvm.Messaging;

namespace talreZa.Commerce.App.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private string _firstName = ""; //Required
        private string _lastName = ""; //Required
        private string _mobileNumber = ""; //Required
        private string _email = "";
        private bool _isVisible;
        private UniqueUser _verifiedUser;
        /// <summary>
        /// Holds what the customer typed; OnUserVerified fills in its id, email and PIN from the
        /// server record.
        /// </summary>
        private UniqueUser _user;
        private ILoyaltyService _loyaltyService;

        public LoginViewModel()
        {
            _loyaltyService = ServiceHelper.GetService<ILoyaltyService>();
        }

        /// <summary>
        /// Each read of this property builds a new Command instance, as do the other command
        /// getters here.
        /// </summary>
        public ICommand SubmitCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await PerformLogin();
                });
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                return new Command(async () =>
                {
                    WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.Home));
                });

            }
        }

        public ICommand TermCondCommand
        {
            get
            {
                return new Command(() =>
                {
                });
            }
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
            // The callback runs synchronously inside the setter, so navigation happens before
            // CustomerLogin's caller resumes.
            set => SetProperty(ref _verifiedUser, value, nameof(VerifiedUser), () =>
            {
                OnUserVerified();
            });
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        private async Task PerformLogin()
        {
            SetBusyIndicator(true);
            try
            {
                bool completeDetail = true;
                // IsNewUser is cleared before validation, so even a rejected attempt leaves it
                // false.
                Settings.IsNewUser = false;

                // Only first name, last name and mobile are checked, and only for null or empty,
                // so whitespace passes; Email is not required.
                if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName) || string.IsNullOrEmpty(MobileNumber))
                {
                    completeDetail = false;
                    await Application.Current.MainPage.DisplayAlert("Login", "Please input your login details", "OK");
                }

                if (completeDetail)
                {
                    //check customer login
                    _user = new UniqueUser
                    {
                        FirstName = FirstName,
                        LastName = LastName,
                        Phone = MobileNumber,
                        DeviceId = Settings.DeviceId,
                        DeviceModel = Settings.DeviceModel,
                        Platform = Settings.DevicePlatform
                    };

                    // The IsBusy guard stops a second lookup from starting while one is in
                    // progress, and the finally block clears it again.
                    if (!IsBusy)
                    {
                        IsBusy = true;
                        LoadingText = $"Verifying Customer {_user.FirstName} {_user.LastName} {_user.Phone}";
                        VerifiedUser = await _loyaltyService.CustomerLogin(_user);
                        // Only a lookup that found no one shows this alert; OnUserVerified shows none.
                        if (VerifiedUser == null)
                        {
                            await Application.Current.MainPage.DisplayAlert("Login", "Unfortunately we could not find you with the details supplied.\nPlease check the details or contact us for assistance.", "OK");
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // TaskCanceledException derives from OperationCanceledException, so a cancelled or
                // timed-out request gets this timeout message instead of the connection one.
                SetBusyIndicator(false);
                await Application.Current.MainPage.DisplayAlert("Login", "Login timeout, please try again later", "OK");
            }
            catch (Exception exc)
            {
                // Any other failure, including one thrown from OnUserVerified during the
                // assignment, ends up here.
                SetBusyIndicator(false);
                await Application.Current.MainPage.DisplayAlert("Login", "There is a problem connecting to the server. Please check your internet connection and try again later.", "OK");
            }
            finally
            {
                IsBusy = false;
            }

            // The busy indicator is cleared on every path, including a successful login and failed
            // validation.
            SetBusyIndicator(false);
        }

        private void OnUserVerified()
        {
            LoadingText = $"Login is finished processing." + Environment.NewLine;
            if (VerifiedUser != null)
            {
                LoadingText = $"Login is finished processing." +VerifiedUser.CustomerId + Environment.NewLine;
                // The names and phone on the server record are replaced with what the customer
                // typed, while the id, email and PIN flow the other way into _user.
                VerifiedUser.FirstName = _user.FirstName;
                VerifiedUser.LastName = _user.LastName;
                VerifiedUser.Phone = _user.Phone;
                _user.CustomerId = VerifiedUser.CustomerId;
                _user.Email = VerifiedUser.Email;
                _user.PINNumber = VerifiedUser.PINNumber;

                TextInfo textInfo = new CultureInfo("en-AU", false).TextInfo;
                // CustomerViewModel's constructor shows this name until its own stored-user lookup
                // replaces it.
                Settings.CustomerFullName = textInfo.ToTitleCase(_user.FirstName) + " " + textInfo.ToTitleCase(_user.LastName);

                LoadingText = $"Access Code model is constructed. {_user.CustomerId} {_user.Email}{Environment.NewLine}";
                // Tags are in the form "id:{CustomerId},email:{Email}". An email containing the
                // matched domain gets ",DEBUG" appended; a customer with no email on record gets none.
                Settings.SubscriptionTags = string.Format("id:{0},email:{1}", _user.CustomerId, _user.Email);
                if (_user.Email?.Contains("commercestar.example") == true)
                {
                    Settings.SubscriptionTags += string.Format(",DEBUG");
                }

                LoadingText += "AccessCode page is created by passing model - before navigation to access code. " + VerifiedUser.CustomerId + Environment.NewLine;
                
                // Cleared here as well as in PerformLogin's finally, because this runs inside the
                // setter before that finally is reached.
                IsBusy = false;

                try
                {
                    WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.AccessCode));
                }
                catch (Exception exAccess)
                {
                    // This method is synchronous, so the alert is not awaited and execution moves
                    // on to SetBusyIndicator at once.
                    Application.Current.MainPage.DisplayAlert("Login Process", "Failed to navigate to access code. Exception: " + exAccess.Message, "OK");
                }
            }
            else
            {
                // A null result only clears the busy state here; the alert for it comes from
                // PerformLogin.
                IsBusy = false;
            }

            SetBusyIndicator(false);
        }
    }
}
