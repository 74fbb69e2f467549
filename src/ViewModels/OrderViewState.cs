/*
 * States of the ordering flow, from catalog through cart, checkout and payment, plus update and
 * checkout variants.
 */
namespace talreZa.Commerce.App.ViewModels;

public enum OrderViewState
{
    CatalogView,
    OrderView,
    CartView,
    CheckoutView,
    PaymentView,
    OrderViewSelected,
    UpdateCartItem,
    CheckoutViewOnCancelPayment,
    CheckoutViewOnPendingOrder
}
