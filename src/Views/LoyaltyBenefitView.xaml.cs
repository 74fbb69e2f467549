using talreZa.Commerce.App.ViewModels;

namespace talreZa.Commerce.App.Views;

/// <summary>
/// Represents the loyalty benefits view displayed within the Loyalty screen, presenting information
/// about available rewards and promotional offers.
/// </summary>
public partial class LoyaltyBenefitView : ContentView
{
    public LoyaltyBenefitView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Casts BindingContext to LoyaltyBenefitViewModel, so it throws if the context was replaced by
    /// another type; null gives a NullReferenceException.
    /// </summary>
    public async Task UpdateLoyaltyBenefit()
    {
        await ((LoyaltyBenefitViewModel)BindingContext).UpdateLoyaltyBenefit();
    }
}
