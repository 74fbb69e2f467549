/*
 * Backs the home page. It reads the loyalty, login and specials flags from Settings once in the
 * constructor, and offers three commands that send navigation messages for signup, login and
 * loyalty benefits. It also holds the login, signup, access code and loyalty benefit view models
 * as notifying properties.
 */
using System.Web;
using System.Windows.Input;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using CommunityToolkit.Mvvm.Messaging;

namespace talreZa.Commerce.App.ViewModels;

public class HomeViewModel : BaseViewModel
{
    /// <summary>
    /// These are plain auto-properties, not SetProperty-backed ones, so assigning them raises no
    /// change notification.
    /// </summary>
    public int CartItemQuantity { get; set; }
    public bool IsIncompleteOrder { get; set; }
    public bool EnableLoyalty { get; set; }
    public bool CartItemQuantityVisibility { get; set; }
    public bool IsUserLoggedIn { get; set; }
    public bool CatalogAvailable { get; set; }
    public bool ShowSpecials { get; set; }

    private LoginViewModel _loginViewModel;
    private SignupViewModel _signupViewModel;
    private LoyaltyBenefitViewModel _loyaltyBenefitViewModel;
    private AccessCodeViewModel _accessCodeViewModel;

    public event EventHandler NavigateButton;

    public LoginViewModel LoginViewModel
    {
        get => _loginViewModel;
        set => SetProperty(ref _loginViewModel, value);
    }

    public SignupViewModel SignupViewModel
    {
        get => _signupViewModel;
        set => SetProperty(ref _signupViewModel, value);
    }

    public AccessCodeViewModel AccessCodeViewModel
    {
        get => _accessCodeViewModel;
        set => SetProperty(ref _accessCodeViewModel, value);
    }

    public LoyaltyBenefitViewModel LoyaltyBenefitViewModel
    {
        get => _loyaltyBenefitViewModel;
        set => SetProperty(ref _loyaltyBenefitViewModel, value);
    }

    public HomeViewModel()
    {
        EnableLoyalty = Settings.EnableLoyalty;
        IsUserLoggedIn = Settings.IsLoggedIn;

        // This reduces to "not hiding specials, or logged in". With HideSpecialsAnonymous true and
        // IsLoggedIn false, specials are hidden; every other combination shows them.
        ShowSpecials = (!Settings.HideSpecialsAnonymous) || (Settings.HideSpecialsAnonymous && Settings.IsLoggedIn);
        InitializeCommands();
    }

    private void InitializeCommands()
    {
        // Each command only sends a PageNavigationMessage on the default messenger and holds no
        // state of its own.
        NewCustomerCommand = new Command(() =>
        {
            WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.Signup));
        });

        ExistingCustomerCommand = new Command(() =>
        {
            WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.Login));
        });

        LoyaltyBenefitCommand = new Command(() =>
        {
            WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageState.LoyaltyBenefit));
        });
    }

    public ICommand NewCustomerCommand { get; set; }
    public ICommand ExistingCustomerCommand { get; set; }
    public ICommand LoyaltyBenefitCommand { get; set; }
}
