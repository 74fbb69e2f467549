using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Syncfusion.Maui.Core;


namespace talreZa.Commerce.App {
    public partial class TabbedPage : global::Microsoft.Maui.Controls.ContentPage {
        
        private StackLayout LoadBusyIndicatorTemplate() {
            var busyindicator = new SfBusyIndicator {
                StyleId = "busyindicator",
                AnimationType = AnimationType.DoubleCircle,
                WidthRequest = 100d,
                HeightRequest = 100d,
                SizeFactor = 0.7,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Colors.Transparent,
                IndicatorColor = GetResourceColor("BackgroundSelected"),
                OverlayFill = Brush.Transparent
            };
            busyindicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            // Visibility and animation both follow IsLoading from the inherited BindingContext, so
            // they switch together.
            busyindicator.SetBinding(SfBusyIndicator.IsRunningProperty, "IsLoading");
            busyindicator.DurationFactor = 0.4;

            var layout = new StackLayout {
                Padding = new Thickness(5d),
                BackgroundColor = Colors.Transparent
            };
            layout.Children.Add(busyindicator);
            return layout;
        }

        private Color GetResourceColor(string key) {
            // Page resources are searched before application resources, so a page key overrides an
            // application one; a non-Color value throws on the cast.
            if (Resources.TryGetValue(key, out var value) || (Application.Current?.Resources.TryGetValue(key, out value) ?? false)) {
                return (Color)value;
            }
            // A key found in neither dictionary yields null as the indicator colour.
            return null;
        }
    }
}
