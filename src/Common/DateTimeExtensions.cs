namespace talreZa.Commerce.App.Common;

/// <summary>
/// Imported with "using static" by ShoppingCartService; none of its members is used.
/// </summary>
public static class DateTimeExtensions
{
}
