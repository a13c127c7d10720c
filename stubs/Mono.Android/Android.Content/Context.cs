// Stand-in for Android's android.content.Context (Mono.Android binding). The package a context belongs to is
// the .NET assembly of the app (the one holding the activity): its name, version name and version code come
// from that assembly's [AssemblyMetadata] "ApplicationId", "ApplicationDisplayVersion" and "ApplicationVersion"
// (the csproj properties of those names can emit them), else from the assembly's name and version.
// FilesDir is $ZENLANOR_DATA_DIR if set, else LocalApplicationData/ZenlaNor; it is looked up on each read.
using System;
using System.Linq;
using System.Reflection;
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        PackageManager? _packageManager;

        internal abstract Assembly PackageAssembly { get; }

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => AndroidPackage.Of(PackageAssembly).Name;

        public virtual PackageManager PackageManager => _packageManager ??= new PackageManager(this);

        public virtual Java.IO.File FilesDir
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("ZENLANOR_DATA_DIR");
                if (string.IsNullOrWhiteSpace(folder))
                    folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ZenlaNor");
                System.IO.Directory.CreateDirectory(folder);
                return new Java.IO.File(folder);
            }
        }
    }

    sealed class AndroidPackage
    {
        AndroidPackage(string name, string versionName, long versionCode)
        {
            Name = name;
            VersionName = versionName;
            VersionCode = versionCode;
        }

        public string Name { get; }
        public string VersionName { get; }
        public long VersionCode { get; }

        public static AndroidPackage Of(Assembly assembly)
        {
            var metadata = assembly.GetCustomAttributes<AssemblyMetadataAttribute>().ToDictionary(a => a.Key, a => a.Value, StringComparer.Ordinal);
            var name = metadata.TryGetValue("ApplicationId", out var id) && !string.IsNullOrEmpty(id)
                ? id
                : (assembly.GetName().Name ?? "app").ToLowerInvariant();
            var versionName = metadata.TryGetValue("ApplicationDisplayVersion", out var display) && !string.IsNullOrEmpty(display)
                ? display
                : assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0]
                    ?? assembly.GetName().Version?.ToString(3) ?? "1.0";
            var versionCode = metadata.TryGetValue("ApplicationVersion", out var code) && long.TryParse(code, out var parsed) ? parsed : 1L;
            return new AndroidPackage(name, versionName, versionCode);
        }
    }
}
