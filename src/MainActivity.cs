using Android;
using Android.App;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Gms.Extensions;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.Messaging;
using Firebase.Installations;
using Firebase.Messaging;
using Google.Apis.Auth.OAuth2;
using Microsoft.Maui.ApplicationModel;
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;

namespace talreZa.Commerce.App
{
    [Activity(
        MainLauncher = true,
        Theme = "@style/Maui.SplashTheme",
        Name = "talreZaPtyLimited.talreZaDemo.MainActivity",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]

    public class MainActivity : MauiAppCompatActivity
    {
        private string[] permissionsToRequest = { Manifest.Permission.PostNotifications };
        public static string CHANNEL_ID = "talreza-notification";
        public static int NOTIFICATION_ID = 0;
        public const int REQUEST_POST_NOTIFICATIONS = 10023;
        public static string POST_NOTIFICATIONS_PERMISSION = Manifest.Permission.PostNotifications;

        private static int ANDROID_BUILD_VERSION_TIRAMISU = 33;
        private static FirebaseAdmin.FirebaseApp _firebaseApp = null;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var metrics = Resources.DisplayMetrics;
            var width = metrics.WidthPixels;
            var height = metrics.HeightPixels;
            var realHeightInches = (height / metrics.Ydpi);
            var realWidthInches = (width / metrics.Xdpi);
            var widthSquared = Math.Pow(realWidthInches, 2);
            var heightSquared = Math.Pow(realHeightInches, 2);
            App.ScreenSizeInInches = Math.Round(
                                    Math.Sqrt(widthSquared + heightSquared), 1,
                                    MidpointRounding.AwayFromZero);
            if (_firebaseApp == null)
            {
                FirebaseAdmin.AppOptions options = new FirebaseAdmin.AppOptions
                {
                    Credential = await GetCredential()
                };

                _firebaseApp = FirebaseAdmin.FirebaseApp.Create(options);
            }

            WeakReferenceMessenger.Default.Register<AppUpgradeMessage>(this, (r, m) =>
            {
                if (m.Value.ToUpper() == "UPGRADE")
                {
                    FirebaseMessaging.Instance.DeleteToken().AddOnCompleteListener(new DeleteTokenCompleteListener());

                }
            });
            var platformMethods = ServiceHelper.GetService<IPlatformMethods>();
            platformMethods.GetAppVersion();
            Config.AppVersion = AppInfo.Current.VersionString;
            if (Settings.PreviousAppVersion != Config.AppVersion)
            {
                WeakReferenceMessenger.Default.Send(new AppUpgradeMessage("UPGRADE"));
                Settings.PreviousAppVersion = Config.AppVersion;
            }
            else
            {
                try
                {
                    var token = (await FirebaseMessaging.Instance.GetToken().AsAsync<Java.Lang.Object>()).ToString();

                    if (token != Settings.DeviceToken)
                    {
                        FirebaseMessaging.Instance.DeleteToken().AddOnCompleteListener(new DeleteTokenCompleteListener());

                    }
                }
                catch (Exception ex)
                {
                    await LogService.Error("Failed to get Token", "Failed to get FCMToken - " + ex.Message, ErrorSeverity.Critical);
                }
            }
            if (await IsPlayServiceAvailable())
            {
                CreateNotificationChannel();
            }

            if ((int)Build.VERSION.SdkInt >= ANDROID_BUILD_VERSION_TIRAMISU && !CheckPermissionGranted(POST_NOTIFICATIONS_PERMISSION))
            {
                RequestPostNotificationsPermission();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            global::Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            switch (requestCode)
            {
                case REQUEST_POST_NOTIFICATIONS:
                    if (grantResults.Length == 0)
                    {
                        Android.Util.Log.Info("error", "User interaction was cancelled.");
                    }
                    else if (grantResults[0] != Permission.Granted)
                    {
                        Toast.Make(" REQUEST_P0STNOTIFICATIONS Permission Denied").Show();
                    }
                    break;
            }
        }

        protected override void OnNewIntent(Android.Content.Intent? intent)
        {
            if (intent.Extras != null)
            {
                string message = intent.GetStringExtra("message");
            }
            base.OnNewIntent(intent);
        }

        private async Task<bool> IsPlayServiceAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    await LogService.Debug(LogService.DebugTag, GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    await LogService.Debug(LogService.DebugTag, "This device is not supported");
                }
                return false;
            }
            return true;
        }

        void CreateNotificationChannel()
        {

            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.O)
            {
                string description = string.Empty;
                var channel = new Android.App.NotificationChannel(CHANNEL_ID, CHANNEL_ID, Android.App.NotificationImportance.Default)
                {
                    Description = description
                };

                var notificationManager = (Android.App.NotificationManager)GetSystemService(NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }

        private bool CheckPermissionGranted(string permission)
        {
            var permissionState = ContextCompat.CheckSelfPermission(this, permission);
            if (permissionState != Android.Content.PM.Permission.Granted)
            {
                return false;
            }
            return true;
        }

        private void RequestPostNotificationsPermission()
        {
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.PostNotifications))
            {
                ActivityCompat.RequestPermissions(this, permissionsToRequest, REQUEST_POST_NOTIFICATIONS);
            }
            else
            {
                ActivityCompat.RequestPermissions(this, permissionsToRequest, REQUEST_POST_NOTIFICATIONS);
            }
        }

        private async Task<GoogleCredential> GetCredential()
        {
            try
            {
                using var stream = await FileSystem.Current.OpenAppPackageFileAsync("firebase-adminsdk.json");
                return GoogleCredential.FromStream(stream);
            }
            catch (Exception ex)
            {
                await Console.Out.WriteLineAsync("Something went wrong." + ex);
                return null;
            }
        }

        private class DeleteTokenCompleteListener : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
        {
            public async void OnComplete(Android.Gms.Tasks.Task task)
            {
                Settings.DeviceToken = (await FirebaseMessaging.Instance.GetToken().AsAsync<Java.Lang.Object>()).ToString();
            }
        }
    }



    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership)
            : base(handle, ownership)
        {
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
