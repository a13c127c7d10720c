// Stand-in helper (not in Xamarin.Forms): lets a host or a test run code on Android's main thread, where pages
// live, and wait for it. Device.BeginInvokeOnMainThread posts to the same thread.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public static class MainThread
    {
        public static bool IsMainThread => Looper.MainLooper.IsCurrentThread;

        /// <summary>Runs the action on the main thread and waits for it; inline when already there.</summary>
        public static void Invoke(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            Invoke<object?>(() => {
                action();
                return null;
            });
        }

        /// <summary>Runs the function on the main thread and waits for its result; inline when already there.</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (func == null)
                throw new ArgumentNullException(nameof(func));
            if (IsMainThread)
                return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            new Handler(Looper.MainLooper).Post(() => {
                try {
                    done.SetResult(func());
                } catch (Exception ex) {
                    done.SetException(ex);
                }
            });
            return Wait(done.Task, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Starts the work on the main thread (its awaits come back there) and waits until its task ends.</summary>
        public static void Run(Func<Task> work, TimeSpan? timeout = null)
        {
            Run<object?>(async () => {
                await work().ConfigureAwait(true);
                return null;
            }, timeout);
        }

        public static T Run<T>(Func<Task<T>> work, TimeSpan? timeout = null)
        {
            if (IsMainThread)
                throw new InvalidOperationException("MainThread.Run would block the main thread it waits on; await RunAsync there instead.");
            return Wait(RunAsync(work), timeout ?? Timeout.InfiniteTimeSpan);
        }

        public static Task RunAsync(Func<Task> work)
        {
            return RunAsync<object?>(async () => {
                await work().ConfigureAwait(true);
                return null;
            });
        }

        public static Task<T> RunAsync<T>(Func<Task<T>> work)
        {
            if (work == null)
                throw new ArgumentNullException(nameof(work));
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            new Handler(Looper.MainLooper).Post(async () => {
                try {
                    done.SetResult(await work().ConfigureAwait(true));
                } catch (Exception ex) {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }

        static T Wait<T>(Task<T> task, TimeSpan timeout)
        {
            try {
                if (!task.Wait(timeout))
                    throw new TimeoutException($"The main thread did not finish the work within {timeout}.");
            } catch (AggregateException ex) when (ex.InnerExceptions.Count == 1) {
                ExceptionDispatchInfo.Capture(ex.InnerException!).Throw();
            }
            return task.Result;
        }
    }
}
