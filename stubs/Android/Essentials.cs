// Stands in for the device behind MAUI Essentials (which throw on plain net10.0): preferences kept in a
// JSON file, the file system, connectivity, app and device info, the display, main thread, browser,
// launcher and clipboard. Phone.Install puts them in place through Essentials' internal hooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui
{
    static class Phone
    {
        // The app's data folder; PHONE_DATA_DIR points it elsewhere (tests, several runs).
        public static string DataFolder { get; private set; }

        public static string PackageName { get; private set; }

        public static Assembly AppAssembly { get; private set; }

        public static void Install(Assembly appAssembly)
        {
            AppAssembly = appAssembly;
            // The package is the main activity's name less its class name.
            var activity = appAssembly.GetTypes()
                .Select(t => t.GetCustomAttribute<Android.App.ActivityAttribute>())
                .FirstOrDefault(a => a != null && a.MainLauncher && a.Name != null);
            PackageName = activity == null ? appAssembly.GetName().Name : activity.Name.Substring(0, activity.Name.LastIndexOf('.'));
            DataFolder = Environment.GetEnvironmentVariable("PHONE_DATA_DIR");
            if (string.IsNullOrEmpty(DataFolder))
                DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), PackageName);
            Directory.CreateDirectory(DataFolder);

            var looper = Android.OS.Looper.MainLooper;
            DispatcherProvider.SetCurrent(new PhoneDispatcherProvider(looper));
            Hook(typeof(MainThread), "SetCustomImplementation", new Func<bool>(() => looper.IsCurrentThread), new Action<Action>(looper.Post));
            Hook(typeof(Preferences), "SetDefault", new PhonePreferences(Path.Combine(DataFolder, "preferences.json")));
            Hook(typeof(FileSystem), "SetCurrent", new PhoneFileSystem());
            Hook(typeof(Connectivity), "SetCurrent", new PhoneConnectivity());
            Hook(typeof(AppInfo), "SetCurrent", new PhoneAppInfo());
            Hook(typeof(DeviceInfo), "SetCurrent", new PhoneDeviceInfo());
            Hook(typeof(DeviceDisplay), "SetCurrent", new PhoneDeviceDisplay());
            Hook(typeof(Browser), "SetDefault", new PhoneBrowser());
            Hook(typeof(Launcher), "SetDefault", new PhoneLauncher());
            Hook(typeof(Clipboard), "SetDefault", new PhoneClipboard());
        }

        static void Hook(Type facade, string name, params object[] args)
            => facade.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
    }

    sealed class PhonePreferences : IPreferences
    {
        readonly string _file;
        readonly Dictionary<string, JsonElement> _values;

        public PhonePreferences(string file)
        {
            _file = file;
            _values = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                : new Dictionary<string, JsonElement>();
        }

        // sharedName is ignored: the app keeps everything in the default preferences.
        public bool ContainsKey(string key, string sharedName = null)
        {
            lock (_values)
                return _values.ContainsKey(key);
        }

        public void Remove(string key, string sharedName = null)
        {
            lock (_values)
            {
                _values.Remove(key);
                Save();
            }
        }

        public void Clear(string sharedName = null)
        {
            lock (_values)
            {
                _values.Clear();
                Save();
            }
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (_values)
            {
                if (value == null)
                    _values.Remove(key);
                else
                    _values[key] = JsonSerializer.SerializeToElement(value);
                Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? value.Deserialize<T>() : defaultValue;
        }

        // Written beside the file and moved over it, so an app killed mid-write keeps its preferences, as on a phone.
        void Save()
        {
            File.WriteAllText(_file + ".new", JsonSerializer.Serialize(_values));
            File.Move(_file + ".new", _file, true);
        }
    }

    sealed class PhoneFileSystem : IFileSystem
    {
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(Phone.DataFolder, "cache")).FullName;

        public string AppDataDirectory => Phone.DataFolder;

        // The app package's files are those in the program's output folder.
        public Task<Stream> OpenAppPackageFileAsync(string filename)
            => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename)
            => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    sealed class PhoneConnectivity : IConnectivity
    {
        // The person running the phone turns the network off with PHONE_OFFLINE=1.
        static bool Offline => Environment.GetEnvironmentVariable("PHONE_OFFLINE") == "1";

        public NetworkAccess NetworkAccess => Offline ? NetworkAccess.None : NetworkAccess.Internet;

        public IEnumerable<ConnectionProfile> ConnectionProfiles => Offline ? Array.Empty<ConnectionProfile>() : new[] { ConnectionProfile.WiFi };

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    sealed class PhoneAppInfo : IAppInfo
    {
        readonly Version _assemblyVersion = Phone.AppAssembly.GetName().Version ?? new Version(1, 0, 0);

        public string PackageName => Phone.PackageName;

        public string Name => Phone.AppAssembly.GetName().Name;

        public string VersionString => Version.ToString();

        public Version Version => new Version(_assemblyVersion.Major, _assemblyVersion.Minor, Math.Max(_assemblyVersion.Build, 0));

        public string BuildString => Math.Max(_assemblyVersion.Revision, 1).ToString();

        public AppTheme RequestedTheme => AppTheme.Light;

        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;

        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        public void ShowSettingsUI() => Console.WriteLine("[phone] app settings opened");
    }

    sealed class PhoneDeviceInfo : IDeviceInfo
    {
        public string Model => "Phone";
        public string Manufacturer => "Android";
        public string Name => "Android phone";
        public string VersionString => "14";
        public Version Version => new Version(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class PhoneDeviceDisplay : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }

        // 1080 x 2400 pixels at 420 dpi, as the activity's display metrics.
        public DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60f);

        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
    }

    sealed class PhoneBrowser : IBrowser
    {
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Console.WriteLine($"[browser] {uri}");
            return Task.FromResult(true);
        }
    }

    sealed class PhoneLauncher : ILauncher
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri)
        {
            Console.WriteLine($"[launcher] {uri}");
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            Console.WriteLine($"[launcher] {request.File?.FullPath}");
            return Task.FromResult(true);
        }

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    sealed class PhoneClipboard : IClipboard
    {
        string _text;

        public bool HasText => !string.IsNullOrEmpty(_text);

        public Task SetTextAsync(string text)
        {
            _text = text;
            ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task<string> GetTextAsync() => Task.FromResult(_text);

        public event EventHandler<EventArgs> ClipboardContentChanged;
    }
}
