using talreZa.Commerce.App.Model;
using talreZa.Commerce.App.Common;
using NotificationHubLibrary;
using talreZa.Linq.DataSource;
using Syncfusion.Maui.ListView;
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Inputs;

namespace talreZa.Commerce.App.Views;

public partial class ProductView : ContentView
{
    public ProductView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Sets IsVisible from the bound "Active", so the whole view shows only when the context
    /// reports it active.
    /// </summary>
    private void InitializeComponent()
    {
        productDetailView = this;
        this.SetBinding(IsVisibleProperty, "Active");

        Resources.Add("EventArgs", new EventArgsConverter());
        Resources.Add("ListViewColorConverter", new ListViewIndexToColorConverter());
        Resources.Add("LeftNavigationVisibilityConverter", new LeftNavigationVisibilityConverter());
        Resources.Add("RightNavigationVisibilityConverter", new RightNavigationVisibilityConverter());
        Resources.Add("ProductListHeightConverter", new ProductListviewHeightConverter());
        Resources.Add("ImageProductVisibilityConverter", new ImageProductVisibilityConverter());

        var scrollView = new ScrollView
        {
            BackgroundColor = (Color)GetResource("WhiteBackground")
        };

        var grid = new Grid
        {
            BackgroundColor = (Color)GetResource("WhiteBackground")
        };
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        var leftColumn = new ColumnDefinition();
        leftColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
        grid.ColumnDefinitions.Add(leftColumn);
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        var rightColumn = new ColumnDefinition();
        rightColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
        grid.ColumnDefinitions.Add(rightColumn);

        var content = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(0)
        };
        Grid.SetRow(content, 1);
        Grid.SetColumn(content, 1);

        var imageLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            BackgroundColor = Colors.Transparent
        };
        var productImage = new Image();
        productImage.SetBinding(Image.SourceProperty, "SelectedProductImageUrl");
        productImage.Style = (Style)GetResource("ImageProduct");
        productImage.SetBinding(IsVisibleProperty, "IsProductImageVisible");
        imageLayout.Children.Add(productImage);
        content.Children.Add(imageLayout);

        quantity = new SfNumericEntry();
        quantity.SetBinding(SfNumericEntry.ValueProperty, "Quantity", BindingMode.TwoWay);
        quantity.Minimum = 1;
        quantity.ValueChanged += quantity_ValueChanged;
        quantity.AutoReverse = false;
        quantity.IsEnabled = true;
        quantity.UpDownPlacementMode = NumericEntryUpDownPlacementMode.Inline;
        quantity.Style = (Style)GetResource("QtyNumeric");
        content.Children.Add(quantity);

        var titleFrame = new Frame
        {
            CornerRadius = 0,
            BorderColor = (Color)GetResource("Border"),
            Padding = new Thickness(1),
            HasShadow = false,
            Margin = new Thickness(0, 0, 0, -8)
        };
        titleFrame.Content = new Label
        {
            Text = "Item Selection",
            Style = (Style)GetResource("LabelCondimentTitle")
        };
        content.Children.Add(titleFrame);

        productDetail = new SfListView();
        productDetail.SetBinding(SfListView.ItemsSourceProperty, "Items");
        productDetail.SetBinding(SfListView.SelectedItemProperty, "SelectedItem");
        productDetail.SelectionMode = Syncfusion.Maui.ListView.SelectionMode.None;
        productDetail.IsScrollingEnabled = false;
        productDetail.AutoFitMode = Syncfusion.Maui.ListView.AutoFitMode.DynamicHeight;
        productDetail.Style = (Style)GetResource("ProductListView");
        productDetail.SetBinding(HeightRequestProperty, "ProductListHeight");
        productDetail.ItemTemplate = new DataTemplate(CreateProductItemView);
        productDetail.SelectedItemTemplate = new DataTemplate(CreateSelectedProductItemView);
        productDetail.Behaviors.Add(CreateEventToCommand("Loaded", "LoadedCommand"));
        productDetail.Behaviors.Add(CreateEventToCommand("ItemTapped", "TapCommand"));
        content.Children.Add(productDetail);

        condiments = new SfListView();
        condiments.SetBinding(IsVisibleProperty, "IsCondimentExist");
        condiments.SetBinding(SfListView.ItemsSourceProperty, "CondimentGroups");
        condiments.AutoFitMode = Syncfusion.Maui.ListView.AutoFitMode.DynamicHeight;
        condiments.Margin = new Thickness(0);
        condiments.IsScrollingEnabled = false;
        condiments.HorizontalOptions = LayoutOptions.FillAndExpand;
        condiments.VerticalOptions = LayoutOptions.FillAndExpand;
        condiments.SetBinding(HeightRequestProperty, "CondimentListHeight");
        condiments.GroupHeaderTemplate = new DataTemplate(CreateCondimentGroupHeaderView);
        condiments.ItemTemplate = new DataTemplate(CreateCondimentItemView);
        condiments.Behaviors.Add(CreateEventToCommand("ItemTapped", "CondimentTapCommand"));
        condiments.Behaviors.Add(CreateEventToCommand("Loaded", "CondimentLoadedCommand"));
        content.Children.Add(condiments);

        grid.Children.Add(content);
        scrollView.Content = grid;
        Content = scrollView;
    }

    private EventToCommandBehavior CreateEventToCommand(string eventName, string commandPath)
    {
        var behavior = new EventToCommandBehavior();
        behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
        behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
        // Requires the "EventArgs" converter to be added to Resources before any behavior is
        // built.
        behavior.Converter = (IValueConverter)GetResource("EventArgs");
        return behavior;
    }

    /// <summary>
    /// Looks in this view's own resources first, then the application's; returns null when neither
    /// has the key, so casting the result to Color fails for a value type while a cast to Style or
    /// a converter yields null.
    /// </summary>
    private object GetResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    private void quantity_ValueChanged(object sender, NumericEntryValueChangedEventArgs e)
    {
    }
}
