/*
 * Shows loyalty-benefit HTML in a web view. UpdateLoyaltyBenefit refreshes the cached body from
 * the settings service only when needed. It wraps the body in a small page with viewport and
 * image-scaling styles and assigns it, with a platform base URL, to the bound HtmlWebViewSource.
 */
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using System.Threading.Tasks;

namespace talreZa.Commerce.App.ViewModels
{
    public class LoyaltyBenefitViewModel : BaseViewModel
    {
        private string _htmlContent;
        private HtmlWebViewSource _htmlSource;
        private ISettingsService _settingsService;
        private IPlatformMethods _platformMethods;

        public LoyaltyBenefitViewModel()
        {
            Title = "Loyalty Benefit";
            HtmlSource = new HtmlWebViewSource();
            _settingsService = ServiceHelper.GetService<ISettingsService>();
            _platformMethods = ServiceHelper.GetService<IPlatformMethods>();
        }

        public async Task UpdateLoyaltyBenefit()
        {
            await UpdateUI();
        }

        private async Task UpdateUI()
        {
            // A fetch happens only when no benefits text is cached or the config flag asks for a
            // refresh. Otherwise the stored Settings.LoyaltyBenefits is rendered as is.
            if (string.IsNullOrEmpty(Settings.LoyaltyBenefits) || Config.NeedUpdateLoyaltyBenefit)
            {
                Topic result = await _settingsService.GetLoyaltyBenefit();
                // A null result fails this pattern, so the cache and the refresh flag keep their
                // previous values and the old or empty text is rendered.
                if (result is Topic topic)
                {
                    // The server's NeedUpdate value decides whether the next call fetches again or
                    // reuses the cached body.
                    Config.NeedUpdateLoyaltyBenefit = topic.NeedUpdate;
                    Settings.LoyaltyBenefits = topic.Body;
                }
            }
            // Doubled braces are the interpolation escape for literal CSS braces. The cached body
            // is inserted as raw HTML.
            HtmlContent = $"<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head><style> img {{ display: block; max-width: 100%; height: auto; }} body {{ background-color: #FFFFFF; color: #000000 !important;}} </style><body>{Settings.LoyaltyBenefits}</body></html>";
            // Strips target="_blank" in both double- and single-quoted form across the whole page.
            // Other spellings, such as unquoted values or extra spaces, are left in place.
            this.HtmlSource.Html = this.HtmlContent.Replace("target=\"_blank\"", "").Replace("target='_blank'", "");
            // The platform base URL lets relative links and image paths in the body resolve.
            this.HtmlSource.BaseUrl = _platformMethods.GetBaseUrl();
        }

        public decimal Points { get; set; }

        public decimal Spent { get; set; }

        public decimal MinimumPoints { get; set; }

        public decimal Redeem { get; set; }

        public string HtmlContent
        {
            get { return _htmlContent; }
            set { SetProperty(ref _htmlContent, value); }
        }

        public HtmlWebViewSource HtmlSource
        {
            get { return _htmlSource; }
            set { SetProperty(ref _htmlSource, value); }
        }
    }
}
