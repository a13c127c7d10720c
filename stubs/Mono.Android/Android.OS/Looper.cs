// Stand-in for Android's android.os.Looper (Mono.Android binding): the message loop of a thread. The main
// looper runs on one dedicated thread, named "main", started on first use; work posted to it runs there one
// item at a time in the order posted, with a SynchronizationContext that brings awaits back to that thread.
// An exception that escapes posted work is written to stderr and the loop goes on.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        static readonly object _lock = new object();
        static Looper? _mainLooper;
        [ThreadStatic] static Looper? _myLooper;

        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;

        Looper(string name)
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = name };
            _thread.Start();
        }

        public static Looper MainLooper
        {
            get
            {
                lock (_lock)
                    return _mainLooper ??= new Looper("main");
            }
        }

        public static Looper? MyLooper()
        {
            return _myLooper;
        }

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        internal void Enqueue(Action action)
        {
            _queue.Add(action);
        }

        void Loop()
        {
            _myLooper = this;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in _queue.GetConsumingEnumerable()) {
                try {
                    action();
                } catch (Exception ex) {
                    Console.Error.WriteLine($"[{_thread.Name}] unhandled exception: {ex}");
                }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object? state)
            {
                _looper.Enqueue(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object? state)
            {
                if (_looper.IsCurrentThread) {
                    d(state);
                    return;
                }
                Exception? error = null;
                using (var done = new ManualResetEventSlim()) {
                    _looper.Enqueue(() => {
                        try {
                            d(state);
                        } catch (Exception ex) {
                            error = ex;
                        } finally {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
                if (error != null)
                    throw error;
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
