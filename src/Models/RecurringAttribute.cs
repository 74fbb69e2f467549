namespace talreZa.Commerce.App.Models
{
    /// <summary>
    /// Registered with the service container only; no member is used.
    /// </summary>
    public class RecurringAttribute
    {
    }
}
