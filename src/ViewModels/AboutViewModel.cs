/*
 * Builds the About Us HTML by wrapping the stored Settings.AboutUs fragment with a viewport tag
 * and basic styles, then hands it to a web view source along with a platform base URL. Services
 * are resolved once in the constructor, and nothing is rendered until LoadAboutUs or UpdateUI
 * runs.
 */
using System;
using System.Windows.Input;
using talreZa.Commerce.App.Models;
using Microsoft.Maui.Controls;

namespace talreZa.Commerce.App.ViewModels;

public class AboutViewModel : BaseViewModel
{
    public string _htmlContent;
    public double _htmlHeight;
    private HtmlWebViewSource _htmlSource;
    private Services.ISettingsService _settingsService;
    private Services.IPlatformMethods _platformMethods; 

    public AboutViewModel()
    {
        Title = "About Us";
        HtmlSource = new HtmlWebViewSource();
        _settingsService = Services.ServiceHelper.GetService<Services.ISettingsService>();
        _platformMethods = Services.ServiceHelper.GetService<Services.IPlatformMethods>();
    }

    public void LoadAboutUs()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        // The braces in the first, interpolated piece are doubled so the CSS rule comes out
        // intact; the middle piece is a plain literal, so its single braces stay as written. The
        // fragment is inserted as is, without escaping.
        HtmlContent = $"<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head><style type=\"text/css\">img {{ display: block; max-width: 100%; height: auto; }} "
        + " body { background-color: #FFFFFF; color: #000000;}"
        + $"</style><body>{Settings.AboutUs}</body></html>";

        // Both quoting forms of target="_blank" are removed, so links in the fragment no longer
        // ask for a new browsing context.
        HtmlSource.Html = HtmlContent.Replace("target=\"_blank\"", "").Replace("target='_blank'", "");
        // The base URL lets relative links and images in the fragment resolve against a location
        // chosen by the platform.
        HtmlSource.BaseUrl = _platformMethods.GetBaseUrl();
    }

    public string HtmlContent
    {
        get => _htmlContent;
        set
        {
            SetProperty(ref _htmlContent, value);
        }
    }

    public double HtmlHeight
    {
        get => _htmlHeight;
        set
        {
            SetProperty(ref _htmlHeight, value);
        }
    }

    public HtmlWebViewSource HtmlSource
    {
        get => _htmlSource;
        set
        {
            SetProperty(ref _htmlSource, value);
        }
    }

    public ICommand OpenWebCommand { get; }
}
