namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// Asks the server to email an order's receipt.
    /// </summary>
    public class SendReceiptRequest
    {
        public string OrderId { get; set; }
        public string Email { get; set; }
    }
}
