// Stands in for Google Play services (Android.Gms.*): availability on this phone, and the Task
// type its APIs and Firebase answer with.
using System.Collections.Generic;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Android.Content.Context context) => ConnectionResult.Success;

        public bool IsUserResolvableError(int errorCode) => false;

        public string GetErrorString(int errorCode) => "UNKNOWN_ERROR_CODE(" + errorCode + ")";
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    // A task that has already completed with its result.
    public class Task : Java.Lang.Object
    {
        readonly Java.Lang.Object _result;

        public Task(Java.Lang.Object result) => _result = result;

        public Java.Lang.Object GetResult(Java.Lang.Class exceptionType) => _result;

        // As on Android, listeners are called on the main thread.
        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            Android.OS.Looper.MainLooper.Post(() => listener.OnComplete(this));
            return this;
        }
    }
}
