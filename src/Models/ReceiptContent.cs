namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// What the receipt popup needs of a transaction.
    /// </summary>
    public class ReceiptContent
    {
        public string OrderId { get; set; }
        public string InvoiceUrl { get; set; }
    }
}
