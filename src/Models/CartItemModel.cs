namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A line of the server's shopping cart; in the cart list, one row per condiment of a line,
    /// the rows of a line sharing its ID.
    /// </summary>
    public class CartItemModel
    {
        public int ID { get; set; }
        public string ProductId { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public decimal ItemTotal { get; set; }
        public string CondimentGroupId { get; set; }
        public string CondimentName { get; set; }
        public string CondimentPrice { get; set; }
        public string CondimentTotalPrice { get; set; }
        public List<CondimentItemModel> Condiments { get; set; } = new List<CondimentItemModel>();
        public int CustomerId { get; set; }
    }
}
