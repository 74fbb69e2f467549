/*
 * Builds a product ordering panel in code: a product image, a quantity entry, a product item list
 * and a grouped condiment list, all bound to properties and commands of the binding context. A
 * quantity can come from the numeric entry or from a picker's OK button. Both paths write the
 * quantity to the selected item, recompute the line total from the item price plus positive
 * condiment prices, and publish it as an "UpdateItemTotal" message. List taps and loads reach
 * view-model commands through event-to-command behaviors. Several helpers fetch styles and colors,
 * differing in which resource dictionaries they search.
 */
using talreZa.Commerce.App.ViewModels;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.DataSource.Extensions;
using Syncfusion.Maui.Picker;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.Buttons;
using talreZa.Commerce.App.Common;
using System.Linq;
using talreZa.Commerce.App.Models; 
namespace talreZa.Commerce.App.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ProductView : ContentView
{
    /// <summary>
    /// Refers to this same view once InitializeComponent has run.
    /// </summary>
    private ProductView productDetailView;
    /// <summary>
    /// These three controls are created in InitializeComponent and stay null until it runs;
    /// InitializeGroupDescriptor depends on condiments being set.
    /// </summary>
    private SfNumericEntry quantity;
    private SfListView productDetail;
    private SfListView condiments;

    public ProductView()
	{
		// Must run first, because InitializeGroupDescriptor reads condiments.DataSource, which
		// exists only after this call; swapping the two calls would throw NullReferenceException.
		InitializeComponent();
		InitializeGroupDescriptor();
	}
    /// <summary>
    /// Handles the quantity picker's OK button: stores the picked value on the view model and the
    /// selected item, publishes the recalculated line total, then hides the picker.
    /// </summary>
    private void QuantityList_OkButtonClicked(object sender, PickerSelectionChangedEventArgs e)
    {
        // A null binding context, or one of another type, skips the whole handler, including
        // hiding the picker.
        if (BindingContext is ProductOrderViewModel productOrderViewModel)
        {
            var qty = e.NewValue;
            productOrderViewModel.Quantity = qty;
            // The item update and total run in a main-thread dispatch; inside it BindingContext is
            // read again rather than taken from the pattern variable.
            Device.InvokeOnMainThreadAsync(() =>
            {
                (BindingContext as ProductOrderViewModel).SelectedItem.Quantity = qty;
                decimal price = (BindingContext as ProductOrderViewModel).SelectedItem.Price;
                decimal condPrice = 0;
                // A null or empty condiment list leaves condPrice at zero, so the total is
                // quantity times the base price.
                if ((BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment != null && (BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment.Count > 0)
                {
                    foreach (talreZa.Commerce.App.Models.CondimentItem condiment in (BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment)
                    {
                        // Only positive condiment prices add to the total; zero or negative prices
                        // are skipped.
                        if (condiment.Price > 0)
                        {
                            condPrice = condPrice + condiment.Price;
                        }
                    }
                }
                // Condiment prices count once per unit: qty 3, price 4.50 and condiments of 0.50
                // and 1.00 give 3 * (4.50 + 1.50) = 18.00.
                decimal itemTotal = qty * (price + condPrice);
                // The view model is passed as the sender, so subscribers to "UpdateItemTotal" for
                // that sender type receive the decimal total.
                MessagingCenter.Send(this.BindingContext as ProductOrderViewModel, "UpdateItemTotal", itemTotal);
            });
            productOrderViewModel.IsQuantityVisible = false;
        }
    }
    
    /// <summary>
    /// Groups condiment records under a key taken from each record's Description. The Any check
    /// stops repeated calls from adding a second CondimentGroupID descriptor.
    /// </summary>
    public void InitializeGroupDescriptor()
    {
        if (condiments.DataSource.GroupDescriptors.Any(x => x.PropertyName == "CondimentGroupID") != true)
        {
            condiments.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "CondimentGroupID",
                KeySelector = (object record) =>
                {
                    var item = (record as CondimentGroupViewModel);
                    // The returned Description becomes the group Key that the header template
                    // displays.
                    return item.Description;
                }
            });
        }
    }

    /// <summary>
    /// Same recalculation as the picker handler, driven by the numeric entry. It does not check the
    /// binding context, so it expects a ProductOrderViewModel with a selected item.
    /// </summary>
    private void quantity_ValueChanged(object sender, Syncfusion.Maui.Inputs.ValueChangedEventArgs e)
    {
        Device.InvokeOnMainThreadAsync(() =>
        {
            int qty = 0;
            // The value is parsed from its text, and a failed parse leaves qty at 0; for example,
            // a value of 2.5 does not parse as an integer and gives a total of 0.
            Int32.TryParse(e.Value.ToString(), out qty);
            (BindingContext as ProductOrderViewModel).SelectedItem.Quantity = qty;
            decimal price = (BindingContext as ProductOrderViewModel).SelectedItem.Price;
            decimal condPrice = 0;
            if ((BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment != null && (BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment.Count > 0)
            {
                foreach (CondimentItem condiment in (BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment)
                {
                    if (condiment.Price > 0)
                    {
                        condPrice = condPrice + condiment.Price;
                    }
                }
            }
            // With qty 2, price 5 and no condiments the total is 10.
            decimal itemTotal = qty * (price + condPrice);
            MessagingCenter.Send(this.BindingContext as ProductOrderViewModel, "UpdateItemTotal", itemTotal);
        });
    }

    /// <summary>
    /// The quantity entry never keeps focus; a tap instead opens the quantity picker through
    /// IsQuantityVisible.
    /// </summary>
    private void Entry_Focused(object sender, FocusEventArgs e)
    {
        (sender as Entry).Unfocus();
        (BindingContext as ProductOrderViewModel).IsQuantityVisible = true;
    }

    /// <summary>
    /// Cancel only hides the picker; the quantity and total stay as they were.
    /// </summary>
    private void QuantityList_CancelButtonClicked(object sender, PickerSelectionChangedEventArgs e)
    {
        (BindingContext as ProductOrderViewModel).IsQuantityVisible = false;
    }

    /// <summary>
    /// Builds the visual tree. A scroll view holds a grid with a 5-unit spacer row and outer
    /// columns whose width is bound to Padding. A stack in the center cell holds the image, the
    /// quantity entry, a title, the product list and the condiment list. Converters are added to
    /// Resources before any behavior is created, because CreateEventToCommand looks up "EventArgs"
    /// through GetResource.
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
        productDetail.ItemTemplate = new DataTemplate(LoadProductCellTemplate);
        productDetail.SelectedItemTemplate = CreateProductItemTemplate();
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
        condiments.GroupHeaderTemplate = CreateCondimentGroupHeaderTemplate();
        condiments.ItemTemplate = new DataTemplate(CreateCondimentItemCell);
        condiments.Behaviors.Add(CreateEventToCommand("ItemTapped", "CondimentTapCommand"));
        condiments.Behaviors.Add(CreateEventToCommand("Loaded", "CondimentLoadedCommand"));
        content.Children.Add(condiments);

        grid.Children.Add(content);
        scrollView.Content = grid;
        Content = scrollView;
    }

    /// <summary>
    /// Creates a behavior that runs the command bound at commandPath when the control raises
    /// eventName, passing the event args through the "EventArgs" converter.
    /// </summary>
    private EventToCommandBehavior CreateEventToCommand(string eventName, string commandPath)
    {
        var behavior = new EventToCommandBehavior();
        behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
        behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
        // This is null if "EventArgs" has not yet been added to Resources.
        behavior.Converter = (IValueConverter)GetResource("EventArgs");
        return behavior;
    }

    /// <summary>
    /// Searches this view's own Resources, then the application's; returns null when neither holds
    /// the key.
    /// </summary>
    private object GetResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    /// <summary>
    /// Overload for the numeric entry's own event args type; it ignores e and rereads
    /// quantity.Value.
    /// </summary>
    private void quantity_ValueChanged(object sender, NumericEntryValueChangedEventArgs e)
    {
        // The entry's value goes on to the item through the handler above.
        quantity_ValueChanged(sender, new Syncfusion.Maui.Inputs.ValueChangedEventArgs { Value = quantity.Value });
    }

    /// <summary>
    /// Item template for the product list: a bordered frame around a grid with a description, a
    /// price caption and a check box that always starts unchecked.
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

        // The 1-unit outer columns act as side borders; the description takes the remaining width,
        // the price 60 units and the check box 30.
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
        label.SetBinding(Label.TextProperty, "Description");
        label.Style = (Style)LookupResource("LabelProductDetail");
        grid.Children.Add(label);

        Label priceLabel = new Label();
        Grid.SetColumn(priceLabel, 2);
        priceLabel.SetBinding(Label.TextProperty, "PriceCaption");
        priceLabel.Style = (Style)LookupResource("LabelProductDetailPrice");
        grid.Children.Add(priceLabel);

        SfCheckBox sfCheckBox = new SfCheckBox();
        Grid.SetColumn(sfCheckBox, 3);
        sfCheckBox.SetValue(SfCheckBox.IsCheckedProperty, (bool?)false);
        // Input passes through the check box, so a tap reaches the list's ItemTapped event and its
        // TapCommand.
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
    /// Unlike GetResource, walks up the parent chain, so the dictionaries of containing elements
    /// are searched before the application's.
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

    /// <summary>
    /// Template for the selected product item; it matches the item template except that the check
    /// box is checked.
    /// </summary>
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

            return new ViewCell { View = frame };
        });
    }

