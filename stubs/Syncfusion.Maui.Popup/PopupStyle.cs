// Stands in for Syncfusion's PopupStyle (Syncfusion.Maui.Popup), the look of a popup; it only keeps its values.
namespace Syncfusion.Maui.Popup;

public class PopupStyle : BindableObject
{
    public static readonly BindableProperty StrokeProperty = BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(PopupStyle), null);
    public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(PopupStyle), 0d);
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PopupStyle), default(CornerRadius));
    public static readonly BindableProperty MessageBackgroundProperty = BindableProperty.Create(nameof(MessageBackground), typeof(Brush), typeof(PopupStyle), null);
    public static readonly BindableProperty PopupBackgroundProperty = BindableProperty.Create(nameof(PopupBackground), typeof(Brush), typeof(PopupStyle), null);
    public static readonly BindableProperty HeaderBackgroundProperty = BindableProperty.Create(nameof(HeaderBackground), typeof(Brush), typeof(PopupStyle), null);
    public static readonly BindableProperty FooterBackgroundProperty = BindableProperty.Create(nameof(FooterBackground), typeof(Brush), typeof(PopupStyle), null);

    public Color Stroke { get => (Color)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    public Brush MessageBackground { get => (Brush)GetValue(MessageBackgroundProperty); set => SetValue(MessageBackgroundProperty, value); }
    public Brush PopupBackground { get => (Brush)GetValue(PopupBackgroundProperty); set => SetValue(PopupBackgroundProperty, value); }
    public Brush HeaderBackground { get => (Brush)GetValue(HeaderBackgroundProperty); set => SetValue(HeaderBackgroundProperty, value); }
    public Brush FooterBackground { get => (Brush)GetValue(FooterBackgroundProperty); set => SetValue(FooterBackgroundProperty, value); }
}
