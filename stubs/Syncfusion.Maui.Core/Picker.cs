// Stands in for Syncfusion's Syncfusion.Maui.Picker: the picker's open state and its selection event args.
namespace Syncfusion.Maui.Picker;

public class SfPicker : View
{
    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPicker), false, BindingMode.TwoWay);

    public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
}

public class PickerSelectionChangedEventArgs : EventArgs
{
    public int NewValue { get; set; }
}