    /// <summary>
    /// Like GetResource, but tolerates a null dictionary on the application and returns null for a
    /// missing key.
    /// </summary>
    private object GetStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;

        object appValue = null;
        Application.Current?.Resources?.TryGetValue(key, out appValue);
        return appValue;
    }

    /// <summary>
    /// Group header for the condiment list: a bordered label showing the group Key, which the
    /// KeySelector sets to the group's Description.
    /// </summary>
    private global::Microsoft.Maui.Controls.DataTemplate CreateCondimentGroupHeaderTemplate() {
        return new global::Microsoft.Maui.Controls.DataTemplate(() => {
            Microsoft.Maui.Controls.Frame BorderModDetail = new Microsoft.Maui.Controls.Frame();
            BorderModDetail.CornerRadius = 0f;
            BorderModDetail.BorderColor = (global::Microsoft.Maui.Graphics.Color)FindViewResource("Border");
            BorderModDetail.Padding = new global::Microsoft.Maui.Thickness(1);
            BorderModDetail.HasShadow = false;
            BorderModDetail.HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
            BorderModDetail.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;

            Microsoft.Maui.Controls.Label LabelCondimentTitle = new Microsoft.Maui.Controls.Label();
            LabelCondimentTitle.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("Key"));
            LabelCondimentTitle.Style = (global::Microsoft.Maui.Controls.Style)FindViewResource("LabelCondimentTitle");

            BorderModDetail.Content = LabelCondimentTitle;
            return BorderModDetail;
        });
    }

    /// <summary>
    /// Same search order as GetResource: this view's Resources, then the application's, otherwise
    /// null.
    /// </summary>
    private object FindViewResource(string key) {
        if (this.Resources != null && this.Resources.TryGetValue(key, out object value))
            return value;
        if (global::Microsoft.Maui.Controls.Application.Current != null && global::Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    /// <summary>
    /// Cell for one condiment: a description, a price caption and a check box. Because the method
    /// is static, it can only reach application resources, through GetResource&lt;T&gt;.
    /// </summary>
    private static ViewCell CreateCondimentItemCell()
    {
        Grid grid = new Grid
        {
            BackgroundColor = Colors.Transparent,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(1)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(60)),
                new ColumnDefinition(new GridLength(30)),
                new ColumnDefinition(new GridLength(1))
            }
        };

        Label description = new Label
        {
            Style = GetResource<Style>("LabelProductDetail")
        };
        description.SetBinding(Label.TextProperty, "CondimentDescription");
        Grid.SetColumn(description, 1);
        grid.Children.Add(description);

        Label price = new Label
        {
            Style = GetResource<Style>("LabelProductDetailPrice")
        };
        price.SetBinding(Label.TextProperty, "PriceCaption");
        Grid.SetColumn(price, 2);
        grid.Children.Add(price);

        Syncfusion.Maui.Buttons.SfCheckBox selected = new Syncfusion.Maui.Buttons.SfCheckBox
        {
            InputTransparent = true,
            HorizontalOptions = LayoutOptions.End,
            Scale = 1,
            CheckedColor = GetResource<Color>("CheckboxCheckedColor"),
            UncheckedColor = GetResource<Color>("CheckboxUnheckedColor")
        };
        // The two-way binding writes the check state back to the record's Selected property.
        selected.SetBinding(Syncfusion.Maui.Buttons.SfCheckBox.IsCheckedProperty, "Selected", BindingMode.TwoWay);
        selected.SetValue(Syncfusion.Maui.Buttons.SfCheckBox.CornerRadiusProperty, new CornerRadius(10));
        Grid.SetColumn(selected, 3);
        grid.Children.Add(selected);

        Frame frame = new Frame
        {
            CornerRadius = 0,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BorderColor = GetResource<Color>("Border"),
            BackgroundColor = GetResource<Color>("CondimentItemColor"),
            Padding = new Thickness(1),
            Content = grid
        };

        return new ViewCell
        {
            View = frame
        };
    }

    /// <summary>
    /// Searches application resources only. A missing key yields default(T), which is null for
    /// Style and Color, and a stored value of another type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    private static T GetResource<T>(string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object value))
            return (T)value;
        return default;
    }
}
