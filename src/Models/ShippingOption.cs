namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// Pickup details of an order. ServerCurrentTime is "d/M/yyyy H:mm"; PickupTime is "HH:mm".
    /// </summary>
    public class ShippingOption
    {
        public string ServerCurrentTime { get; set; }
        public DateTime PickupDate { get; set; }
        public string PickupTime { get; set; }
        public List<DateTime> DisableDates { get; set; }
        public StoreOpenDays StoreOpenDays { get; set; }
        public bool IsRecurring { get; set; }
    }
}
