// Stands in for Android starting the app: it creates the application and the main activity, calls
// their OnCreate and runs the main thread's queue. The phone prints what the app shows.
using System;
using Android.OS;
using Android.Runtime;
using talreZa.Commerce.App;

var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
application.OnCreate();

var activity = new MainActivity();
activity.PerformCreate(null);

Looper.Loop();
