// Stands in for Syncfusion's SfTabItem (Syncfusion.Maui.TabView): a tab's header, badge and Content, the
// Content being its logical child.
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.TabView;

public class SfTabItem : View
{
    public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(string), typeof(SfTabItem), null);
    public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SfTabItem), null);
    public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(SfTabItem), null);
    public static readonly BindableProperty BadgeSettingsProperty = BindableProperty.Create(nameof(BadgeSettings), typeof(BadgeSettings), typeof(SfTabItem), null);
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfTabItem), 14d);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfTabItem), null);
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SfTabItem), null,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            var item = (SfTabItem)bindable;
            if (oldValue is View oldView)
                item.RemoveLogicalChild(oldView);
            if (newValue is View newView)
                item.AddLogicalChild(newView);
        });

    public string Header { get => (string)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
    public string BadgeText { get => (string)GetValue(BadgeTextProperty); set => SetValue(BadgeTextProperty, value); }
    public BadgeSettings BadgeSettings { get => (BadgeSettings)GetValue(BadgeSettingsProperty); set => SetValue(BadgeSettingsProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public bool IsSelected { get; internal set; }
}
