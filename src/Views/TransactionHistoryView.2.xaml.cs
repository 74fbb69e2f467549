using talreZa.Commerce.App.ViewModels;

namespace talreZa.Commerce.App.Views;

public partial class TransactionHistoryView : ContentView
{
	public TransactionHistoryView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Every access builds a new template, and each use builds a new grid.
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
		// Column 0 is a fixed 10-unit spacer, so the label sits indented.
		Grid.SetColumn(label, 1);

		grid.Children.Add(label);
		return grid;
	});

	/// <summary>
	/// View resources win over application resources; returns null when neither holds the key.
	/// </summary>
	private object FindResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;

		return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
	}
}
