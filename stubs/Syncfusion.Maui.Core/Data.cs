// Stands in for Syncfusion's Syncfusion.Maui.Data namespace, which the app imports but takes nothing from;
// C# needs one public type in it for the using line to resolve.
namespace Syncfusion.Maui.Data;

public static class DataNamespace
{
}
