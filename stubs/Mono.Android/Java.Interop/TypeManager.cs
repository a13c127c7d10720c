// Stand-in for Mono.Android's Java.Interop.TypeManager: maps JNI class names to managed types and back.
// Bound assemblies register their packages through their generated Java.Interop.__TypeRegistrations;
// as on a device, the runtime calls each loaded assembly's RegisterPackages before its first lookup.
// Classes of this assembly map through their [Register] names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Java.Interop
{
    public static class TypeManager
    {
        static readonly object _lock = new object();
        static readonly Dictionary<string, List<Converter<string, Type>>> _packages = new Dictionary<string, List<Converter<string, Type>>>(StringComparer.Ordinal);
        static readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();
        static Dictionary<string, Type>? _ownTypes;

        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            if (packages == null)
                throw new ArgumentNullException(nameof(packages));
            if (lookups == null)
                throw new ArgumentNullException(nameof(lookups));
            if (packages.Length != lookups.Length)
                throw new ArgumentException("packages and lookups differ in length.", nameof(lookups));
            lock (_lock) {
                for (var n = 0; n < packages.Length; n++) {
                    if (!_packages.TryGetValue(packages[n], out var list))
                        _packages.Add(packages[n], list = new List<Converter<string, Type>>());
                    if (!list.Any(l => l.Method == lookups[n].Method && l.Target == lookups[n].Target))
                        list.Add(lookups[n]);
                }
            }
        }

        /// <summary>Binary search of sorted "java/Name:Managed.Name" entries; the managed name, or null when unmapped.</summary>
        public static string? LookupTypeMapping(string[] mappings, string javaType)
        {
            if (mappings == null)
                throw new ArgumentNullException(nameof(mappings));
            int low = 0, high = mappings.Length - 1;
            while (low <= high) {
                var mid = low + (high - low) / 2;
                var entry = mappings[mid];
                var colon = entry.IndexOf(':');
                var compare = string.CompareOrdinal(entry.Substring(0, colon), javaType);
                if (compare == 0)
                    return entry.Substring(colon + 1);
                if (compare < 0)
                    low = mid + 1;
                else
                    high = mid - 1;
            }
            return null;
        }

        /// <summary>The managed type bound to a JNI class name ("com/example/Name"), or null when none is.</summary>
        public static Type? GetJavaToManagedType(string className)
        {
            if (string.IsNullOrEmpty(className))
                return null;
            RegisterLoadedAssemblies();
            var slash = className.LastIndexOf('/');
            var package = slash < 0 ? "" : className.Substring(0, slash);
            Converter<string, Type>[] lookups;
            lock (_lock)
                lookups = _packages.TryGetValue(package, out var list) ? list.ToArray() : Array.Empty<Converter<string, Type>>();
            foreach (var lookup in lookups) {
                var type = lookup(className);
                if (type != null)
                    return type;
            }
            return OwnTypes().TryGetValue(className, out var own) ? own : null;
        }

        /// <summary>The JNI class name of a managed type: its [Register] name, else one made from its namespace and name.</summary>
        public static string GetJniTypeName(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            var register = type.GetCustomAttribute<RegisterAttribute>(false);
            if (register != null)
                return register.Name.Replace('.', '/');
            // Types without [Register] get their lowercased namespace as the Java package here,
            // while the Android build by default gives such types a crc64-hashed package name.
            var ns = string.IsNullOrEmpty(type.Namespace) ? "" : type.Namespace.ToLowerInvariant().Replace('.', '/') + "/";
            return ns + type.Name.Replace('+', '_');
        }

        static void RegisterLoadedAssemblies()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                lock (_lock) {
                    if (!_scanned.Add(assembly))
                        continue;
                }
                if (assembly.IsDynamic)
                    continue;
                var registrations = assembly.GetType("Java.Interop.__TypeRegistrations", false);
                registrations?.GetMethod("RegisterPackages", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, Type.EmptyTypes, null)
                    ?.Invoke(null, null);
            }
        }

        static Dictionary<string, Type> OwnTypes()
        {
            lock (_lock) {
                if (_ownTypes == null) {
                    _ownTypes = new Dictionary<string, Type>(StringComparer.Ordinal);
                    foreach (var type in typeof(TypeManager).Assembly.GetTypes()) {
                        var register = type.GetCustomAttribute<RegisterAttribute>(false);
                        if (register != null && !type.IsInterface)
                            _ownTypes[register.Name] = type;
                    }
                }
                return _ownTypes;
            }
        }
    }
}
