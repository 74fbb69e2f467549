namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// An order's totals; OrderTotal is the display text, e.g. "$23.00".
    /// </summary>
    public class SummaryTotal
    {
        public string OrderTotal { get; set; }
    }
}
