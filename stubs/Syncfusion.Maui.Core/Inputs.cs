// Stands in for Syncfusion's Syncfusion.Maui.Inputs: the numeric entry and its value-changed event args.
namespace Syncfusion.Maui.Inputs;

public enum NumericEntryUpDownPlacementMode { Inline }

public class SfNumericEntry : View
{
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfNumericEntry), 0d, BindingMode.TwoWay,
        propertyChanged: (bindable, oldValue, newValue) => ((SfNumericEntry)bindable).ValueChanged?.Invoke(bindable, new NumericEntryValueChangedEventArgs()));
    public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfNumericEntry), 0d);
    public static readonly BindableProperty AutoReverseProperty = BindableProperty.Create(nameof(AutoReverse), typeof(bool), typeof(SfNumericEntry), false);
    public static readonly BindableProperty UpDownPlacementModeProperty = BindableProperty.Create(nameof(UpDownPlacementMode), typeof(NumericEntryUpDownPlacementMode), typeof(SfNumericEntry), NumericEntryUpDownPlacementMode.Inline);

    public event EventHandler<NumericEntryValueChangedEventArgs> ValueChanged;

    public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
    public bool AutoReverse { get => (bool)GetValue(AutoReverseProperty); set => SetValue(AutoReverseProperty, value); }
    public NumericEntryUpDownPlacementMode UpDownPlacementMode { get => (NumericEntryUpDownPlacementMode)GetValue(UpDownPlacementModeProperty); set => SetValue(UpDownPlacementModeProperty, value); }
}

public class NumericEntryValueChangedEventArgs : EventArgs
{
}

public class ValueChangedEventArgs : EventArgs
{
    public double Value { get; set; }
}
