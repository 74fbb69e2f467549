// Stands in for the Android SDK types the app calls (Android.*): the activity, application, context,
// notifications, permissions, build info, process, log, display metrics and secure settings.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
    }

    public static class Build
    {
        public static class VERSION
        {
            // Android 14.
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)34;
        }
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        // Killing this process ends the program, as on the phone.
        public static void KillProcess(int pid)
        {
            Console.WriteLine("[phone] process killed");
            if (pid == MyPid())
                Environment.Exit(0);
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg)
        {
            Console.WriteLine($"I/{tag}: {msg}");
            return 0;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels => 1080;
        public int HeightPixels => 2340;
        public float Xdpi => 400f;
        public float Ydpi => 400f;
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        static readonly Android.App.NotificationManager _notificationManager = new Android.App.NotificationManager();
        static readonly ContentResolver _contentResolver = new ContentResolver();

        public ContentResolver ContentResolver => _contentResolver;

        public Java.Lang.Object GetSystemService(string name) => name == NotificationService ? _notificationManager : null;
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public class Intent : Java.Lang.Object
    {
        public Android.OS.Bundle Extras => null;

        public string GetStringExtra(string name) => null;
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Application : Android.Content.Context
    {
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership ownership)
        {
            // The process starts: the thread creating the application is the main thread.
            if (Android.OS.Looper.MainLooper?.Thread != System.Threading.Thread.CurrentThread)
                Android.OS.Looper.PrepareMainLooper();
            Context = this;
            Microsoft.Maui.Phone.Install(GetType().Assembly);
        }

        public static Android.Content.Context Context { get; private set; }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Android.Content.Context
    {
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

        // What Android does to start the activity: it calls OnCreate.
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Android.Content.Intent intent)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    public enum NotificationImportance
    {
        Default = 3,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public IList<NotificationChannel> NotificationChannels { get; } = new List<NotificationChannel>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // Creating a channel with an existing id keeps the one there.
            foreach (var c in NotificationChannels)
                if (c.Id == channel.Id)
                    return;
            NotificationChannels.Add(channel);
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            // The device's id: 16 hex digits, fixed for this phone's data folder.
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                var hash = SHA256.HashData(Encoding.UTF8.GetBytes(Microsoft.Maui.Phone.DataFolder));
                return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            }
        }
    }
}
