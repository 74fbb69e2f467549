// Stands in for Syncfusion's segmented control (Syncfusion.Maui.Buttons): its segments and the selected one;
// choosing a segment (SelectedIndex) raises SelectionChanged. It draws nothing.
using System.Collections;

namespace Syncfusion.Maui.Buttons;

public class SfSegmentedControl : View
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSegmentedControl), null);
    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int?), typeof(SfSegmentedControl), null, BindingMode.TwoWay,
        propertyChanged: (bindable, oldValue, newValue) => ((SfSegmentedControl)bindable).SelectionChanged?.Invoke(bindable, new SelectionChangedEventArgs { NewIndex = (int?)newValue }));

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public int? SelectedIndex { get => (int?)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

    public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
}

public class SfSegmentItem
{
    public string Text { get; set; }
}

public class SelectionChangedEventArgs : EventArgs
{
    public int? NewIndex { get; set; }
}
