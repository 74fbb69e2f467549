/*
 * Android implementation of IPlatformMethods: it ends the process, reports the device's Android ID
 * and asset base path, and handles version checks and store launches. GetAppVersion writes
 * Config.AppVersion, which LoyaltyService sends with its requests, so it has to run before those
 * requests for them to carry the installed version. NewVersionAvailable compares
 * Settings.AndroidVersionName against the installed version component by component.
 */
using Microsoft.Maui.Devices;
using Syncfusion.Maui.ListView;
using System;
using Microsoft.Maui.ApplicationModel;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;

namespace talreZa.Commerce.App.Services
{
    public class PlatformService : IPlatformMethods
    {
        public void CloseApp()
        {
            // Kills the current process by its own id, which ends the app at once without running
            // the normal lifecycle.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }

        public void DisableScrolling(SfListView listView)
        {
        }

        public void GetAppVersion()
        {

            // Stored in the shared Config.AppVersion that LoyaltyService appends to its requests.
            Config.AppVersion = AppInfo.Current.VersionString;

        }

        public string GetBaseUrl()
        {
            // Base path for content loaded from the app's bundled Android assets.
            return "file:///android_asset/";
        }

        public string GetDeviceID()
        {
            // Reads Android's ANDROID_ID value from secure settings through the application's
            // content resolver.
            return Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }

        public Thickness GetSafeAreaInset()
        {
            // Returns no inset on any side.
            return new Thickness(0);
        }

        public bool NewVersionAvailable()
        {
           
            Version version = AppInfo.Version;
            bool isAvailable = false;
            // An empty setting leaves the result false.
            if(!string.IsNullOrEmpty(Settings.AndroidVersionName))
            {
                var versionParts = Settings.AndroidVersionName.Split('.');
                if(versionParts.Length == 3)
                {
                    int major = 0,minor = 0,build = 0;
                    // A part that fails to parse counts as 0.
                    int.TryParse(versionParts[0], out major);
                    int.TryParse(versionParts[1], out minor);
                    int.TryParse(versionParts[2], out build);
                    
                    int currentMajor = version.Major;
                    int currentMinor = version.Minor;
                    // Build is -1 when the installed version has only two parts, so any store
                    // build of 0 or more counts as newer when major and minor match.
                    int currentBuild = version.Build;

                    // Components are compared left to right, and the first one that differs
                    // decides. For example, store 1.4.0 against installed 1.3.9 gives true, while
                    // store 1.9.9 against installed 2.0.0 gives false.
                    if(major == currentMajor)
                    {
                        if(minor == currentMinor)
                        {
                            isAvailable = build > currentBuild;
                        }
                        else
                        {
                            isAvailable = minor > currentMinor;
                        }
                        
                    }
                    else
                    {
                        isAvailable = major > currentMajor;
                    }
                    
                }
            }

            return isAvailable;
        }

        public async void UpdateApp()
        {
            string url = string.Empty;
            // Picks the store page for the running platform. On any other platform the url stays
            // empty.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                url = "https://play.google.com/store/apps/details?id=" + AppInfo.PackageName;
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                url = "https://apps.apple.com/app/store-demo/id0000000000";
            }

            // Opens the url outside the app, in the external browser or the store app.
            await Browser.Default.OpenAsync(url, BrowserLaunchMode.External);
        }
    }
}
