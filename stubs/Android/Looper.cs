// Stands in for Android's main looper (Android.OS.Looper): the main thread's message queue, which
// the app's UI work, awaits and MAUI's dispatcher run on.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread = Thread.CurrentThread;

        public static Looper MainLooper { get; private set; }

        internal Thread Thread => _thread;

        internal bool IsCurrentThread => Thread.CurrentThread == _thread;

        // Makes the calling thread the main thread; awaits on it come back through the queue.
        public static void PrepareMainLooper()
        {
            MainLooper = new Looper();
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(MainLooper));
        }

        // Runs the main queue until Quit. An exception escaping a message ends the loop, as it ends the app.
        public static void Loop()
        {
            foreach (var message in MainLooper._queue.GetConsumingEnumerable())
            {
                try
                {
                    message();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("FATAL EXCEPTION: main\n" + ex);
                    throw;
                }
            }
        }

        public void Quit() => _queue.CompleteAdding();

        // As on Android, a message sent to a looper that has quit is dropped.
        internal void Post(Action message)
        {
            try
            {
                _queue.Add(message);
            }
            catch (InvalidOperationException)
            {
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper) => _looper = looper;

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                _looper.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
