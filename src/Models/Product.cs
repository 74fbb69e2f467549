namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A product (one SKU) as the catalog returns it.
    /// </summary>
    public class Product
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string FullDescription { get; set; }
        public decimal OriginalPrice { get; set; }
        public string ImageUrl { get; set; }
        public List<CondimentGroup> CondimentGroups { get; set; }
    }
}
