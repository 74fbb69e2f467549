using talreZa.Commerce.App.Services;

namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// The server's answer to a checkout; StatusCode carries Forbidden when the session expired.
    /// </summary>
    public class Checkout
    {
        public StatusCode StatusCode { get; set; }
        public ShippingOption ShippingOption { get; set; }
    }
}
