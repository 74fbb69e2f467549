using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.DataGrid;

namespace talreZa.Commerce.App.Views
{
    public partial class TransactionHistoryView : ContentView
    {
        private DataTemplate CreateTransactionHeaderTemplate()
        {
            // The factory runs on each instantiation, so every header gets its own grid and label.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)LookupResource("BackgroundSelected")
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // This empty 10-unit column is the left margin, which is why the label goes in
                // column 1.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var label = new Label
                {
                    Text = "Transaction",
                    Style = (Style)LookupResource("TransactionGridHeader"),
                    BackgroundColor = (Color)LookupResource("BackgroundSelected")
                };
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, 1);
                grid.Children.Add(label);

                return grid;
            });
        }

        /// <summary>
        /// Checks this view's resources first, then the application's, so a local key overrides an
        /// app-wide one; returns null if neither has it.
        /// </summary>
        private object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
