namespace talreZa.Commerce.App.Views
{
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using talreZa.Commerce.App.Common.Constants;
    using talreZa.Commerce.App.Common.Extensions;
    using talreZa.Commerce.App.Helpers;
    using talreZa.Commerce.App.Properties;
    using talreZa.Commerce.App.ViewModels;
    using Syncfusion.Maui.DataGrid;
    using Syncfusion.Maui.DataSource;
    using Syncfusion.Maui.Popup;

    /// <summary>
    /// Interaction logic for TransactionHistoryView.xaml
    /// </summary>
    public partial class TransactionHistoryView : ContentView
    {
        /// <summary>
        /// Template for a selected item: a full-size layout without padding
        /// that shows the shared selection background.
        /// </summary>
        private DataTemplate CreateSelectedItemTemplate()
        {
            // The factory runs per view it builds, so each selected row gets its own layout and
            // reads the colour then.
            return new DataTemplate(() => new StackLayout
            {
                BackgroundColor = (Color)FindResource("BackgroundSelected"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            });
        }

        /// <summary>
        /// This view's own dictionary wins over the app-wide one; parent elements' resources are
        /// never searched.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // A key missing here makes the indexer throw rather than return null.
            return Application.Current.Resources[key];
        }
    }
}
