using Microsoft.Maui.Controls.Xaml;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.ViewModels;
using Syncfusion.Maui.Core;

namespace talreZa.Commerce.App.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TransactionHistoryView : ContentView
{
	public TransactionHistoryView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Each call to the template creates a fresh indicator and layout, so every item or host using
	/// it gets its own instance.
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

			// The view's own resources win over the application's; if neither defines the key, the
			// indicator keeps its default text colour.
			if (Resources.TryGetValue("BackgroundSelected", out var textColor)
				|| (Application.Current?.Resources.TryGetValue("BackgroundSelected", out textColor) ?? false))
			{
				busyIndicator.TextColor = (Color)textColor;
			}

			// Visibility follows IsLoading on whatever binding context the templated element
			// receives.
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
