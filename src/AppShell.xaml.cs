/*
 * Shell whose constructor loads its XAML and registers a "SettingsView" route that resolves to
 * SettingsView.
 */
using talreZa.Commerce.App.Views;

namespace talreZa.Commerce.App;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
        Routing.RegisterRoute("SettingsView", typeof(SettingsView));
    }
}
