using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using talreZa.Commerce.App.Common;
using Syncfusion.Maui.Buttons;

namespace talreZa.Commerce.App.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TransactionHistoryView : ContentView
{
    /// <summary>
    /// Each row is wrapped in a star-sized grid and stack layout so the receipt button fills the
    /// whole cell in the primary background colour.
    /// </summary>
    private DataTemplate CreateShowReceiptTemplate()
    {
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                BackgroundColor = (Color)FindStaticResource("BackgroundPrimary"),
                VerticalOptions = LayoutOptions.Fill,
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var stackLayout = new StackLayout
            {
                AutomationId = "ShowReceipt",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Background = new SolidColorBrush((Color)FindStaticResource("BackgroundPrimary")),
            };

            var receiptButton = new SfButton
            {
                ShowIcon = true,
                ImageSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
                {
                    Source = "talreZa.Commerce.App.Resources.AppIcon.receipt_icon.png"
                }).ProvideValue(null),
                Background = new SolidColorBrush((Color)FindStaticResource("BackgroundPrimary")),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Stroke = new SolidColorBrush((Color)FindStaticResource("BackgroundPrimary")),
            };
            // The command comes from transactionHistory's BindingContext rather than the row's,
            // because each row's BindingContext is its own item; every row shares the screen's
            // single ShowReceipt command.
            receiptButton.SetBinding(SfButton.CommandProperty, new Binding("BindingContext.ShowReceipt", source: transactionHistory));
            // The parameter binds to the row context's Content, so the command receives the value
            // for the sale this row shows.
            receiptButton.SetBinding(SfButton.CommandParameterProperty, new Binding("Content"));

            stackLayout.Children.Add(receiptButton);
            grid.Children.Add(stackLayout);
            return grid;
        });
    }

    /// <summary>
    /// The view's own Resources are checked first, then application resources; an absent app-level
    /// key makes the indexer throw.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current?.Resources[key];
    }
}
