namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A condiment option on the product screen, and one the customer has picked.
    /// </summary>
    public class CondimentItem
    {
        public string UID { get; set; }
        public string CondimentID { get; set; }
        public string CondimentGroupId { get; set; }
        public string Description { get; set; }
        public string PLUID { get; set; }
        public decimal Price { get; set; }
        public bool IsChargeable { get; set; }
        public bool Selected { get; set; }
        public string PriceCaption { get; set; }
    }
}
