namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// An HTML text from the store (terms, benefits, specials, about us, payment results).
    /// </summary>
    public class Topic
    {
        public string Body { get; set; }
        public bool NeedUpdate { get; set; }
        public string ServerModifiedDate { get; set; }
    }
}
