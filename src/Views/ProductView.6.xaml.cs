using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Platform;
using talreZa.Commerce.App.ViewModels;
using Syncfusion.Maui.DataGrid;
using static talreZa.Commerce.App.ViewModels.ProductViewModel;

namespace talreZa.Commerce.App.Views;

[Microsoft.Maui.Controls.Xaml.XamlCompilation(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class ProductView : ContentView
{
    List<Provider> _providers = default;
    bool _isEnabled = true;
    public ProductView()
    {
        InitializeComponent();
    }

    private void PaymentView_BindingContextChanged(object sender, EventArgs e)
    {

    }

    private void RadioButtonProvider_CheckedChanged(object sender, RadioButtonCheckedChangedEventArgs e)
    {
        RadioButton rd = (RadioButton)sender;

        // Only the exact content "Cash" shows the money section; every other radio button shows
        // the gateway section.
        switch (rd.Content)
        {
            case "Cash":
                MoneySection.IsVisible = true;
                GatewaySection.IsVisible = false;
                break;
            default:
                MoneySection.IsVisible = false;
                GatewaySection.IsVisible = true;
                break;
        }
               
    }
   
    void CheckBox_CheckedChanged(System.Object sender, Syncfusion.Maui.Buttons.StateChangedEventArgs e)
    {
        CheckBox chk = (CheckBox)sender;

        // Each checked or unchecked descendant overwrites the sender's state, so the sender ends
        // up mirroring the last CheckBox found.
        foreach (View item in ColCheckboxP.GetVisualTreeDescendants())
        {
            if (item.GetType() == typeof(CheckBox))
            {             

                CheckBox chkItem;
                chkItem = (CheckBox)item;
                if (chkItem.IsChecked)
                {

                    chk.IsChecked = true;
                }
                else
                {
                    chk.IsChecked = false;
                }
            }
        }

    }

    private void CheckBoxSel_CheckedChanged(System.Object sender, Syncfusion.Maui.Buttons.StateChangedEventArgs e)
    {
    }

    private void PaymentCompleted(object sender, Syncfusion.Maui.DataGrid.DataGridCellCompletedEventArgs e)
    {
        BuyViewModel vm = (BuyViewModel)this.BindingContext;
        PayView currentPay = (PayView)e.Column.View;
        vm.TotalPayments();
    }

    int _rowIndex = 0;
    private void dataGrid_CellTapped(object sender, Syncfusion.Maui.DataGrid.DataGridCellTappedEventArgs e)
    {
      
    }

    private void dataGrid_PopupClosed(object sender, Syncfusion.Maui.DataGrid.DataGridCellPopupClosedEventArgs e)
    {
        BuyViewModel vm = (BuyViewModel)this.BindingContext;

        // SelectedIndex is zero-based; adding one gives the same one-based value that is stored in
        // _rowIndex.
        int index = dgInventory.SelectedIndex;
        index++;

        // A popup closing again on the row that was last handled is ignored, so its due date and
        // provider are not set a second time.
        if (_rowIndex + 1 == index)
            return;


        switch (e.NewValue)
        {
            // Choosing cash leaves the due date and provider as they were.
            case "Cash":
                break;
            default:
                if (e.NewValue != null)
                {
                    int idprovider = ((Provider)e.NewValue).IdProvider;
                    int prefdays = ((Provider)e.NewValue).PreferredDays;
                    // The due date counts from the moment the popup closes, so PreferredDays 30
                    // chosen at 10:00 gives a due date 30 days later at 10:00.
                    vm.dueDateTx = DateTime.Now.AddDays(prefdays);
                    vm.idprovidertx = idprovider;
                }
                break;
        }

        _rowIndex = index;
    }

    private async void CreditImage_ClickedAsync(object sender, EventArgs e)
    {
    }

    private void GridProviders_Tapped(object sender, DataGridCellTappedEventArgs e)
    {
        // Copies the providers before the row changes, so GridProviders_SelectionChanged can
        // restore the earlier choices.
        this._providers = new List<Provider>();
        foreach (Provider p in ((ProductViewModel)(this.BindingContext)).Providers)
        {
            this._providers.Add(p);
        }
        // Whether the tapped row becomes selected or cleared depends on the flag that
        // GridProviders_SelectionChanged switches.
        if (this._isEnabled == true)
        {
            (this.BindingContext as ProductViewModel).Providers[e.RowIndex].Selected = true;
        }
        else
        {
            (this.BindingContext as ProductViewModel).Providers[e.RowIndex].Selected = false;
        }
        (this.BindingContext as ProductViewModel).UpdateEnabledProviders(e.RowIndex);
    }

    /// <summary>
    /// Restores each provider's Selected flag from the snapshot taken on tap, so a grid selection
    /// change does not override the user's choices, then takes a fresh snapshot.
    /// </summary>
    private void GridProviders_SelectionChanged(object sender, DataGridSelectionChangedEventArgs e)
    {
        if (this._providers != null)
        {
            // reset the selection based on the prior user selection
            foreach (Provider p in (this.BindingContext as ProductViewModel).Providers.ToList())
            {
                // Providers are matched by IdProvider rather than by reference, so the snapshot
                // still applies when the collection holds different instances.
                Provider _p = this._providers.Where(x => x.IdProvider == p.IdProvider).FirstOrDefault();
                if (_p != null)
                {
                    if (_p.Selected == false)
                    {
                        p.Selected = false;
                    }
                }
            }
            // Kept false while the snapshot is copied back, then set true again, so the next tap
            // marks its row as selected.
            this._isEnabled = false;
            foreach (Provider p in this._providers)
            {
                Provider _p = (this.BindingContext as ProductViewModel).Providers.ToList().Where(x => x.IdProvider == p.IdProvider).FirstOrDefault();
                if (_p != null)
                {
                    _p.Selected = p.Selected;
                }
            }

            this._isEnabled = true;
            this._providers = (this.BindingContext as ProductViewModel).Providers.ToList();
        }
    }

    private static ViewCell CreateCondimentItemCell()
    {
        // Columns are a 1-unit edge, the description filling the remaining width, 60 for the
        // price, 30 for the check box, and a closing 1-unit edge.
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

        // Input-transparent, so taps go to the cell and the check box only shows the bound
        // Selected state.
        Syncfusion.Maui.Buttons.SfCheckBox selected = new Syncfusion.Maui.Buttons.SfCheckBox
        {
            InputTransparent = true,
            HorizontalOptions = LayoutOptions.End,
            Scale = 1,
            CheckedColor = GetResource<Color>("CheckboxCheckedColor"),
            UncheckedColor = GetResource<Color>("CheckboxUnheckedColor")
        };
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
    /// Gives default(T), which is null for Style and Color, when there is no current Application or
    /// the key is missing, so styles are skipped instead of throwing.
    /// </summary>
    private static T GetResource<T>(string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object value))
            return (T)value;
        return default;
    }
}
