#pragma warning disable
#nullable disable

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;


using Microsoft.Extensions.DependencyInjection;

namespace talreZa.Commerce.App.Views {
    public partial class ProductView : global::Microsoft.Maui.Controls.ContentView {

        private global::Microsoft.Maui.Controls.DataTemplate CreateCondimentGroupHeaderTemplate() {
            // The factory runs once for each header the list creates, so every header gets its own
            // frame and label.
            return new global::Microsoft.Maui.Controls.DataTemplate(() => {
                Microsoft.Maui.Controls.Frame BorderModDetail = new Microsoft.Maui.Controls.Frame();
                BorderModDetail.CornerRadius = 0f;
                // A missing "Border" resource leaves the border color null.
                BorderModDetail.BorderColor = (global::Microsoft.Maui.Graphics.Color)FindViewResource("Border");
                BorderModDetail.Padding = new global::Microsoft.Maui.Thickness(1);
                BorderModDetail.HasShadow = false;
                BorderModDetail.HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
                BorderModDetail.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;

                Microsoft.Maui.Controls.Label LabelCondimentTitle = new Microsoft.Maui.Controls.Label();
                // Shows the header item's Key, the value the options are grouped by.
                LabelCondimentTitle.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("Key"));
                LabelCondimentTitle.Style = (global::Microsoft.Maui.Controls.Style)FindViewResource("LabelCondimentTitle");

                BorderModDetail.Content = LabelCondimentTitle;
                return BorderModDetail;
            });
        }

        /// <summary>
        /// Looks in the view's own resources before the application's, so a local entry overrides
        /// an app-wide one with the same key; returns null when neither has it.
        /// </summary>
        private object FindViewResource(string key) {
            if (this.Resources != null && this.Resources.TryGetValue(key, out object value))
                return value;
            if (global::Microsoft.Maui.Controls.Application.Current != null && global::Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
