/*
 * Result outcomes with explicit values, where Undefined (0) is the default.
 */
namespace talreZa.Commerce.App.Services;

public enum StatusCode
{
    Undefined = 0,
    Success = 1,
    Error = 2,
    Warning = 3,
    Forbidden = 4
}
