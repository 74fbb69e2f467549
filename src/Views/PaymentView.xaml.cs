/*
 * Watches the embedded payment web view and turns recognized redirect URLs into calls on the bound
 * payment view model. It cancels those navigations so the web view never loads them. Matching uses
 * ordered substring and suffix checks on the full URL, so when a URL matches several tests, the
 * earlier branch wins.
 */
using System;
using talreZa.Commerce.App.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace talreZa.Commerce.App.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PaymentView : ContentView
{
	public PaymentView()
	{
		InitializeComponent();
		webPayment.Navigated += WebPayment_Navigated;
		webPayment.Navigating += WebPayment_Navigating;
	}

	private void WebPayment_Navigating(object sender, WebNavigatingEventArgs e)
	{
		// Without a binding context nothing is intercepted and every navigation proceeds.
		if (BindingContext != null)
		{
			if (e.Url.Contains("PaymentComplete?isMobileApp=True&AccessCode=") && e.Url.Contains("localhost"))
			{
				// Everything after "AccessCode=" is kept, including later query parameters;
				// "...AccessCode=ab12&x=1" yields "ab12&x=1".
				string value = e.Url.Substring(e.Url.IndexOf("AccessCode="));
				((PaymentViewModel)BindingContext).AccessCode = value.Replace("AccessCode=", "");
				((PaymentViewModel)BindingContext).PaymentCompleted();
				e.Cancel = true;
			}
			else if (!e.Url.Contains("Plugins/Integrator/Order/Synch"))
			{
				// URLs containing the sync path are let through untouched.
				if (e.Url.Contains("PaymentCompleteMobile"))
				{
					if (e.Url.Contains("error=1"))
					{
						((PaymentViewModel)BindingContext).PaymentFailed("");
					}
					else
					{
						((PaymentViewModel)BindingContext).PaymentConfirmed();
					}
					e.Cancel = true;
				}
				else if (e.Url.EndsWith("plugins"))
				{
					((PaymentViewModel)BindingContext).PaymentConfirmed();
					e.Cancel = true;
				}
				else if (e.Url.Contains("about:page"))
				{
					((PaymentViewModel)BindingContext).PaymentNotCompleted(false);
					e.Cancel = true;
				}
				else if (e.Url.EndsWith("CancelPayment"))
				{
					((PaymentViewModel)BindingContext).PaymentNotCompleted(true);
					e.Cancel = true;
				}
				else if (e.Url.Contains("?message="))
				{
					// As with the access code, all text after "message=" becomes the failure
					// message.
					string message = e.Url.Substring(e.Url.IndexOf("message=")).Replace("message=", "");
					((PaymentViewModel)BindingContext).PaymentFailed(message);
					e.Cancel = true;
				}
			}
		}
	}

	private void WebPayment_Navigated(object sender, WebNavigatedEventArgs e)
	{
		// The page-opened notice fires only after loading finishes, not while navigating.
		if (e.Url.Contains("Plugins/eWayRapid/Payment"))
		{
			((PaymentViewModel)BindingContext).PaymentPageOpened();
		}
	}
}
