using System.Text.Json;
using CommunityToolkit.Maui;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.DataProvider;
using talreZa.Commerce.App.DataProvider.Rest;
using talreZa.Commerce.App.Localize;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.ViewModels;
using talreZa.Commerce.App.Views.CustomControls;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.TabView;

namespace talreZa.Commerce.App.Views;

public partial class TransactionHistoryView : ContentView
{
    public TransactionHistoryView()
    {
        InitializeComponent();
    }

    private DataTemplate CreateAmountHeaderTemplate()
    {
        // The factory runs each time the template is instantiated, so every header gets its own
        // grid and label.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)FindResource("BackgroundSelected")
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // The fixed 5-unit first column stays empty as a left inset; the label sits in the
            // star column after it.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var label = new Label
            {
                Text = "Amount",
                Style = (Style)FindResource("TransactionGridHeader"),
                BackgroundColor = (Color)FindResource("BackgroundSelected")
            };
            Grid.SetColumn(label, 1);
            grid.Children.Add(label);

            return grid;
        });
    }

    /// <summary>
    /// Checks this view's resources before the application's, so local keys override app-wide ones;
    /// returns null when neither has the key.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
