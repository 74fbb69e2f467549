using Android.OS;
using Android.Runtime;
using Microsoft.AspNetCore.Builder;
using Server;
using Xunit;

namespace talreZa.Commerce.App.Tests;

/// <summary>
/// The app started as the program starts it (MainApplication, then MainActivity.OnCreate) on its own
/// main thread, against the back-end stand-in on a free port of 127.0.0.1, with its own data folder.
/// One app a test process: the jobs' tests share it, one after another.
/// </summary>
public sealed class Phone : IAsyncLifetime
{
    public WebApplication Server { get; private set; }

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("PHONE_DATA_DIR", Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid()));
        Server = StoreServer.Build(["--urls", "http://127.0.0.1:0"]);
        await Server.StartAsync();

        var started = new TaskCompletionSource();
        var main = new Thread(() =>
        {
            new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
            // The App's constructor set the initialize service's default address; this phone's server is elsewhere.
            App.InitializeAPIServiceUrl = Server.Urls.First();
            new MainActivity().PerformCreate(null);
            started.SetResult();
            try
            {
                Looper.Loop();
            }
            catch
            {
            }
        }) { IsBackground = true };
        main.Start();
        await started.Task;
        await Until(() => Shown is TabbedPage);
    }

    public async Task DisposeAsync()
    {
        Looper.MainLooper?.Quit();
        await Server.DisposeAsync();
    }

    public static Page Shown => (Application.Current.MainPage as NavigationPage)?.CurrentPage;

    public static TabbedPage Tabs => (TabbedPage)App.PageContents["MainPage"];

    public static Task<T> OnMain<T>(Func<T> read) => MainThread.InvokeOnMainThreadAsync(read);

    public static Task OnMain(Action act) => MainThread.InvokeOnMainThreadAsync(act);

    /// <summary>Waits, a tenth of a second at a time, until the condition holds on the main thread (30 s at most).</summary>
    public static async Task Until(Func<bool> condition, string what = null)
    {
        for (int i = 0; i < 300; i++)
        {
            if (await OnMain(condition))
                return;
            await Task.Delay(100);
        }
        Assert.Fail("Timed out waiting for " + (what ?? "the app"));
    }
}

[CollectionDefinition("Phone")]
public class PhoneCollection : ICollectionFixture<Phone>
{
}
