using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Buttons;

namespace talreZa.Commerce.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductView : ContentView
    {
        /// <summary>
        /// Builds one list row: a frame around a grid holding description, price and checkbox.
        /// </summary>
        private object LoadProductCellTemplate()
        {
            Frame frame = new Frame
            {
                CornerRadius = 0f,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = (Color)LookupResource("Border"),
                BackgroundColor = (Color)LookupResource("ProductDetailDefaultColor"),
                Padding = new Thickness(1.0)
            };

            // Of the 400-unit width, the two 1-unit edge columns, the 60-unit price column and the
            // 30-unit checkbox column take 92, leaving 308 for the description.
            Grid grid = new Grid
            {
                BackgroundColor = Colors.Transparent,
                WidthRequest = 400.0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(1.0)),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(60.0)),
                    new ColumnDefinition(new GridLength(30.0)),
                    new ColumnDefinition(new GridLength(1.0))
                }
            };

            Label label = new Label();
            Grid.SetColumn(label, 1);
            // Resolved against each row's binding context, so every item needs Description and
            // PriceCaption properties.
            label.SetBinding(Label.TextProperty, "Description");
            label.Style = (Style)LookupResource("LabelProductDetail");
            grid.Children.Add(label);

            Label label2 = new Label();
            Grid.SetColumn(label2, 2);
            label2.SetBinding(Label.TextProperty, "PriceCaption");
            label2.Style = (Style)LookupResource("LabelProductDetailPrice");
            grid.Children.Add(label2);

            SfCheckBox sfCheckBox = new SfCheckBox();
            Grid.SetColumn(sfCheckBox, 3);
            sfCheckBox.SetValue(SfCheckBox.IsCheckedProperty, (bool?)false);
            // Taps pass through the checkbox to the row beneath, so the user cannot toggle it
            // directly.
            sfCheckBox.InputTransparent = true;
            sfCheckBox.HorizontalOptions = LayoutOptions.End;
            sfCheckBox.SetValue(SfCheckBox.CornerRadiusProperty, new CornerRadius(10.0));
            sfCheckBox.Scale = 1.0;
            sfCheckBox.CheckedColor = (Color)LookupResource("CheckboxCheckedColor");
            sfCheckBox.UncheckedColor = (Color)LookupResource("CheckboxUnheckedColor");
            grid.Children.Add(sfCheckBox);

            frame.Content = grid;

            ViewCell viewCell = new ViewCell();
            viewCell.View = frame;
            return viewCell;
        }

        /// <summary>
        /// Searches this view, then each ancestor, then the application, so the nearest definition
        /// of a key wins. Returns null when no level defines it, and callers then set a null colour
        /// or style.
        /// </summary>
        private object LookupResource(string key)
        {
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visualElement && visualElement.Resources.TryGetValue(key, out object value))
                {
                    return value;
                }
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object applicationValue))
            {
                return applicationValue;
            }

            return null;
        }
    }
}
