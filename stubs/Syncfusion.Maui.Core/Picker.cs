// Stands in for Syncfusion's Syncfusion.Maui.Picker: a dialog picker with columns of items; choosing an item in a
// column (its SelectedIndex) raises SelectionChanged. It draws nothing.
using System.Collections;

namespace Syncfusion.Maui.Picker;

public enum PickerMode
{
    Default,
    Dialog
}

public class SfPicker : View
{
    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPicker), false, BindingMode.TwoWay);

    public SfPicker()
    {
        Columns.CollectionChanged += (s, e) =>
        {
            foreach (PickerColumn column in e.NewItems ?? Array.Empty<PickerColumn>())
            {
                column.Picker = this;
                AddLogicalChild(column);
            }
        };
    }

    public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
    public PickerMode Mode { get; set; }
    public System.Collections.ObjectModel.ObservableCollection<PickerColumn> Columns { get; } = new();
    public PickerFooterView FooterView { get; set; }

    public event EventHandler<PickerSelectionChangedEventArgs> SelectionChanged;
    public event EventHandler<PickerSelectionChangedEventArgs> CancelButtonClicked;

    internal void OnSelectionChanged(int index) => SelectionChanged?.Invoke(this, new PickerSelectionChangedEventArgs { NewValue = index });
}

public class PickerColumn : Element
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(PickerColumn), null);
    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(PickerColumn), 0,
        propertyChanged: (bindable, oldValue, newValue) => ((PickerColumn)bindable).Picker?.OnSelectionChanged((int)newValue));

    internal SfPicker Picker { get; set; }
    public string HeaderText { get; set; }
    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
}

public class PickerFooterView
{
    public double Height { get; set; }
}

public class PickerSelectionChangedEventArgs : EventArgs
{
    public int NewValue { get; set; }
}
