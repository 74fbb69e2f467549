#pragma warning disable CS0105
using talreZa.Commerce.App.ViewModels;
using Syncfusion.Maui.DataGrid;
using Syncfusion.Maui.Popup;
using Label = Microsoft.Maui.Controls.Label;
#pragma warning restore CS0105

namespace talreZa.Commerce.App.Views;

/// <summary>
/// View for the Transaction History module. Uses Syncfusion SfDataGrid directly
/// in DataService mode for server-side sorting, filtering, and paging.
/// No ItemsSource binding for data — DataService provides data via RequestHandler.
/// </summary>
public partial class TransactionHistoryView : ContentView
{
    private TransactionHistoryViewModel? _vm;

    /// <summary>Standard report filter columns for quick filter chips.</summary>
    public List<ColumnFilterInfo> StandardFilterColumns { get; } = new()
    {
        new() { FilterId = "special-access-codes", Name = "Access", Filter = new List<object> { "Promo" }, Color = Colors.Transparent },
        new() { FilterId = "return-transactions", Name = "Returns", Filter = new List<object> { "Return", "Return_Printed" }, Color = Colors.Transparent },
    };

    public TransactionHistoryView()
    {
        InitializeComponent();
    }

    /// <summary>Header layout for the receipt popup: a centered title in the lower of two star rows.</summary>
    private DataTemplate ReceiptPopupHeaderTemplate => new(() =>
    {
        var titleLabel = new Label
        {
            Text = "Receipt",
            Style = FindStyle("LabelAccessCodeTitle"),
        };

        var titleStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.End,
        };
        titleStack.Children.Add(titleLabel);

        var grid = new Grid
        {
            AutomationId = "ReceiptPopup",
            RowDefinitions =
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(9, GridUnitType.Star) },
            },
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
            },
        };
        // Rows are 1* and 9*, so row 1 gets 90% of the header height. End then pins the title to
        // the bottom of that row.
        grid.Add(titleStack, 0, 1);

        return grid;
    });

    private Style? FindStyle(string key)
    {
        // Local resources are checked before application resources. The result is null when the
        // key is missing or the value is not a Style.
        if (Resources.TryGetValue(key, out var value) || (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
            return value as Style;

        return null;
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Detach from the previous view model first, so that a replaced view model cannot keep
        // opening this view's popup and a re-set context does not add a second handler.
        if (_vm != null)
            _vm.ReceiptPopupRequested -= OnReceiptPopupRequested;

        _vm = BindingContext as TransactionHistoryViewModel;

        if (_vm != null)
            _vm.ReceiptPopupRequested += OnReceiptPopupRequested;
    }

    private void OnReceiptPopupRequested(object? sender, string receiptText)
    {
        ReceiptLabel.Text = receiptText;
        // Set the text before opening, so the popup first shows the new receipt.
        ReceiptPopup.IsOpen = true;
    }

    private void OnReceiptPopupClosed(object? sender, EventArgs e)
    {
        ReceiptPopup.IsOpen = false;
        // Clear the text so the closed popup does not hold the previous receipt.
        ReceiptLabel.Text = "";
    }

    /// <summary>
    /// SfDataGrid GridCopyPasteCell replacement — async clipboard via ViewModel.
    /// Resolves header DisplayName for column names so the receipt is labeled correctly.
    /// </summary>
    private void DataGrid_GridCopyPasteCell(object sender, GridCopyPasteEventArgs e)
    {
        if (_vm == null)
            return;


        // Build display name dictionary from header captions
        var displayNames = new Dictionary<string, string>();
        // If the sender is not an SfDataGrid, the copy still runs with an empty name map.
        var dataGrid = sender as SfDataGrid;

        if (dataGrid != null)
        {
            foreach (var col in dataGrid.Columns)
            {
                // Columns without a mapping name or header are skipped. A repeated mapping name
                // keeps the last header.
                if (!string.IsNullOrEmpty(col.MappingName) && col.HeaderText != null)
                    displayNames[col.MappingName] = col.HeaderText;
            }
        }

        // Route to clipboard based on which column was clicked
        if (e.ColumnName == "Sku")
            _ = _vm.CopySkuToClipboardAsync(e.RowData, e, displayNames);
        else if (e.ColumnName == "PaymentTransactionID")
            _ = _vm.CopyPaymentIdToClipboardAsync(e.RowData, e, displayNames);
        else
            _ = _vm.CopyRowToClipboardAsync(e.RowData, e, displayNames);
    }
}
