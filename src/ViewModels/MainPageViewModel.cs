/*
 * Decides which child screen is visible. The constructor builds one view model per screen, marks
 * Home or Customer active from Settings.IsLoggedIn, and subscribes to PageNavigationMessage. Each
 * message switches the Active flags so that exactly one child is active, loads that screen's data
 * and, when a TabbedPage is current, sets its web-view background from the first merged resource
 * dictionary. NavigateToLoginPageMessage makes the same kind of switch to Login directly on a
 * MainPageViewModel.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;

namespace talreZa.Commerce.App.ViewModels
{
    public class MainPageViewModel : BaseViewModel
    {
        private HomeViewModel _homeViewModel;
        private LoginViewModel _loginViewModel;
        private SignupViewModel _signupViewModel;
        private AccessCodeViewModel _accessCodeViewModel;
        private LoyaltyBenefitViewModel _loyaltyBenefitViewModel;
        private CustomerViewModel _customerViewModel;
        private TransactionHistoryViewModel _transactionHistoryViewModel;
        private ISettingsService _settingService;
        private IStorageService _storageService;
        private ILoyaltyService _loyaltyService;

        public HomeViewModel HomeViewModel
        {
            get
            {
                return _homeViewModel;
            }
            set
            {
                this.SetProperty(ref _homeViewModel, value);
            }
        }
        public LoginViewModel LoginViewModel
        {
            get
            {
                return _loginViewModel;
            }
            set
            {
                this.SetProperty(ref _loginViewModel, value);
            }
        }
        public SignupViewModel SignupViewModel
        {
            get
            {
                return _signupViewModel;
            }
            set
            {
                this.SetProperty(ref _signupViewModel, value);
            }
        }
        public AccessCodeViewModel AccessCodeViewModel
        {
            get
            {
                return _accessCodeViewModel;
            }
            set
            {
                this.SetProperty(ref _accessCodeViewModel, value);
            }
        }
        public LoyaltyBenefitViewModel LoyaltyBenefitViewModel
        {
            get
            {
                return _loyaltyBenefitViewModel;
            }
            set
            {
                this.SetProperty(ref _loyaltyBenefitViewModel, value);
            }
        }
        public CustomerViewModel CustomerViewModel
        {
            get
            {
                return _customerViewModel;
            }
            set
            {
                this.SetProperty(ref _customerViewModel, value);
            }
        }

        public TransactionHistoryViewModel TransactionHistoryViewModel
        {
            get
            {
                return _transactionHistoryViewModel;
            }
            set
            {
                this.SetProperty(ref _transactionHistoryViewModel, value);
            }
        }

        /// <summary>
        /// Services are resolved first because the children and the message handler use them. At
        /// startup exactly one of Home and Customer is active, chosen by Settings.IsLoggedIn, and
        /// all other children are inactive.
        /// </summary>
        public MainPageViewModel()
        {

            _settingService = ServiceHelper.GetService<ISettingsService>();
            _storageService = ServiceHelper.GetService<IStorageService>();
            _loyaltyService = ServiceHelper.GetService<ILoyaltyService>();
            HomeViewModel = new HomeViewModel();
            HomeViewModel.Active = !Settings.IsLoggedIn;
            LoginViewModel = new LoginViewModel();
            LoginViewModel.Active = false;
            SignupViewModel = new SignupViewModel();
            SignupViewModel.Active = false;
            AccessCodeViewModel = new AccessCodeViewModel();
            AccessCodeViewModel.Active = false;
            LoyaltyBenefitViewModel = new LoyaltyBenefitViewModel();
            LoyaltyBenefitViewModel.Active = false;
            TransactionHistoryViewModel = new TransactionHistoryViewModel();
            TransactionHistoryViewModel.Active = false;

            LoginViewModel = new LoginViewModel();
            LoginViewModel.Active = false;
            SignupViewModel = new SignupViewModel();
            SignupViewModel.Active = false;
            AccessCodeViewModel = new AccessCodeViewModel();
            AccessCodeViewModel.Active = false;
            LoyaltyBenefitViewModel = new LoyaltyBenefitViewModel();
            LoyaltyBenefitViewModel.Active = false;
            // CustomerViewModel must exist before Receive runs, because every message branch
            // dereferences it.
            CustomerViewModel = new CustomerViewModel();
            CustomerViewModel.Active = Settings.IsLoggedIn;
            // The customer load is started but not awaited, so the constructor returns before the
            // data arrives.
            if (Settings.IsLoggedIn)
                CustomerViewModel.LoadCustomerInfo();
            // Registration comes last so that every child the handler touches has been created.
            // The messenger rejects a second registration for the same recipient and message type,
            // so a second call to Receive on this instance fails.
            Receive();
        }

        public void Receive()
        {
            WeakReferenceMessenger.Default.Register<PageNavigationMessage>(this, (r, m) =>
            {
                this.OnMessageReceived(m.Value);
            });
        }

        /// <summary>
        /// The handler is async void, so the messenger does not wait for it. Only the
        /// LoyaltyBenefit branch awaits, which means its Active switch happens after the fetch
        /// finishes.
        /// </summary>
        private async void OnMessageReceived(PageState value)
        {
            // This two-minute limit is passed to WaitAsync on the transaction-history and customer
            // loads below.
            TimeSpan timeout = new TimeSpan(0, 2, 0);
            UniqueUser verifiedUser = null;
            // The verified user comes from the signup flow for new users and from the login flow
            // otherwise. It may be null when neither flow has verified anyone.
            if (Settings.IsNewUser)
            {
                verifiedUser = SignupViewModel.VerifiedUser;
            }
            else
            {
                verifiedUser = LoginViewModel.VerifiedUser;
            }
            // MainPage must be a NavigationPage. If it is not, the cast gives null and reading
            // CurrentPage throws.
            Page currentPage = (Application.Current.MainPage as NavigationPage).CurrentPage;
            switch (value)
            {
                case PageState.Signup:
                    {
                        HomeViewModel.Active = false;
                        SignupViewModel.Active = true;
                        LoginViewModel.Active = false;
                        AccessCodeViewModel.Active = false;
                        LoyaltyBenefitViewModel.Active = false;
                        CustomerViewModel.Active = false;
                        this.TransactionHistoryViewModel.Active = false;
                        // The `is` check already rules out null. The WhiteBackground key must be
                        // present in the first merged dictionary, and the bound context must be a
                        // TabbedPageViewModel.
                        if (currentPage != null && currentPage is TabbedPage)
                        {
                            TabbedPage curPage = currentPage as TabbedPage;
                            var colors = Application.Current.Resources.MergedDictionaries.FirstOrDefault();
                            Color color = colors["WhiteBackground"] as Color;
                            (curPage.BindingContext as TabbedPageViewModel).SetWebViewBackgroundColor(color);
                        }
                        break;
                    }
                case PageState.Login:
                    {
                        HomeViewModel.Active = false;
                        SignupViewModel.Active = false;
                        LoginViewModel.Active = true;
                        AccessCodeViewModel.Active = false;
                        LoyaltyBenefitViewModel.Active = false;
                        CustomerViewModel.Active = false;
                        this.TransactionHistoryViewModel.Active = false;
                        break;
                    }
                case PageState.LoyaltyBenefit:
                    {
                        // The background switches to BackgroundPrimary before the fetch, so the
                        // tab colour changes while the old screen is still active.
                        if (currentPage != null && currentPage is TabbedPage)
                        {
                            TabbedPage curPage = currentPage as TabbedPage;
                            var colors = Application.Current.Resources.MergedDictionaries.FirstOrDefault();
                            Color color = colors["BackgroundPrimary"] as Color;
                            (curPage.BindingContext as TabbedPageViewModel).SetWebViewBackgroundColor(color);
                        }
                        // This is awaited so the benefit HTML is set before the benefit screen
                        // becomes active.
                        await LoyaltyBenefitViewModel.UpdateLoyaltyBenefit();
                        HomeViewModel.Active = false;
                        SignupViewModel.Active = false;
                        LoginViewModel.Active = false;
                        AccessCodeViewModel.Active = false;
                        LoyaltyBenefitViewModel.Active = true;
                        CustomerViewModel.Active = false;
                        this.TransactionHistoryViewModel.Active = false;
                        break;
                    }
                case PageState.AccessCode:
                    {
                        HomeViewModel.Active = false;
                        SignupViewModel.Active = false;
                        LoginViewModel.Active = false;
                        AccessCodeViewModel.Active = true;
                        LoyaltyBenefitViewModel.Active = false;
                        CustomerViewModel.Active = false;
                        this.TransactionHistoryViewModel.Active = false;
                        // verifiedUser is passed as chosen above and may be null.
                        AccessCodeViewModel.LoadAccessCodeInfo(verifiedUser);

                        break;
                    }
                case PageState.TransactionHistory:
                    {
                        HomeViewModel.Active = false;
                        SignupViewModel.Active = false;
                        LoginViewModel.Active = false;
                        AccessCodeViewModel.Active = false;
                        LoyaltyBenefitViewModel.Active = false;
                        CustomerViewModel.Active = false;
                        this.TransactionHistoryViewModel.Active = true;
                        // The history load is started, and the handler moves on without waiting
                        // for it or for the timeout.
                        this.TransactionHistoryViewModel.LoadTransactionHistory().WaitAsync(timeout);
                        break;
                    }
                case PageState.Home:
                // Any PageState without its own case is handled like Home.
                default:
                    {
                        // Home and Customer are set from the same flag, so exactly one of them is
                        // active. For example, IsLoggedIn true gives Home false and Customer true.
                        HomeViewModel.Active = !Settings.IsLoggedIn;
                        SignupViewModel.Active = false;
                        LoginViewModel.Active = false;
                        AccessCodeViewModel.Active = false;
                        LoyaltyBenefitViewModel.Active = false;
                        CustomerViewModel.Active = Settings.IsLoggedIn;
                        this.TransactionHistoryViewModel.Active = false;

                        // Home's Loyalty Benefits button follows the setting as the card does; on a
                        // first start the setting arrives after the view models are built.
                        HomeViewModel.IsLoyalty = Settings.EnableLoyalty;
                        CustomerViewModel.IsLoyalty = Settings.EnableLoyalty;
                        if (Settings.IsLoggedIn)
                        {
                            // This placeholder title stays visible while the customer load runs.
                            CustomerViewModel.LoyaltyPointTitle = "Updating points balance, please wait";
                            // The stored user id wins. Otherwise the freshly verified user's
                            // customer id is used, or none if no user was verified.
                            CustomerViewModel.BarcodeText = string.IsNullOrEmpty(Settings.UserId) ? verifiedUser?.CustomerId : Settings.UserId; 
                            // The load is started without being awaited, so the tab updates below
                            // happen right away.
                            CustomerViewModel.LoadCustomerInfo().WaitAsync(timeout);
                        }

                        if (currentPage != null && currentPage is TabbedPage)
                        {
                            TabbedPage curPage = currentPage as TabbedPage;
                            TabbedPageViewModel vm = curPage.BindingContext as TabbedPageViewModel;
                            // Keeps the tab view model's authenticated state in step with the
                            // login setting each time Home is shown.
                            vm.UserAuthenticated = Settings.IsLoggedIn;
                            //WhiteBackground
                            var colors = Application.Current.Resources.MergedDictionaries.FirstOrDefault();
                            Color color = colors["WhiteBackground"] as Color;
                            (curPage.BindingContext as TabbedPageViewModel).SetWebViewBackgroundColor(color);
                        }

                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Constructing this message switches the screen to sign-in as a side effect, before it is ever
    /// sent.
    /// </summary>
    public class NavigateToLoginPageMessage : ValueChangedMessage<MainPageViewModel>
    {
        /// <summary>
        /// Every child view model on the given instance must be set, or the constructor throws
        /// before the message exists. After it runs, only Login is active.
        /// </summary>
        public NavigateToLoginPageMessage(MainPageViewModel viewModel) : base(viewModel)
        {
            viewModel.LoginViewModel.Active = true;
            viewModel.HomeViewModel.Active = false;
            viewModel.SignupViewModel.Active = false;
            viewModel.AccessCodeViewModel.Active = false;
            viewModel.LoyaltyBenefitViewModel.Active = false;
            viewModel.CustomerViewModel.Active = false;
            viewModel.TransactionHistoryViewModel.Active = false;
        }
    }
    
}
