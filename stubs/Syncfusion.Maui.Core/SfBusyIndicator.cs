// Stands in for Syncfusion's SfBusyIndicator (Syncfusion.Maui.Core): it keeps its settings and draws nothing.
namespace Syncfusion.Maui.Core;

public enum AnimationType { SingleCircle, DoubleCircle }

public class SfBusyIndicator : View
{
    public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(nameof(AnimationType), typeof(AnimationType), typeof(SfBusyIndicator), AnimationType.SingleCircle);
    public static readonly BindableProperty SizeFactorProperty = BindableProperty.Create(nameof(SizeFactor), typeof(double), typeof(SfBusyIndicator), 0d);
    public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(SfBusyIndicator), null);
    public static readonly BindableProperty OverlayFillProperty = BindableProperty.Create(nameof(OverlayFill), typeof(Brush), typeof(SfBusyIndicator), null);
    public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(SfBusyIndicator), false);
    public static readonly BindableProperty DurationFactorProperty = BindableProperty.Create(nameof(DurationFactor), typeof(double), typeof(SfBusyIndicator), 0d);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfBusyIndicator), null);
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfBusyIndicator), null);
    public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), false);

    public AnimationType AnimationType { get => (AnimationType)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
    public double SizeFactor { get => (double)GetValue(SizeFactorProperty); set => SetValue(SizeFactorProperty, value); }
    public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
    public Brush OverlayFill { get => (Brush)GetValue(OverlayFillProperty); set => SetValue(OverlayFillProperty, value); }
    public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
    public double DurationFactor { get => (double)GetValue(DurationFactorProperty); set => SetValue(DurationFactorProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
}
