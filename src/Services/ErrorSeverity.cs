/*
 * Four severity levels in rising order, with Low as the default zero value.
 */
namespace talreZa.Commerce.App.Services;

public enum ErrorSeverity
{
    Low,
    Medium,
    Critical,
    Fatal
}
