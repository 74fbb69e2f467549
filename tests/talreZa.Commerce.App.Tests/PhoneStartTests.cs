using System.Diagnostics;
using Microsoft.AspNetCore.Builder;
using Server;
using talreZa.Commerce.App.Resources.Styles;
using Xunit;

namespace talreZa.Commerce.App.Tests;

[Collection("Phone")]
public class PhoneStyleTests
{
    [Fact]
    public async Task StartPicksTheDeviceStyleFromTheScreenSize()
    {
        // MainActivity measures the phone's 1080 x 2340 pixels at 400 dpi: 6.4 inches, neither small nor medium.
        Assert.Equal(6.4, App.ScreenSizeInInches);
        var styles = await Phone.OnMain(() => Application.Current.Resources.MergedDictionaries.ToList());
        Assert.Single(styles, d => d is GeneralDevicesStyle);
        Assert.DoesNotContain(styles, d => d is SmallDevicesStyle || d is MediumDevicesStyle);
    }
}

/// <summary>
/// The program started as the phone starts it: the built launcher (MainApplication, then MainActivity.OnCreate)
/// as a child process with its own data folder, against a StoreServer on a free port; read through what it prints.
/// They run one after another with the in-process phone's tests, so that no start waits for a busy machine.
/// </summary>
[Collection("Phone")]
public class PhoneStartTests : IAsyncLifetime
{
    private const string TabbedPageShown = "[screen] pushed: TabbedPage", TokenDeleted = "[phone] messaging token deleted";
    private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid());
    private WebApplication _server;

    public async Task InitializeAsync()
    {
        _server = StoreServer.Build(["--urls", "http://127.0.0.1:0"]);
        await _server.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await _server.DisposeAsync();
        if (Directory.Exists(_dataDir))
            Directory.Delete(_dataDir, true);
    }

    [Fact]
    public async Task AnUpgradeDropsTheTokenOnceAndTheNextStartKeepsIt()
    {
        using (var first = Launch())
            Assert.Contains(TokenDeleted, await first.Until(TabbedPageShown));
        using var second = Launch();
        Assert.DoesNotContain(TokenDeleted, await second.Until(TabbedPageShown));
    }

    [Fact]
    public async Task AStartDropsATokenThatChangedSinceItWasStored()
    {
        using (var first = Launch())
            await first.Until(TabbedPageShown);
        File.WriteAllText(Path.Combine(_dataDir, "messaging-token"), "renewed");
        using var second = Launch();
        await second.Until(TokenDeleted);
    }

    [Fact]
    public async Task BackOnTheFirstTabAsksAndYesClosesTheApp()
    {
        using var phone = Launch();
        await phone.Until(TabbedPageShown);
        phone.Process.StandardInput.WriteLine("back");
        var shown = await phone.Until("[phone] process killed");
        Assert.Contains("[alert] Exit: Do you really want to exit? [Yes/No] -> Yes", shown);
        Assert.True(phone.Process.WaitForExit(30_000));
    }

    [Fact]
    public async Task ResumeWarnsAgainOfASettingsUpdate()
    {
        const string SettingsUpdate = "[alert] Settings update: The app has received an update";
        using (var first = Launch())
            await first.Until(TabbedPageShown);
        StoreServer.SetSetting(_server, "App.EnableLoyalty", "0");
        using var phone = Launch();
        await phone.Until(SettingsUpdate);
        await phone.Until(TabbedPageShown);
        phone.Process.StandardInput.WriteLine("resume");
        await phone.Until(SettingsUpdate, times: 2);
    }

    [Fact]
    public async Task AnOfflineStartShowsNoConnectivity()
    {
        using var phone = Launch(("PHONE_OFFLINE", "1"));
        await phone.Until("[alert] No Connectivity: There is a problem connecting to the server.");
    }

    [Fact]
    public async Task ADeniedNotificationPermissionShowsAToast()
    {
        using var phone = Launch(("PHONE_PERMISSION_ANSWER", "deny"));
        await phone.Until("REQUEST_P0STNOTIFICATIONS Permission Denied");
    }

    private Launched Launch(params (string Name, string Value)[] settings)
    {
        // The launcher's output sits beside this assembly's: stubs/Launcher/bin/<configuration>/<framework>.
        var testProject = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../.."));
        var launcher = Path.Combine(testProject, "../../stubs/Launcher", Path.GetRelativePath(testProject, AppContext.BaseDirectory), "Launcher.dll");
        var start = new ProcessStartInfo("dotnet", [launcher]) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        start.Environment["PHONE_DATA_DIR"] = _dataDir;
        start.Environment["PHONE_SERVER_URL"] = _server.Urls.First();
        foreach (var (name, value) in settings)
            start.Environment[name] = value;
        return new Launched(Process.Start(start));
    }

    private sealed class Launched : IDisposable
    {
        private readonly List<string> _lines = new();

        public Launched(Process process)
        {
            Process = process;
            Process.OutputDataReceived += (s, e) => { lock (_lines) if (e.Data != null) _lines.Add(e.Data); };
            Process.ErrorDataReceived += (s, e) => { lock (_lines) if (e.Data != null) _lines.Add(e.Data); };
            Process.BeginOutputReadLine();
            Process.BeginErrorReadLine();
        }

        public Process Process { get; }

        /// <summary>Waits (60 s at most) until that many printed lines contain the text; returns the lines printed so far.</summary>
        public async Task<List<string>> Until(string text, int times = 1)
        {
            for (int i = 0; i < 600; i++)
            {
                lock (_lines)
                    if (_lines.Count(l => l.Contains(text)) >= times)
                        return _lines.ToList();
                await Task.Delay(100);
            }
            lock (_lines)
                Assert.Fail($"The phone never printed \"{text}\":\n" + string.Join("\n", _lines));
            return null;
        }

        public void Dispose()
        {
            if (!Process.HasExited)
                Process.Kill(true);
            Process.WaitForExit();
            Process.Dispose();
        }
    }
}
