// Stand-in for Android's android.content.pm.PackageManager (Mono.Android binding): GetPackageInfo answers for
// the app's own package only (see Context for where its name and versions come from).
using System;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        readonly Context _context;

        internal PackageManager(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// The flags are ignored here, while Android fills in the parts of PackageInfo that the
        /// flags ask for.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var package = AndroidPackage.Of(_context.PackageAssembly);
            if (packageName != package.Name)
                throw new NameNotFoundException(packageName);
            return new PackageInfo {
                PackageName = package.Name,
                VersionName = package.VersionName,
                LongVersionCode = package.VersionCode,
            };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string? name) : base(name)
            {
            }
        }
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
        Permissions = 4096,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string? PackageName { get; set; }
        public string? VersionName { get; set; }
        public long LongVersionCode { get; set; }

        [Obsolete("deprecated on Android: use LongVersionCode")]
        public int VersionCode
        {
            get => unchecked((int)LongVersionCode);
            set => LongVersionCode = value;
        }
    }
}
