namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A group of condiment options of a product.
    /// </summary>
    public class CondimentGroup
    {
        public int CondimentGroupID { get; set; }
        public int ProductId { get; set; }
        public string Description { get; set; }
        public bool IsMultipleOption { get; set; }
        public List<CondimentItem> Condiments { get; set; }
    }
}
