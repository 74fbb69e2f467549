/*
 * Builds in code every header and cell template for a transaction data grid, plus the receipt
 * popup's header, body and footer and the busy indicator's content. The constructor assigns all of
 * them once. Each template is a factory that creates fresh controls whenever the grid or popup
 * asks for one, and those controls bind by path to whatever binding context they receive. Colors
 * and styles come from several lookup helpers that search this view's own Resources and then the
 * application's. Most helpers return null for a missing key, but FindStaticResource throws. The
 * nested TransactionTypeCell cannot reach the view's members, so it is given the grid and the view
 * to search.
 */
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.ViewModels;
using Syncfusion.Maui.DataGrid;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;

namespace talreZa.Commerce.App.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TransactionHistoryView : ContentView
{
	/// <summary>
	/// InitializeComponent must run first because it creates the named columns, dataGrid, popup and
	/// indicator that the following assignments dereference. Without it, each assignment would
	/// throw on a null field.
	/// </summary>
	public TransactionHistoryView()
	{
		InitializeComponent();
		// ReceiptNumberHeaderTemplate is a property that builds a new DataTemplate on each read;
		// here it is read only once.
		receiptNumberColumn.HeaderTemplate = ReceiptNumberHeaderTemplate;
		receiptNumberColumn.CellTemplate = CreateLoadDataTemplate();
		transactionTypeColumn.HeaderTemplate = CreateTransactionHeaderTemplate();
		// One TransactionTypeCell instance is created here, and its LoadDataTemplate method serves
		// as the factory for every cell in this column. The order of parentValues matters: the
		// grid's resources are searched before the view's.
		transactionTypeColumn.CellTemplate = new DataTemplate(new TransactionTypeCell { parentValues = new object[] { dataGrid, this } }.LoadDataTemplate);
		totalAmountColumn.HeaderTemplate = CreateAmountHeaderTemplate();
		totalAmountColumn.CellTemplate = new DataTemplate(LoadTotalAmountTemplate);
		receiptColumn.HeaderTemplate = CreateSelectedItemTemplate();
		receiptColumn.CellTemplate = CreateShowReceiptTemplate();
		popup.HeaderTemplate = ReceiptPopupHeaderTemplate;
		popup.ContentTemplate = CreateReceiptTemplate();
		popup.FooterTemplate = CreateSendReceiptTemplate();
		indicator.ContentTemplate = CreateBusyIndicatorTemplate();
	}

