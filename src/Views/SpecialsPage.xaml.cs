using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;

using talreZa.Commerce.App.ViewModels;

namespace talreZa.Commerce.App.Views;

public partial class SpecialsPage : ContentView
{
    public SpecialsPage()
    {
        InitializeComponent();

        // Links opened inside the specials HTML are handed to the external
        // browser instead of being loaded in place.
        specialsWebView.Navigating += (s, e) =>
        {
            if (Uri.TryCreate(e.Url, UriKind.Absolute, out var uri))
            {
                // Only http and https links go to the browser. Other schemes and URLs that don't
                // parse as absolute still load inside the view.
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    try { Launcher.OpenAsync(new Uri(e.Url)); } catch (Exception) { }
                    e.Cancel = true;
                }
            }
        };
    }

    /// <summary>
    /// BindingContext is set to a SpecialsViewModel in the XAML, so the cast throws if something
    /// else replaces it.
    /// </summary>
    public void LoadSpecials()
    {
        ((SpecialsViewModel)BindingContext).LoadSpecials();
    }
}
