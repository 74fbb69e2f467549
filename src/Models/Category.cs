namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A catalog category with its products.
    /// </summary>
    public class Category
    {
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
        public List<Product> Products { get; set; }
    }
}
