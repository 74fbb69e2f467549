/*
 * Signup view whose constructor builds its XAML-declared layout.
 */
using talreZa.Commerce.App.ViewModels;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Popup;

namespace talreZa.Commerce.App.Views;

public partial class SignupPage : ContentView
{
    public SignupPage()
    {
        // Without this call, controls declared in XAML are never created.
        InitializeComponent();
    }
}
