using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using talreZa.Commerce.App.ViewModels;
using Syncfusion.Maui.Buttons;

namespace talreZa.Commerce.App.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TransactionHistoryView : ContentView
{
	public TransactionHistoryView()
	{
		InitializeComponent();
	}

	private DataTemplate CreateSendReceiptTemplate()
	{
		// Each time the template is used, it calls CreateSendReceiptContent, so every popup gets
		// its own fresh controls.
		return new DataTemplate(CreateSendReceiptContent);
	}

	private object CreateSendReceiptContent()
	{
		var grid = new Grid
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand
		};
		// Rows: 5 top padding, 40 for the email entry, 40 for the result labels, star for the
		// buttons, 5 bottom padding. Columns are 10, star, 10, so content sits in column 1.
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
		grid.Add(emailLayout, 1, 1);

		var resultLayout = new StackLayout();
		var successLabel = new Label
		{
			Text = "Your receipt has been sent to your email",
			Style = FindStyle("LabelSendReceiptSuccess")
		};
		// The two labels are bound separately, so both can show at once if SendSuccess and
		// SendFail are both true.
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
		sendButton.SetBinding(SfButton.CommandProperty, "SendEmail");
		// The command gets ReceiptOrderId from the binding context, which picks the order to send.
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
		// Both buttons share the single cell and are placed by Start and End rather than by
		// columns.
		buttonGrid.Children.Add(closeButton);
		grid.Add(buttonGrid, 1, 3);

		var scrollView = new ScrollView
		{
			Content = grid
		};
		var root = new StackLayout();
		root.Children.Add(scrollView);
		return root;
	}

	private Style FindStyle(string key)
	{
		// Looks in this view's resources first, then the application's, so a local style with the
		// same key wins. Application.Current may be null, and then the ?? false skips the app
		// lookup.
		if (Resources.TryGetValue(key, out var value) || (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
			return value as Style;
		return null;
	}
}
