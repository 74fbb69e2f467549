namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// A row of the transaction history grid.
    /// </summary>
    public class TransactionModel
    {
        public string OrderId { get; set; }
        public string ReceiptNumber { get; set; }
        public decimal TotalAmount { get; set; }
        public DateTime TransactionDate { get; set; }
        public string CollectionDate { get; set; }
        public string TransactionType { get; set; }
        public string ReceiptContents { get; set; }
        public ReceiptContent Content { get; set; }
    }
}
