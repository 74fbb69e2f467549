namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A condiment of a cart line, as exchanged with the shopping cart service.
    /// </summary>
    public class CondimentItemModel
    {
        public string UID { get; set; }
        public string CondimentID { get; set; }
        public string CondimentGroupId { get; set; }
        public string Description { get; set; }
        public string PLUID { get; set; }
        public decimal Price { get; set; }
        public decimal PriceExclTax { get; set; }
        public decimal PriceInclTax { get; set; }
    }
}
