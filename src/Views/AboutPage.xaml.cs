/*
 * Shows an about-us web view, sends http and https links to the system browser instead of loading
 * them in place, and loads its content through the bound view model.
 */
using talreZa.Commerce.App.ViewModels;

namespace talreZa.Commerce.App.Views;

public partial class AboutPage : ContentView
{
	public AboutPage()
	{
		InitializeComponent();
		aboutUsWebView.Navigating += (s, e) =>
		{
			if (Uri.TryCreate(e.Url, UriKind.Absolute, out Uri uri)
					&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				try
				{
					Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(e.Url));
				}
				catch (Exception ex)
				{
					// An unexpected error occurred. No browser may be installed on the device.
				}
				// Only web links are cancelled here; other schemes still navigate inside the view.
				e.Cancel = true;
			}
		};
	}

	public void LoadAboutUs()
	{
		// BindingContext must already be an AboutViewModel before this is called.
		var about = BindingContext as AboutViewModel;
		about.LoadAboutUs();
	}

}
