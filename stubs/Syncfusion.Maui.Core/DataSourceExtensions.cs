// Stands in for Syncfusion's Syncfusion.Maui.DataSource.Extensions: ToList<T> over a non-generic sequence,
// such as a group's Items.
using System.Collections;

namespace Syncfusion.Maui.DataSource.Extensions;

public static class DataSourceExtensions
{
    public static List<T> ToList<T>(this IEnumerable source) => new List<T>(source.Cast<T>());
}
