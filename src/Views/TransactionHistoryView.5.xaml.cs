using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace talreZa.Commerce.App.Views;

public partial class TransactionHistoryView : ContentView
{
    private sealed partial class er
    {
        internal object LoadDataTemplate()
        {
            // The 5-unit outer rows and columns pad the content. Only rows 1 and 2 of column 1
            // hold labels, and the star column gives them the remaining width.
            var grid = new Grid
            {
                BackgroundColor = (Color)FindResource("BackgroundPrimary"),
                VerticalOptions = LayoutOptions.StartAndExpand,
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(5d)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(5d))
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(5d)),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(5d))
                }
            };

            var transactionTypeLabel = new Label();
            Grid.SetRow(transactionTypeLabel, 1);
            Grid.SetColumn(transactionTypeLabel, 1);
            // The path is resolved against each row's BindingContext at runtime.
            transactionTypeLabel.SetBinding(Label.TextProperty, "TransactionType");
            transactionTypeLabel.Style = (Style)FindResource("TransactionGridLabel");
            grid.Children.Add(transactionTypeLabel);

            var collectionDateLabel = new Label();
            Grid.SetRow(collectionDateLabel, 2);
            Grid.SetColumn(collectionDateLabel, 1);
            collectionDateLabel.SetBinding(Label.TextProperty, "CollectionDate");
            collectionDateLabel.Style = (Style)FindResource("TransactionGridLabel");
            grid.Children.Add(collectionDateLabel);

            return grid;
        }

        /// <summary>
        /// Looks in parentValues in order and takes the first match, then falls back to application
        /// resources. Returns null when no source has the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (parentValues != null)
            {
                foreach (var parent in parentValues)
                {
                    // Entries that are not VisualElements are skipped.
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;

            return null;
        }
    }
}
