using Microsoft.Maui.Controls;

namespace talreZa.Commerce.App;

/// <summary>
/// Interaction logic for TabbedPage.xaml
/// </summary>
public partial class TabbedPage : ContentPage
{
    private DataTemplate CreateHeaderUpdateTemplate()
    {
        return new DataTemplate(() =>
        {
            var stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var label = new Label();
            label.SetBinding(Label.TextProperty, "HeaderUpdateText");
            label.Style = FindStyle("LabelUpgradeAppTitle");

            stackLayout.Children.Add(label);
            return stackLayout;
        });
    }

    private Style FindStyle(string key)
    {
        // Page resources are checked before the application's, so a page style with the same key
        // overrides the app-wide one.
        if (Resources.TryGetValue(key, out var value) && value is Style pageStyle)
            return pageStyle;

        if (Application.Current?.Resources.TryGetValue(key, out value) == true && value is Style appStyle)
            return appStyle;

        // With no match anywhere, null leaves the label on its default style.
        return null;
    }
}
