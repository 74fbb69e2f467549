using SQLite;

namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A signed-in customer, stored locally and sent to and returned by the loyalty service.
    /// Rows are updated by object, so the customer id is the key.
    /// </summary>
    public class UniqueUser
    {
        [PrimaryKey]
        public string CustomerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string PINNumber { get; set; }
        public string DeviceId { get; set; }
        public string DeviceModel { get; set; }
        public string Platform { get; set; }
        public bool IsLogin { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
