// Stands in for MAUI's Android platform: MauiApplication and MauiAppCompatActivity start the app as
// MAUI does on a phone, the Android lifecycle hooks, and Platform.OnRequestPermissionsResult.
using System;
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        public IServiceProvider Services { get; protected set; }

        public IApplication Application { get; protected set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            IPlatformApplication.Current = this;
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : Android.App.Activity
    {
        // How the person answers an alert with two buttons: accept, unless PHONE_ALERT_ANSWER=cancel.
        // Tests may set their own answer.
        public static Func<Controls.Internals.AlertArguments, bool> AnswerAlert { get; set; }
            = alert => Environment.GetEnvironmentVariable("PHONE_ALERT_ANSWER") != "cancel";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var platform = IPlatformApplication.Current;
            foreach (var onCreate in platform.Services.GetRequiredService<ILifecycleEventService>().GetEventDelegates<AndroidLifecycle.OnCreate>(nameof(AndroidLifecycle.OnCreate)))
                onCreate(this, savedInstanceState);

            var context = new MauiContext(new PhoneServices(platform.Services));
            var window = platform.Application.CreateWindow(new ActivationState(context));
            PhoneScreen.Show(window, context);
            window.Created();
        }
    }
}

namespace Microsoft.Maui.LifecycleEvents
{
    public static class AndroidLifecycle
    {
        public delegate void OnCreate(Android.App.Activity activity, Bundle savedInstanceState);
    }

    public interface IAndroidLifecycleBuilder : ILifecycleBuilder
    {
    }

    public static class AndroidLifecycleExtensions
    {
        public static ILifecycleBuilder AddAndroid(this ILifecycleBuilder builder, Action<IAndroidLifecycleBuilder> configureDelegate)
        {
            configureDelegate?.Invoke(new AndroidLifecycleBuilder(builder));
            return builder;
        }

        public static IAndroidLifecycleBuilder OnCreate(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnCreate del)
        {
            lifecycle.AddEvent(nameof(AndroidLifecycle.OnCreate), del);
            return lifecycle;
        }

        sealed class AndroidLifecycleBuilder : IAndroidLifecycleBuilder
        {
            readonly ILifecycleBuilder _builder;

            public AndroidLifecycleBuilder(ILifecycleBuilder builder) => _builder = builder;

            public void AddEvent<TDelegate>(string eventName, TDelegate action) where TDelegate : Delegate
                => _builder.AddEvent(eventName, action);
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class PlatformAndroidExtensions
    {
        extension(Platform)
        {
            // Essentials' permission requests are not used by the app; nothing waits for this answer.
            public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
            {
            }
        }
    }
}
