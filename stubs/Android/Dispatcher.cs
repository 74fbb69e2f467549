// Stands in for MAUI's Android dispatcher: every dispatch runs on the main looper.
using System;
using System.Threading;
using Microsoft.Maui.Dispatching;

namespace Microsoft.Maui
{
    sealed class PhoneDispatcherProvider : IDispatcherProvider
    {
        readonly PhoneDispatcher _dispatcher;

        public PhoneDispatcherProvider(Android.OS.Looper looper) => _dispatcher = new PhoneDispatcher(looper);

        public IDispatcher GetForCurrentThread() => _dispatcher;
    }

    sealed class PhoneDispatcher : IDispatcher
    {
        readonly Android.OS.Looper _looper;

        public PhoneDispatcher(Android.OS.Looper looper) => _looper = looper;

        public bool IsDispatchRequired => !_looper.IsCurrentThread;

        public bool Dispatch(Action action)
        {
            _looper.Post(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            System.Threading.Tasks.Task.Delay(delay).ContinueWith(_ => _looper.Post(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new PhoneDispatcherTimer(_looper);
    }

    sealed class PhoneDispatcherTimer : IDispatcherTimer
    {
        readonly Android.OS.Looper _looper;
        Timer _timer;

        public PhoneDispatcherTimer(Android.OS.Looper looper) => _looper = looper;

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning => _timer != null;

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            _timer = new Timer(_ => _looper.Post(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        void OnTick()
        {
            if (!IsRunning)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
