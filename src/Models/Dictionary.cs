using SQLite;

namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A local table that is only created and dropped; sqlite-net needs one column to create it.
    /// </summary>
    public class Dictionary
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
