// Stands in for Syncfusion's grid columns (Syncfusion.Maui.DataGrid): a column's mapping, header and cell
// templates, and the row data that cell templates look up.
namespace Syncfusion.Maui.DataGrid;

public abstract class DataGridColumn
{
    public string MappingName { get; set; }

    public string HeaderText { get; set; }

    public double Width { get; set; } = double.NaN;

    public Thickness CellPadding { get; set; }

    public DataTemplate HeaderTemplate { get; set; }
}

public class DataGridTemplateColumn : DataGridColumn
{
    public DataTemplate CellTemplate { get; set; }
}

public class DataGridRowData
{
    public object RowData { get; set; }
}
