// Stands in for Syncfusion's SfButton (Syncfusion.Maui.Buttons): MAUI's Button, whose public SendClicked()
// stands for a user's click (it runs Command with CommandParameter and raises Clicked), plus the icon and
// stroke settings the app sets.
namespace Syncfusion.Maui.Buttons;

public class SfButton : Button
{
    public static readonly BindableProperty ShowIconProperty = BindableProperty.Create(nameof(ShowIcon), typeof(bool), typeof(SfButton), false);
    public static readonly BindableProperty ImageSizeProperty = BindableProperty.Create(nameof(ImageSize), typeof(double), typeof(SfButton), 0d);
    public static readonly BindableProperty StrokeProperty = BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(SfButton), null);

    public bool ShowIcon { get => (bool)GetValue(ShowIconProperty); set => SetValue(ShowIconProperty, value); }
    public double ImageSize { get => (double)GetValue(ImageSizeProperty); set => SetValue(ImageSizeProperty, value); }
    public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
}
