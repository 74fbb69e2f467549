using talreZa.Commerce.App.Services;

namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// The customer's cart on the server; StatusCode carries Forbidden when the session expired.
    /// </summary>
    public class ShoppingCart
    {
        public StatusCode StatusCode { get; set; }
        public List<CartItemModel> ShoppingCartItems { get; set; }
        public string Total { get; set; }
    }
}
