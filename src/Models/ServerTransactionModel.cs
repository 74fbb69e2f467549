namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A past order as the transaction service returns it. CollectionDate is "H:mm";
    /// InvoiceImageUrl is "folder.name.ext".
    /// </summary>
    public class ServerTransactionModel
    {
        public int Id { get; set; }
        public string CollectionDate { get; set; }
        public decimal OrderTotal { get; set; }
        public DateTime CreatedOn { get; set; }
        public string PaymentStatus { get; set; }
        public string InvoiceImageUrl { get; set; }
    }
}
