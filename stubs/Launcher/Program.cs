// Stands in for Android starting the app: it creates the application and the main activity, calls
// their OnCreate and runs the main thread's queue. The phone prints what the app shows.
using System;
using System.Threading;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using talreZa.Commerce.App;

var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
application.OnCreate();

// PHONE_SERVER_URL: the back end this phone's app talks to, instead of the built-in default address.
var serverUrl = Environment.GetEnvironmentVariable("PHONE_SERVER_URL");
if (!string.IsNullOrEmpty(serverUrl))
    App.InitializeAPIServiceUrl = serverUrl;

var activity = new MainActivity();
activity.PerformCreate(null);

// The person presses the phone's Back button: a line "back" on standard input. A line "resume": the
// person switches to another app and back (Android stops the activity, then restarts it).
new Thread(() =>
{
    while (Console.ReadLine() is string line)
        if (line.Trim() == "back")
            MainThread.BeginInvokeOnMainThread(() => ((IWindow)Microsoft.Maui.Controls.Application.Current.Windows[0]).BackButtonClicked());
        else if (line.Trim() == "resume")
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var window = (IWindow)Microsoft.Maui.Controls.Application.Current.Windows[0];
                window.Stopped();
                window.Resumed();
            });
}) { IsBackground = true }.Start();

Looper.Loop();
