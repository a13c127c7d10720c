// Stand-in for Android's android.os.Handler (Mono.Android binding): posts work to a Looper's thread, at once
// or after a delay.
using System;
using System.Threading;

namespace Android.OS
{
    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper)
        {
            Looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public Looper Looper { get; }

        public bool Post(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            Looper.Enqueue(action);
            // Always true; Android returns false once the looper is quitting.
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (delayMillis <= 0)
                return Post(action);
            Timer? timer = null;
            timer = new Timer(_ => {
                timer?.Dispose();
                Looper.Enqueue(action);
            });
            timer.Change(delayMillis, Timeout.Infinite);
            return true;
        }
    }
}