	/// <summary>
	/// The header has a 10-unit left gutter column, and the label sits in the star column beside
	/// it.
	/// </summary>
	private DataTemplate ReceiptNumberHeaderTemplate => new DataTemplate(() =>
	{
		var grid = new Grid
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
			BackgroundColor = (Color)FindResource("BackgroundSelected"),
			RowDefinitions =
			{
				new RowDefinition { Height = GridLength.Star }
			},
			ColumnDefinitions =
			{
				new ColumnDefinition { Width = new GridLength(10) },
				new ColumnDefinition { Width = GridLength.Star }
			}
		};

		var label = new Label
		{
			Text = "Receipt #",
			Style = (Style)FindResource("TransactionGridHeader"),
			BackgroundColor = (Color)FindResource("BackgroundSelected")
		};
		Grid.SetColumn(label, 1);

		grid.Children.Add(label);
		return grid;
	});

	/// <summary>
	/// Only this view's own dictionary is checked, not its parents', before falling back to the
	/// application. The result is null when neither holds the key or no Application exists.
	/// </summary>
	private object FindResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;

		// When Application.Current is null, the comparison sees a null bool?, which is not true,
		// so the method returns null.
		return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
	}

    /// <summary>
    /// The cell uses 5-unit border rows and columns around a single centre column. The date goes in
    /// row 1 and the receipt number in row 2, both bound to properties of the row item the template
    /// receives.
    /// </summary>
    private DataTemplate CreateLoadDataTemplate()
    {
        return new DataTemplate(() =>
        {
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
    /// Same search order and null result as FindResource.
    /// </summary>
    private object FindTemplateResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    private DataTemplate CreateTransactionHeaderTemplate()
    {
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)LookupResource("BackgroundSelected")
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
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
    /// Also guards against a null Resources dictionary before the view-level lookup.
    /// </summary>
    private object LookupResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    private sealed partial class TransactionTypeCell
    {
        /// <summary>
        /// These are searched in array order and the first match wins. Entries that are not a
        /// VisualElement are skipped, and a null array means only application resources are
        /// consulted.
        /// </summary>
        internal object[] parentValues;

        /// <summary>
        /// Same 4×3 bordered layout as the receipt-number cell, with the transaction type in row 1
        /// and the collection date in row 2.
        /// </summary>
        internal object LoadDataTemplate()
        {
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
        /// A missing key yields null. Casting that null to Color or Style gives a null property
        /// value rather than an error.
        /// </summary>
        private object FindResource(string key)
        {
            if (parentValues != null)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;

            return null;
        }
    }

    /// <summary>
    /// Unlike the other headers, the left gutter here is 5 units instead of 10.
    /// </summary>
    private DataTemplate CreateAmountHeaderTemplate()
    {
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)FindResource("BackgroundSelected")
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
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
	/// Passed as a method group, so every amount cell calls this directly. Only row 1 gets content,
	/// and the Auto row 2 stays empty.
	/// </summary>
	private object LoadTotalAmountTemplate()
	{
		Grid grid = new Grid
		{
			BackgroundColor = (Color)FindStaticResource("BackgroundPrimary"),
			VerticalOptions = LayoutOptions.StartAndExpand,
			RowDefinitions =
			{
				new RowDefinition(new GridLength(5.0)),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(new GridLength(5.0))
			},
			ColumnDefinitions =
			{
				new ColumnDefinition(new GridLength(5.0)),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(new GridLength(5.0))
			}
		};

		Label label = new Label
		{
			Style = (Style)FindStaticResource("TransactionGridLabel")
		};
		label.SetBinding(Label.TextProperty, "TotalAmount");

		// Grid.Add takes the column before the row, so this places the label in the centre cell at
		// column 1, row 1.
		grid.Add(label, 1, 1);
		return grid;
	}

	/// <summary>
	/// Walks from this view up through each Parent, checking every VisualElement's Resources, then
	/// the application's. The chain seen depends on where the view sits when a template factory
	/// runs. It is the only helper here that throws on a missing key.
	/// </summary>
	private object FindStaticResource(string key)
	{
		for (Element? element = this; element != null; element = element.Parent)
		{
			if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out object? value))
			{
				return value;
			}
		}

		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object? appValue))
		{
			return appValue;
		}

		// Because of this throw, a missing "BackgroundPrimary" or "TransactionGridLabel" fails
		// cell creation instead of leaving a null color or style.
		throw new KeyNotFoundException($"StaticResource not found for key {key}");
	}

    /// <summary>
    /// Template for a selected item: a full-size layout without padding
    /// that shows the shared selection background.
    /// </summary>
    private DataTemplate CreateSelectedItemTemplate()
    {
        // Used as the receipt column's header, so that header shows only the selection color and
        // no text.
        return new DataTemplate(() => new StackLayout
        {
            BackgroundColor = (Color)FindResource("BackgroundSelected"),
            VerticalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(0),
            HorizontalOptions = LayoutOptions.FillAndExpand
        });
    }

    /// <summary>
    /// Each receipt cell holds one icon button that fills a BackgroundPrimary-colored stack. The
    /// button's background and stroke use that same color, so only the icon stands out.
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
                ImageSource = (ImageSource)new ImageResourceExtension
                {
                    Source = "talreZa.Commerce.App.Resources.AppIcon.receipt_icon.png"
                }.ProvideValue(null),
                Background = new SolidColorBrush((Color)FindStaticResource("BackgroundPrimary")),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Stroke = new SolidColorBrush((Color)FindStaticResource("BackgroundPrimary")),
            };
            // The cell's binding context is the row item, so the command is read from the binding
            // context of the element named transactionHistory instead. The row's Content is passed
            // as its parameter.
            receiptButton.SetBinding(SfButton.CommandProperty, new Binding("BindingContext.ShowReceipt", source: transactionHistory));
            receiptButton.SetBinding(SfButton.CommandParameterProperty, new Binding("Content"));

            stackLayout.Children.Add(receiptButton);
            grid.Children.Add(stackLayout);
            return grid;
        });
    }

    /// <summary>Header layout for the receipt popup: a centered title in the lower of two star rows.</summary>
    private DataTemplate ReceiptPopupHeaderTemplate => new(() =>
    {
        // The title uses the "LabelAccessCodeTitle" style; if the key is missing, FindStyle gives
        // null and the label keeps its default look.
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
        // Column 0, row 1 is the 9-star row. With a header 50 units tall, that row gets 45 units
        // and the top row 5, and the End alignment pushes the title to the bottom edge.
        grid.Add(titleStack, 0, 1);

        return grid;
    });

    /// <summary>
    /// A key found in either dictionary but holding a non-Style yields null through the as cast.
    /// The ?? false covers a missing Application.
    /// </summary>
    private Style? FindStyle(string key)
    {
        if (Resources.TryGetValue(key, out var value) || (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
            return value as Style;

        return null;
    }

	private DataTemplate CreateSendReceiptTemplate()
	{
		return new DataTemplate(CreateSendReceiptContent);
	}

	/// <summary>
	/// The footer grid has rows of 5, 40, 40, star and 5 units inside 10-unit side gutters. The
	/// email entry sits in row 1, the result messages in row 2 and the buttons in row 3, all bound
	/// against the footer's binding context.
	/// </summary>
	private object CreateSendReceiptContent()
	{
		var grid = new Grid
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand
		};
		grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
		grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
		grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });

		var emailLayout = new StackLayout
		{
			HorizontalOptions = LayoutOptions.FillAndExpand
		};
		var emailEntry = new Entry
		{
			Placeholder = "Enter Email",
			Keyboard = Keyboard.Email,
			Style = FindStyle("EntryEmail"),
			HorizontalOptions = LayoutOptions.FillAndExpand
		};
		emailEntry.SetBinding(Entry.TextProperty, "Email");
		emailLayout.Children.Add(emailEntry);
		// The column comes before the row in Grid.Add, so this is the centre column, row 1.
		grid.Add(emailLayout, 1, 1);

		// Both messages share one stack. Each message's visibility follows its own flag,
		// SendSuccess or SendFail.
		var resultLayout = new StackLayout();
		var successLabel = new Label
		{
			Text = "Your receipt has been sent to your email",
			Style = FindStyle("LabelSendReceiptSuccess")
		};
		successLabel.SetBinding(VisualElement.IsVisibleProperty, "SendSuccess");
		resultLayout.Children.Add(successLabel);
		var failedLabel = new Label
		{
			Text = "Failed to send the Receipt, Please check your connection & email address or contact the store if required.",
			Style = FindStyle("LabelSendReceiptFailed")
		};
		failedLabel.SetBinding(VisualElement.IsVisibleProperty, "SendFail");
		resultLayout.Children.Add(failedLabel);
		grid.Add(resultLayout, 1, 2);

		// Send and Close occupy the same single cell. Their Start and End horizontal alignments
		// place Send on the left and Close on the right.
		var buttonGrid = new Grid
		{
			HorizontalOptions = LayoutOptions.FillAndExpand
		};
		buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

		var sendButton = new SfButton
		{
			Text = "Send",
			Style = FindStyle("ButtonReceipt"),
			HorizontalOptions = LayoutOptions.Start
		};
		// Send passes ReceiptOrderId to the SendEmail command and is shown only while SendEnabled
		// is true.
		sendButton.SetBinding(SfButton.CommandProperty, "SendEmail");
		sendButton.SetBinding(SfButton.CommandParameterProperty, "ReceiptOrderId");
		sendButton.SetBinding(VisualElement.IsVisibleProperty, "SendEnabled");
		buttonGrid.Children.Add(sendButton);

		var closeButton = new SfButton
		{
			Text = "Close",
			AutomationId = "CloseReceipt",
			Style = FindStyle("ButtonReceipt"),
			HorizontalOptions = LayoutOptions.End
		};
		closeButton.SetBinding(SfButton.CommandProperty, "ClosePopup");
		buttonGrid.Children.Add(closeButton);
		grid.Add(buttonGrid, 1, 3);

		// The grid is wrapped in a ScrollView so its fixed 40-unit rows stay reachable when the
		// footer is given less height than they need.
		var scrollView = new ScrollView
		{
			Content = grid
		};
		var root = new StackLayout();
		root.Children.Add(scrollView);
		return root;
	}

    /// <summary>
    /// The method is static because it uses no resource lookups or instance fields.
    /// </summary>
    private static global::Microsoft.Maui.Controls.DataTemplate CreateReceiptTemplate()
    {
        return new global::Microsoft.Maui.Controls.DataTemplate(() =>
        {
            var htmlWebViewSource = new global::Microsoft.Maui.Controls.HtmlWebViewSource();
            // The binding is placed on the HtmlWebViewSource rather than on the WebView, so the
            // page content is taken from the ReceiptHtml string.
            htmlWebViewSource.SetBinding(global::Microsoft.Maui.Controls.HtmlWebViewSource.HtmlProperty, "ReceiptHtml");

            var webView = new global::Microsoft.Maui.Controls.WebView();
            webView.Source = htmlWebViewSource;

            return webView;
        });
    }

	/// <summary>
	/// The spinner is centred at 100×100 on a transparent background, and its visibility follows
	/// IsLoading.
	/// </summary>
	private DataTemplate CreateBusyIndicatorTemplate()
	{
		return new DataTemplate(() =>
		{
			var busyIndicator = new SfBusyIndicator
			{
				StyleId = "busyindicator",
				AnimationType = AnimationType.SingleCircle,
				WidthRequest = 100,
				HeightRequest = 100,
				SizeFactor = 0.7,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Colors.Transparent
			};

			// The lookup is done inline here, unlike the other templates. When neither dictionary
			// has the key, TextColor keeps its default instead of being set to null.
			if (Resources.TryGetValue("BackgroundSelected", out var textColor)
				|| (Application.Current?.Resources.TryGetValue("BackgroundSelected", out textColor) ?? false))
			{
				busyIndicator.TextColor = (Color)textColor;
			}

			busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");

			var layout = new StackLayout
			{
				Padding = new Thickness(5),
				BackgroundColor = Colors.Transparent
			};
			layout.Children.Add(busyIndicator);
			return layout;
		});
	}
}
