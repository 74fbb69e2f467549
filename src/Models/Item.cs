using System.Collections.ObjectModel;
using SQLite;

namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A product variant on the product screen with its condiments and picks; also the row of
    /// the local Item table, whose new rows carry the all-zero Guid string as Id.
    /// </summary>
    public class Item
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public string PriceCaption { get; set; }
        public string ImageUrl { get; set; }
        public bool Selected { get; set; }
        public int Quantity { get; set; }
        public decimal ItemTotal { get; set; }
        public bool Done { get; set; }

        [Ignore]
        public List<CondimentGroup> CondimentGroups { get; set; } = new List<CondimentGroup>();

        [Ignore]
        public ObservableCollection<CondimentItem> SelectedCondiment { get; set; } = new ObservableCollection<CondimentItem>();
    }
}
