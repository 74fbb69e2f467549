using talreZa.Commerce.App.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Buttons;

namespace talreZa.Commerce.App.Views
{
    public partial class ProductView : ContentView
    {
        public ProductView()
        {
            InitializeComponent();
        }

        private DataTemplate CreateProductItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    CornerRadius = 0f,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BorderColor = (Color)GetStaticResource("Border"),
                    BackgroundColor = (Color)GetStaticResource("ProductDetailDefaultColor"),
                    Padding = new Thickness(1d)
                };

                var grid = new Grid
                {
                    BackgroundColor = Colors.Transparent,
                    WidthRequest = 400d,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The 1-wide columns at both edges act as spacers. Within the 400 width, the
                // description column gets what is left: 400 - 1 - 60 - 30 - 1 = 308.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60d) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30d) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });

                var descriptionLabel = new Label
                {
                    Style = (Style)GetStaticResource("LabelProductDetail")
                };
                Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                grid.Children.Add(descriptionLabel);

                var priceLabel = new Label
                {
                    Style = (Style)GetStaticResource("LabelProductDetailPrice")
                };
                Grid.SetColumn(priceLabel, 2);
                priceLabel.SetBinding(Label.TextProperty, new Binding("PriceCaption"));
                grid.Children.Add(priceLabel);

                // Always shown ticked. InputTransparent lets taps pass through, so the tick can
                // never be cleared.
                var checkBox = new SfCheckBox
                {
                    IsChecked = true,
                    InputTransparent = true,
                    HorizontalOptions = LayoutOptions.End,
                    CornerRadius = new CornerRadius(10d),
                    Scale = 1d,
                    CheckedColor = (Color)GetStaticResource("CheckboxCheckedColor"),
                    UncheckedColor = (Color)GetStaticResource("CheckboxUnheckedColor")
                };
                Grid.SetColumn(checkBox, 3);
                grid.Children.Add(checkBox);

                frame.Content = grid;

                // Wrapped in a ViewCell because the template is used for cells.
                return new ViewCell { View = frame };
            });
        }

        /// <summary>
        /// Looks in this view's own resources first, then the application's. Returns null when
        /// neither has the key, so a missing key gives a null colour or style instead of an
        /// exception.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            object appValue = null;
            // With no current application or no resources, appValue stays null.
            Application.Current?.Resources?.TryGetValue(key, out appValue);
            return appValue;
        }
    }
}
