/*
 * Code-behind for a ContentView whose constructor only builds its XAML-declared layout.
 */
namespace talreZa.Commerce.App.Views;

using talreZa.Commerce.App.ViewModels;

public partial class SpecialMainPage : ContentView
{
    public SpecialMainPage()
    {
        // Generated from the paired XAML; creates and wires its declared controls.
        InitializeComponent();
    }
}
