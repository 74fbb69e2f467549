using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using talreZa.Commerce.App.ViewModels;

namespace talreZa.Commerce.App.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TransactionHistoryView : ContentView
{
    private DataTemplate CreateLoadDataTemplate()
    {
        // Resources are looked up again each time the template is instantiated.
        return new DataTemplate(() =>
        {
            // The 5-unit outer rows and columns frame the content cell at column 1 with a fixed
            // margin.
            var grid = new Grid
            {
                BackgroundColor = (Color)FindTemplateResource("BackgroundPrimary"),
                VerticalOptions = LayoutOptions.StartAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(5) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(5) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(5) }
                }
            };

            var dateLabel = new Label();
            Grid.SetRow(dateLabel, 1);
            Grid.SetColumn(dateLabel, 1);
            // The path resolves against each item's BindingContext, so a renamed property leaves
            // the label blank without an error.
            dateLabel.SetBinding(Label.TextProperty, "TransactionDate");
            dateLabel.Style = (Style)FindTemplateResource("TransactionGridLabel");
            grid.Children.Add(dateLabel);

            var receiptLabel = new Label();
            Grid.SetRow(receiptLabel, 2);
            Grid.SetColumn(receiptLabel, 1);
            receiptLabel.SetBinding(Label.TextProperty, "ReceiptNumber");
            receiptLabel.Style = (Style)FindTemplateResource("TransactionGridLabel");
            grid.Children.Add(receiptLabel);

            return grid;
        });
    }

    /// <summary>
    /// The view's own resources take precedence over application-wide ones. A key found in neither
    /// returns null, so callers get a null Color or Style rather than an exception.
    /// </summary>
    private object FindTemplateResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
