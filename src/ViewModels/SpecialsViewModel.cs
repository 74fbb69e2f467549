/*
 * Renders Settings.Special as an HTML page in HtmlSource for a web view. LoadSpecials starts
 * UpdateUI without waiting for it and returns Settings.NeedUpdate, so the return value says
 * nothing about the render itself.
 */
using Microsoft.Maui.Controls;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using System;
using System.Threading.Tasks;
using System.Runtime.Versioning;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui;

namespace talreZa.Commerce.App.ViewModels
{
    public class SpecialsViewModel : BaseViewModel
    {
        string _htmlContent;
        private HtmlWebViewSource _htmlSource;
        private IPlatformMethods _platformMethods;
        private IProductService _productService;

        public SpecialsViewModel()
        {
            Title = "Specials";
            HtmlContent = "";
            HtmlSource = new HtmlWebViewSource();
            _platformMethods = ServiceHelper.GetService<IPlatformMethods>();
            _productService = ServiceHelper.GetService<IProductService>();
        }

        public string HtmlContent
        {
            get { return _htmlContent; }
            set => SetProperty(ref _htmlContent, value);
        }

        public HtmlWebViewSource HtmlSource
        {
            get { return _htmlSource; }
            set => SetProperty(ref _htmlSource, value); 
        }

        public bool LoadSpecials()
        {
            UpdateUI();

            return Settings.NeedUpdate;
        }

        private async void UpdateUI()
        {
            // The special content is placed raw inside a body with a viewport tag and a style
            // block that scales images to the view width on a white background with black text.
            HtmlContent = @"<html><head><meta name=""viewport"" content=""initial-scale=1.0"" /></head><style> img { display: block; max-width: 100%; height: auto; }  body { background-color: #FFFFFF; color: #000000; } </style><body>" + Settings.Special + "</body></html>";

            var baseUrl = _platformMethods.GetBaseUrl();
            // target="_blank" is removed in both quote styles, and BaseUrl is set so relative
            // resources resolve. The busy indicator is cleared once the source is set.
            HtmlSource.Html = HtmlContent.Replace("target=\"_blank\"", "").Replace("target='_blank'", "");
            HtmlSource.BaseUrl = baseUrl;

            SetBusyIndicator(false);
        }

        private async Task RequestPermission()
        {
            if (await Permissions.CheckStatusAsync<Permissions.NetworkState>() != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.NetworkState>();
            }
        }
    }
}
