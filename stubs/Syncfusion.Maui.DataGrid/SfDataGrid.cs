// Stands in for Syncfusion's SfDataGrid (Syncfusion.Maui.DataGrid): it keeps its rows' source, columns and
// look, and draws nothing.
using System.Collections;
using System.Collections.ObjectModel;

namespace Syncfusion.Maui.DataGrid;

public enum AutoGenerateColumnsMode { None }

public enum GridLinesVisibility { Horizontal }

public enum ColumnWidthMode { Fill }

public class SfDataGrid : View
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfDataGrid), null);
    public static readonly BindableProperty AutoGenerateColumnsModeProperty = BindableProperty.Create(nameof(AutoGenerateColumnsMode), typeof(AutoGenerateColumnsMode), typeof(SfDataGrid), AutoGenerateColumnsMode.None);
    public static readonly BindableProperty GridLinesVisibilityProperty = BindableProperty.Create(nameof(GridLinesVisibility), typeof(GridLinesVisibility), typeof(SfDataGrid), GridLinesVisibility.Horizontal);
    public static readonly BindableProperty HeaderGridLinesVisibilityProperty = BindableProperty.Create(nameof(HeaderGridLinesVisibility), typeof(GridLinesVisibility), typeof(SfDataGrid), GridLinesVisibility.Horizontal);
    public static readonly BindableProperty ColumnWidthModeProperty = BindableProperty.Create(nameof(ColumnWidthMode), typeof(ColumnWidthMode), typeof(SfDataGrid), ColumnWidthMode.Fill);
    public static readonly BindableProperty DefaultStyleProperty = BindableProperty.Create(nameof(DefaultStyle), typeof(DataGridStyle), typeof(SfDataGrid), null);

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public AutoGenerateColumnsMode AutoGenerateColumnsMode { get => (AutoGenerateColumnsMode)GetValue(AutoGenerateColumnsModeProperty); set => SetValue(AutoGenerateColumnsModeProperty, value); }
    public GridLinesVisibility GridLinesVisibility { get => (GridLinesVisibility)GetValue(GridLinesVisibilityProperty); set => SetValue(GridLinesVisibilityProperty, value); }
    public GridLinesVisibility HeaderGridLinesVisibility { get => (GridLinesVisibility)GetValue(HeaderGridLinesVisibilityProperty); set => SetValue(HeaderGridLinesVisibilityProperty, value); }
    public ColumnWidthMode ColumnWidthMode { get => (ColumnWidthMode)GetValue(ColumnWidthModeProperty); set => SetValue(ColumnWidthModeProperty, value); }
    public DataGridStyle DefaultStyle { get => (DataGridStyle)GetValue(DefaultStyleProperty); set => SetValue(DefaultStyleProperty, value); }
    public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();
}

public class DataGridStyle
{
    public double GridLineStrokeThickness { get; set; }

    public Color GridLineColor { get; set; }
}
