using talreZa.Commerce.App.Services;

namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// An order on the server; StatusCode carries Forbidden when the session expired.
    /// </summary>
    public class Order
    {
        public int OrderId { get; set; }
        public Guid OrderGuid { get; set; }
        public StatusCode StatusCode { get; set; }
        public List<string> Errors { get; set; }
        public ShippingOption ShippingOption { get; set; }
        public SummaryTotal SummaryTotal { get; set; }
    }
}
