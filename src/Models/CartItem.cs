namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A cart line with one picked condiment, built while adding to the cart.
    /// </summary>
    public class CartItem
    {
        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal ItemTotal { get; set; }
        public string CondimentName { get; set; }
        public string CondimentPrice { get; set; }
        public string CondimentTotalPrice { get; set; }
        public string CondimentGroupId { get; set; }
        public List<CondimentItem> Condiments { get; set; } = new List<CondimentItem>();
    }
}
