/*
 * Async cart and order operations keyed by an int customer id, where cart-changing calls return
 * the resulting ShoppingCart and order actions wrap results in DataResult.
 */
using talreZa.Commerce.App.Models;

namespace talreZa.Commerce.App.Services;

public interface IShoppingCartService
{
    Task<ShoppingCart> AddProductToCart(CartItemModel cartItem);
    Task<ShoppingCart> UpdateShoppingCart(CartItemModel cartItem);
    Task<ShoppingCart> GetShoppingCart(int customerId);
    /// <summary>
    /// isNewRecurring defaults to true when callers omit it.
    /// </summary>
    Task<DataResult<Order>> ProceedOrder(int customerId, ShippingOption shippingOption, bool isNewRecurring = true);
    /// <summary>
    /// Incomplete and recurring orders are addressed by Guid rather than by int id.
    /// </summary>
    Task<DataResult<bool>> ProceedIncompleteOrder(Guid orderGuid, ShippingOption pickupOption, int customerId);
    Task<List<Order>> GetIncompleteOrders(int customerId);
    Task<DataResult<Order>> CancelOrder(int customerId, Guid orderGuid);
    Task<List<Order>> GetRecurringOrders(int customerId);
    Task<Order> GetRecurringOrderDetail(Guid orderGuid);
    Task<ShoppingCart> DeleteShoppingCart(int cartItemId, int customerId);
    Task<Checkout> Checkout(int customerId);
}
