namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// Whether the store opens on each weekday; read by property name (DayOfWeek.ToString()).
    /// </summary>
    public class StoreOpenDays
    {
        public bool Sunday { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
    }
}
