// Stands in for the AndroidX libraries the app calls: AppCompatDelegate's night mode and the
// permission checks and requests of ContextCompat/ActivityCompat.
using System.Collections.Generic;
using Android.Content.PM;

namespace AndroidX.AppCompat.App
{
    public static class AppCompatDelegate
    {
        public const int ModeNightNo = 1;

        public static int DefaultNightMode { get; set; } = -1;
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        // Permissions the person has granted on this phone.
        internal static readonly HashSet<string> Granted = new HashSet<string>();

        public static Permission CheckSelfPermission(Android.Content.Context context, string permission)
            => Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => false;

        // The person allows each permission asked for, or denies it when PHONE_PERMISSION_ANSWER=deny;
        // the answer reaches the activity later, on the main thread.
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            var allow = System.Environment.GetEnvironmentVariable("PHONE_PERMISSION_ANSWER") != "deny";
            var results = new Permission[permissions.Length];
            for (int i = 0; i < permissions.Length; i++)
            {
                System.Console.WriteLine($"[phone] permission asked and {(allow ? "allowed" : "denied")}: {permissions[i]}");
                results[i] = allow ? Permission.Granted : Permission.Denied;
                if (allow)
                    AndroidX.Core.Content.ContextCompat.Granted.Add(permissions[i]);
            }
            Android.OS.Looper.MainLooper.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}
