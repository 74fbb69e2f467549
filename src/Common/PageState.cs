namespace talreZa.Commerce.App.Common;

public enum PageState
{
    Home,
    Main,
    Signup,
    Login,
    AccessCode,
    Loyalty,
    LoyaltyBenefit,
    TransactionHistory,
    Settings
}
