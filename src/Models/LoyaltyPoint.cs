namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A customer's points balance as the loyalty service returns it.
    /// </summary>
    public class LoyaltyPoint
    {
        public string CustomerID { get; set; }
        public bool HasLoggedOut { get; set; }
        public string LoyaltyPoints { get; set; }
    }
}
