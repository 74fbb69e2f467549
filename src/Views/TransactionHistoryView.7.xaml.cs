using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.ViewModels;
using System.Collections.Generic;

#nullable enable
namespace talreZa.Commerce.App.Views;

public partial class TransactionHistoryView : global::Microsoft.Maui.Controls.ContentView
{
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

		// Column 1, row 1 sits inside the 5-unit margins.
		grid.Add(label, 1, 1);
		return grid;
	}

	private object FindStaticResource(string key)
	{
		// The nearest ancestor's resource dictionary wins; application resources are checked only
		// when no element in the chain defines the key.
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

		// A missing key throws instead of returning null, so the callers' casts can only fail on a
		// wrong type.
		throw new KeyNotFoundException($"StaticResource not found for key {key}");
	}
}
