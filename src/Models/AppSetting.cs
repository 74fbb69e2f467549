namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// One key/value pair from the initialize service.
    /// </summary>
    public class AppSetting
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
