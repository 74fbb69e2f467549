// Stands in for the phone's screen under MAUI's Android platform: handlers that draw nothing for the
// window and each page shown (printing what is shown), the alert dialog the person answers, and a
// web view that loads its URL over HTTP and reports each navigation to the WebView.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace Microsoft.Maui
{
    static class PhoneScreen
    {
        public const string DisplayAlertKey = "Microsoft.Maui.Controls.DisplayAlert";

        public static void Show(IWindow window, IMauiContext context)
        {
            var element = (Element)window;
            element.Handler = Handler(new WindowHandler(), context);
            element.DescendantAdded += (s, e) => Attach(e.Element, context);
            foreach (var descendant in ((IVisualTreeElement)window).GetVisualTreeDescendants().OfType<Element>())
                Attach(descendant, context);
            if (window is Window w)
            {
                w.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Window.Page)) Print("page", w.Page); };
                w.ModalPushed += (s, e) => Print("modal pushed", e.Modal);
                w.ModalPopped += (s, e) => Print("modal popped", e.Modal);
                Print("page", w.Page);
            }
        }

        static void Attach(Element element, IMauiContext context)
        {
            if (element.Handler != null)
                return;
            if (element is WebView webView)
                webView.Handler = (IViewHandler)Handler(new WebViewLoader(), context);
            else if (element is NavigationPage navigation)
            {
                navigation.Handler = (IViewHandler)Handler(new NavigationHandler(), context);
                navigation.Pushed += (s, e) => Print("pushed", e.Page);
                navigation.Popped += (s, e) => Print("popped", e.Page);
            }
            else if (element is Page page)
                page.Handler = (IViewHandler)Handler(new ViewHandler<IView>(), context);
        }

        static IElementHandler Handler(IElementHandler handler, IMauiContext context)
        {
            handler.SetMauiContext(context);
            return handler;
        }

        static void Print(string what, Page page)
        {
            if (page is NavigationPage navigation)
                Console.WriteLine($"[screen] {what}: {Name(page)} > {Name(navigation.CurrentPage)}");
            else if (page != null)
                Console.WriteLine($"[screen] {what}: {Name(page)}");
        }

        static string Name(Page page)
        {
            return page == null ? "(none)" : page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"");
        }

        // The alert dialog: printed, then answered by the person holding the phone.
        public static Task<bool> DisplayAlert(Page page, AlertArguments alert)
        {
            var accept = MauiAppCompatActivity.AnswerAlert(alert) && alert.Accept != null;
            Console.WriteLine($"[alert] {alert.Title}: {alert.Message} [{alert.Accept}{(alert.Accept == null ? "" : "/")}{alert.Cancel}] -> {(accept ? alert.Accept : alert.Cancel)}");
            return Task.FromResult(accept);
        }

        // Handlers that draw nothing.
        sealed class WindowHandler : ElementHandler<IWindow, object>
        {
            public WindowHandler()
                : base(new PropertyMapper<IWindow>())
            {
            }

            protected override object CreatePlatformElement() => new object();
        }

        class ViewHandler<TView> : Handlers.ViewHandler<TView, object> where TView : class, IView
        {
            public ViewHandler(IPropertyMapper mapper = null, CommandMapper commandMapper = null)
                : base(mapper ?? new PropertyMapper<TView>(), commandMapper)
            {
            }

            protected override object CreatePlatformView() => new object();
        }

        // Shows the pages of each navigation request, then tells the NavigationPage it is done.
        sealed class NavigationHandler : ViewHandler<IStackNavigationView>
        {
            public NavigationHandler()
                : base(null, new CommandMapper<IStackNavigationView, NavigationHandler> { [nameof(IStackNavigation.RequestNavigation)] = Navigate })
            {
            }

            static void Navigate(NavigationHandler handler, IStackNavigationView view, object request)
            {
                var stack = ((NavigationRequest)request).NavigationStack;
                foreach (var page in stack.OfType<Element>())
                    Attach(page, handler.MauiContext);
                Android.OS.Looper.MainLooper.Post(() => view.NavigationFinished(stack));
            }
        }

        // Loads a URL source over HTTP, following redirects itself so that the WebView hears of each
        // navigation (and may cancel it) as on the phone. An HTML source needs no loading.
        sealed class WebViewLoader : ViewHandler<IWebView>, IWebViewDelegate
        {
            static readonly HttpClient _http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            int _load;

            public WebViewLoader()
                : base(new PropertyMapper<IWebView, WebViewLoader> { [nameof(IWebView.Source)] = (h, v) => v.Source?.Load(h) })
            {
            }

            public void LoadHtml(string html, string baseUrl)
            {
            }

            public void LoadUrl(string url)
            {
                if (string.IsNullOrEmpty(url))
                    return;
                var load = ++_load;
                Android.OS.Looper.MainLooper.Post(() => Navigate(url, load));
            }

            async void Navigate(string url, int load)
            {
                var view = VirtualView;
                while (load == _load)
                {
                    if (view.Navigating(WebNavigationEvent.NewPage, url))
                        return;
                    if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                    {
                        view.Navigated(WebNavigationEvent.NewPage, url, WebNavigationResult.Success);
                        return;
                    }
                    HttpResponseMessage response;
                    try
                    {
                        response = await _http.GetAsync(url);
                    }
                    catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                    {
                        response = null;
                    }
                    using (response)
                    {
                        if (load != _load)
                            return;
                        if (response != null && (int)response.StatusCode / 100 == 3 && response.Headers.Location != null)
                        {
                            url = new Uri(new Uri(url), response.Headers.Location).ToString();
                            continue;
                        }
                        view.Navigated(WebNavigationEvent.NewPage, url, response?.IsSuccessStatusCode == true ? WebNavigationResult.Success : WebNavigationResult.Failure);
                        // A page that refreshes itself to another URL goes on there, as a browser does.
                        var refresh = System.Text.RegularExpressions.Regex.Match(response == null ? "" : await response.Content.ReadAsStringAsync(), "http-equiv=\"refresh\" content=\"\\d+;\\s*url=([^\"]+)\"", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        if (refresh.Success)
                        {
                            url = new Uri(new Uri(url), System.Net.WebUtility.HtmlDecode(refresh.Groups[1].Value)).ToString();
                            continue;
                        }
                    }
                    return;
                }
            }
        }
    }

    // The activity's services as MAUI's window sees them, with the alert dialog added.
    sealed class PhoneServices : IServiceProvider, IKeyedServiceProvider
    {
        readonly IServiceProvider _services;
        readonly Func<Page, AlertArguments, Task<bool>> _displayAlert = PhoneScreen.DisplayAlert;

        public PhoneServices(IServiceProvider services) => _services = services;

        public object GetService(Type serviceType) => _services.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey)
            => serviceType == _displayAlert.GetType() && PhoneScreen.DisplayAlertKey.Equals(serviceKey)
                ? _displayAlert
                : ((IKeyedServiceProvider)_services).GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object serviceKey)
            => GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for type '{serviceType}' with key '{serviceKey}'.");
    }
}
