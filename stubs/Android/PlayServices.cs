// Stands in for Google Play services (Android.Gms.*): availability on this phone, and the Task
// type its APIs and Firebase answer with, awaited through AsAsync.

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

    // A task whose work runs on another thread and completes later, as on Android.
    public class Task : Java.Lang.Object
    {
        internal readonly System.Threading.Tasks.Task<Java.Lang.Object> Work;

        public Task(System.Func<Java.Lang.Object> work) => Work = System.Threading.Tasks.Task.Run(work);

        // As on Android, listeners are called on the main thread once the task is complete.
        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            Work.ContinueWith(_ => Android.OS.Looper.MainLooper.Post(() => listener.OnComplete(this)));
            return this;
        }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static async System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) where TResult : Java.Lang.Object =>
            (TResult)await task.Work;
    }
}
