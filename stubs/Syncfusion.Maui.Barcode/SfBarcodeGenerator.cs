// Stands in for Syncfusion's SfBarcodeGenerator (Syncfusion.Maui.Barcode): it keeps the value and symbology
// and draws nothing; the symbology shares the generator's BindingContext.
namespace Syncfusion.Maui.Barcode;

public class SfBarcodeGenerator : View
{
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(SfBarcodeGenerator), null);
    public static readonly BindableProperty ShowTextProperty = BindableProperty.Create(nameof(ShowText), typeof(bool), typeof(SfBarcodeGenerator), false);
    public static readonly BindableProperty SymbologyProperty = BindableProperty.Create(nameof(Symbology), typeof(SymbologyBase), typeof(SfBarcodeGenerator), null,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (newValue is SymbologyBase symbology)
                SetInheritedBindingContext(symbology, bindable.BindingContext);
        });

    public string Value { get => (string)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public bool ShowText { get => (bool)GetValue(ShowTextProperty); set => SetValue(ShowTextProperty, value); }
    public SymbologyBase Symbology { get => (SymbologyBase)GetValue(SymbologyProperty); set => SetValue(SymbologyProperty, value); }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (Symbology != null)
            SetInheritedBindingContext(Symbology, BindingContext);
    }
}
