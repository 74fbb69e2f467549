// Stands in for Syncfusion's barcode symbologies (Syncfusion.Maui.Barcode): the base type and the QR code
// settings the app sets.
namespace Syncfusion.Maui.Barcode;

public enum QRInputMode { Binary }

public enum QRCodeVersion { Auto }

public abstract class SymbologyBase : BindableObject
{
}

public class QRCode : SymbologyBase
{
    public static readonly BindableProperty InputModeProperty = BindableProperty.Create(nameof(InputMode), typeof(QRInputMode), typeof(QRCode), QRInputMode.Binary);
    public static readonly BindableProperty CodeVersionProperty = BindableProperty.Create(nameof(CodeVersion), typeof(QRCodeVersion), typeof(QRCode), QRCodeVersion.Auto);
    public static readonly BindableProperty ModuleProperty = BindableProperty.Create(nameof(Module), typeof(double), typeof(QRCode), 0d);

    public QRInputMode InputMode { get => (QRInputMode)GetValue(InputModeProperty); set => SetValue(InputModeProperty, value); }
    public QRCodeVersion CodeVersion { get => (QRCodeVersion)GetValue(CodeVersionProperty); set => SetValue(CodeVersionProperty, value); }
    public double Module { get => (double)GetValue(ModuleProperty); set => SetValue(ModuleProperty, value); }
}
