// Stand-in for Android's android.app.Application (Mono.Android binding). Application.Context is the
// application of the first activity made (its package is that activity's assembly), else one for the
// entry assembly.
using System.Reflection;
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        static readonly object _lock = new object();
        static Application? _current;

        readonly Assembly _assembly;

        Application(Assembly assembly)
        {
            _assembly = assembly;
        }

        public static Context Context
        {
            get
            {
                lock (_lock)
                    return _current ??= new Application(Assembly.GetEntryAssembly() ?? typeof(Application).Assembly);
            }
        }

        public override Context ApplicationContext => this;

        internal override Assembly PackageAssembly => _assembly;

        internal static Application For(Activity activity)
        {
            lock (_lock)
                return _current ??= new Application(activity.GetType().Assembly);
        }
    }
}
