// Stand-in for Mono.Android's Android.Runtime.JNIEnv (no JVM here). It does not imitate Java: it keeps a
// plain table of the handles it hands out (classes, objects, strings, method ids) and records every Java
// call made through it (class, method name, signature, arguments read back by the signature) in Calls.
// A call returning an object hands out a new object of the class its signature returns, which carries no
// state; a call returning a string hands out a Java string with no text (GetString gives null).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Android.Runtime
{
    public static class JNIEnv
    {
        static readonly object _lock = new object();
        static readonly Dictionary<IntPtr, JniEntry> _handles = new Dictionary<IntPtr, JniEntry>();
        static readonly Dictionary<string, IntPtr> _classes = new Dictionary<string, IntPtr>(StringComparer.Ordinal);
        static readonly Dictionary<(IntPtr, string, string, bool), IntPtr> _methods = new Dictionary<(IntPtr, string, string, bool), IntPtr>();
        static readonly Dictionary<IntPtr, WeakReference<IJavaObject>> _peers = new Dictionary<IntPtr, WeakReference<IJavaObject>>();
        static readonly List<JniCall> _calls = new List<JniCall>();
        static long _lastHandle;

        /// <summary>The Java calls made through JNIEnv so far, oldest first.</summary>
        public static IReadOnlyList<JniCall> Calls
        {
            get { lock (_lock) return _calls.ToArray(); }
        }

        public static void ClearCalls()
        {
            lock (_lock)
                _calls.Clear();
        }

        /// <summary>The JNI class name of the object, string or class behind a handle, or null for an unknown handle.</summary>
        public static string? GetClassNameOf(IntPtr handle)
        {
            lock (_lock)
                return _handles.TryGetValue(handle, out var entry) ? entry.ClassName : null;
        }

        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle != IntPtr.Zero)
                return cachedJniClassHandle;
            cachedJniClassHandle = FindClass(classname);
            return cachedJniClassHandle;
        }

        static IntPtr FindClass(string classname)
        {
            if (string.IsNullOrEmpty(classname))
                throw new ArgumentNullException(nameof(classname));
            var name = classname.Replace('.', '/');
            lock (_lock) {
                // Any class name gets a handle here, one per name, while JNI's FindClass fails
                // with NoClassDefFoundError for a class that does not exist.
                if (!_classes.TryGetValue(name, out var handle)) {
                    handle = Add(new JniEntry(JniEntryKind.Class, name) { Origin = name, IsLocal = false });
                    _classes.Add(name, handle);
                }
                return handle;
            }
        }

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
        {
            return GetMethod(kls, name, signature, false);
        }

        public static IntPtr GetStaticMethodID(IntPtr jclass, string name, string sig)
        {
            return GetMethod(jclass, name, sig, true);
        }

        static IntPtr GetMethod(IntPtr kls, string name, string signature, bool isStatic)
        {
            lock (_lock) {
                var cls = Entry(kls, JniEntryKind.Class, "class");
                // The signature is only parsed, so bad syntax is rejected, but no method is looked
                // up. Any name and signature on any class gets an id, while JNI's GetMethodID
                // fails with NoSuchMethodError.
                JniSignature.ParametersOf(signature);
                var key = (kls, name, signature, isStatic);
                if (!_methods.TryGetValue(key, out var id)) {
                    id = Add(new JniEntry(isStatic ? JniEntryKind.StaticMethod : JniEntryKind.Method, cls.ClassName) {
                        MethodName = name,
                        Signature = signature,
                        IsLocal = false,
                    });
                    _methods.Add(key, id);
                }
                return id;
            }
        }

        public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, params JValue[] args)
        {
            var jclass = FindClass(Java.Interop.TypeManager.GetJniTypeName(type));
            return StartCreateInstance(jclass, GetMethodID(jclass, "<init>", jniCtorSignature), args);
        }

        public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr ctorId, params JValue[] args)
        {
            lock (_lock) {
                var cls = Entry(jclass, JniEntryKind.Class, "class");
                var ctor = Entry(ctorId, JniEntryKind.Method, "constructor id");
                var arguments = ReadArguments(ctor.Signature!, args ?? Array.Empty<JValue>());
                return Add(new JniEntry(JniEntryKind.Object, cls.ClassName) {
                    Origin = "new " + cls.ClassName + "(" + FormatArguments(arguments) + ")",
                });
            }
        }

        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, params JValue[] args)
        {
            string className;
            lock (_lock)
                className = Entry(instance, JniEntryKind.Object, "object").ClassName;
            var jclass = FindClass(className);
            FinishCreateInstance(instance, jclass, GetMethodID(jclass, "<init>", jniCtorSignature), args);
        }

        public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr ctorId, params JValue[] args)
        {
            lock (_lock) {
                Entry(instance, JniEntryKind.Object, "object");
                Entry(jclass, JniEntryKind.Class, "class");
                var ctor = Entry(ctorId, JniEntryKind.Method, "constructor id");
                Record("NewObject", instance, ctor, ReadArguments(ctor.Signature!, args ?? Array.Empty<JValue>()), IntPtr.Zero);
            }
        }

        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod)
        {
            return Call("CallObjectMethod", jobject, IntPtr.Zero, jmethod, Array.Empty<JValue>(), false);
        }

        public static unsafe IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            return Call("CallObjectMethod", jobject, IntPtr.Zero, jmethod, Copy(jmethod, parms), false);
        }

        public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod)
        {
            return Call("CallNonvirtualObjectMethod", jobject, jclass, jmethod, Array.Empty<JValue>(), false);
        }

        public static unsafe IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            return Call("CallNonvirtualObjectMethod", jobject, jclass, jmethod, Copy(jmethod, parms), false);
        }

        public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod)
        {
            return Call("CallStaticObjectMethod", IntPtr.Zero, jclass, jmethod, Array.Empty<JValue>(), true);
        }

        public static unsafe IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            return Call("CallStaticObjectMethod", IntPtr.Zero, jclass, jmethod, Copy(jmethod, parms), true);
        }

        public static unsafe void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            Call("CallVoidMethod", jobject, IntPtr.Zero, jmethod, Copy(jmethod, parms), false);
        }

        public static unsafe void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            Call("CallNonvirtualVoidMethod", jobject, jclass, jmethod, Copy(jmethod, parms), false);
        }

        public static void DeleteLocalRef(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return;
            lock (_lock) {
                // Only a local handle with no registered peer is dropped. Class and method
                // handles, handles a peer took over and any handle with a peer stay live, while in
                // JNI deleting a local reference always invalidates it.
                if (_handles.TryGetValue(handle, out var entry) && entry.IsLocal && !_peers.ContainsKey(handle))
                    _handles.Remove(handle);
            }
        }

        public static string? GetString(IntPtr value, JniHandleOwnership transfer)
        {
            if (value == IntPtr.Zero)
                return null;
            string? text;
            lock (_lock) {
                var entry = Entry(value, JniEntryKind.Object, "string");
                if (entry.ClassName != JniSignature.StringClass)
                    throw new InvalidCastException($"#{value} is a {entry.ClassName}, not a java/lang/String.");
                text = entry.Text;
            }
            if (transfer == JniHandleOwnership.TransferLocalRef)
                DeleteLocalRef(value);
            return text;
        }

        public static IntPtr NewString(string? text)
        {
            if (text == null)
                return IntPtr.Zero;
            lock (_lock)
                return Add(new JniEntry(JniEntryKind.Object, JniSignature.StringClass) { Text = text, Origin = Quote(text) });
        }

        public static IntPtr ToLocalJniHandle(IJavaObject? value)
        {
            // Handles here name objects, not references, so the object's own handle serves as the new one.
            return value == null ? IntPtr.Zero : value.Handle;
        }

        internal static void RegisterPeer(IntPtr handle, IJavaObject peer, JniHandleOwnership transfer)
        {
            lock (_lock) {
                var entry = Entry(handle, JniEntryKind.Object, "object");
                if (transfer != JniHandleOwnership.DoNotTransfer)
                    entry.IsLocal = false;
                _peers[handle] = new WeakReference<IJavaObject>(peer);
            }
        }

        internal static IJavaObject? PeekPeer(IntPtr handle)
        {
            lock (_lock)
                return _peers.TryGetValue(handle, out var weak) && weak.TryGetTarget(out var peer) ? peer : null;
        }

        internal static string GetObjectClassName(IntPtr handle)
        {
            lock (_lock)
                return Entry(handle, JniEntryKind.Object, "object").ClassName;
        }

        static IntPtr Call(string function, IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue[] args, bool isStatic)
        {
            lock (_lock) {
                var method = Entry(jmethod, isStatic ? JniEntryKind.StaticMethod : JniEntryKind.Method, isStatic ? "static method id" : "method id");
                if (jclass != IntPtr.Zero)
                    Entry(jclass, JniEntryKind.Class, "class");
                if (!isStatic) {
                    if (jobject == IntPtr.Zero)
                        throw new NullReferenceException($"{method.ClassName}.{method.MethodName} called on a null Java object.");
                    Entry(jobject, JniEntryKind.Object, "object");
                }
                var arguments = ReadArguments(method.Signature!, args);
                var returnClass = JniSignature.ReturnClassOf(method.Signature!);
                var result = IntPtr.Zero;
                if (returnClass != null) {
                    var owner = isStatic ? method.ClassName : "#" + jobject;
                    result = Add(new JniEntry(JniEntryKind.Object, returnClass) {
                        Origin = owner + "." + method.MethodName + "(" + FormatArguments(arguments) + ")",
                    });
                }
                Record(function, jobject, method, arguments, result);
                return result;
            }
        }

        static unsafe JValue[] Copy(IntPtr jmethod, JValue* parms)
        {
            string signature;
            lock (_lock) {
                if (!_handles.TryGetValue(jmethod, out var method) || method.Signature == null)
                    throw new ArgumentException($"#{jmethod} is not a method id.", nameof(jmethod));
                signature = method.Signature;
            }
            var count = JniSignature.ParametersOf(signature).Count;
            if (count > 0 && parms == null)
                throw new ArgumentNullException(nameof(parms));
            var copy = new JValue[count];
            for (var n = 0; n < count; n++)
                copy[n] = parms[n];
            return copy;
        }

        static object?[] ReadArguments(string signature, JValue[] args)
        {
            var parameters = JniSignature.ParametersOf(signature);
            // JNI does not check the argument count, so a mismatch there is undefined behaviour,
            // while this stub throws ArgumentException.
            if (parameters.Count != args.Length)
                throw new ArgumentException($"{signature} takes {parameters.Count} argument(s); {args.Length} given.");
            var values = new object?[args.Length];
            for (var n = 0; n < args.Length; n++) {
                var value = args[n];
                values[n] = parameters[n][0] switch {
                    'Z' => value.z != 0,
                    'B' => value.b,
                    'C' => value.c,
                    'S' => value.s,
                    'I' => value.i,
                    'J' => value.j,
                    'F' => value.f,
                    'D' => value.d,
                    _ => ReadObject(value.l),
                };
            }
            return values;
        }

        static object? ReadObject(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            var entry = Entry(handle, JniEntryKind.Object, "object");
            if (entry.ClassName == JniSignature.StringClass && entry.Text != null)
                return entry.Text;
            return new JniObjectRef(handle, entry.ClassName, entry.Origin ?? entry.ClassName);
        }

        static void Record(string function, IntPtr instance, JniEntry method, object?[] arguments, IntPtr result)
        {
            _calls.Add(new JniCall(function, method.ClassName, method.MethodName!, method.Signature!, instance, arguments, result));
        }

        /// <summary>
        /// JNI does not validate handles this way. Here a zero handle, a deleted or never-issued
        /// handle, or one of another kind throws ArgumentException, where JNI's behaviour would be
        /// undefined.
        /// </summary>
        static JniEntry Entry(IntPtr handle, JniEntryKind kind, string what)
        {
            if (handle == IntPtr.Zero)
                throw new ArgumentException($"A null handle was passed where a {what} was expected.");
            if (!_handles.TryGetValue(handle, out var entry))
                throw new ArgumentException($"#{handle} is not a live handle (deleted, or never handed out).");
            if (entry.Kind != kind)
                throw new ArgumentException($"#{handle} is a {entry.Kind}, not a {what}.");
            return entry;
        }

        static IntPtr Add(JniEntry entry)
        {
            // Handles are issued as 1, 2, 3 and so on, and are never reused, unlike JNI
            // references, which are opaque values.
            var handle = new IntPtr(++_lastHandle);
            _handles.Add(handle, entry);
            return handle;
        }

        internal static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        internal static string FormatArguments(IEnumerable<object?> arguments)
        {
            return string.Join(", ", arguments.Select(FormatArgument));
        }

        static string FormatArgument(object? value)
        {
            return value switch {
                null => "null",
                string text => Quote(text),
                bool flag => flag ? "true" : "false",
                IFormattable number => number.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
                _ => value.ToString() ?? "",
            };
        }

        enum JniEntryKind
        {
            Class,
            Method,
            StaticMethod,
            Object,
        }

        sealed class JniEntry
        {
            public JniEntry(JniEntryKind kind, string className)
            {
                Kind = kind;
                ClassName = className;
            }

            public JniEntryKind Kind { get; }
            public string ClassName { get; }
            public string? MethodName { get; set; }
            public string? Signature { get; set; }
            public string? Text { get; set; }
            public string? Origin { get; set; }
            public bool IsLocal { get; set; } = true;
        }
    }

    /// <summary>One Java call recorded by JNIEnv: "NewObject" for a constructor, else the JNIEnv function used.</summary>
    public sealed class JniCall
    {
        public JniCall(string function, string className, string methodName, string signature, IntPtr instance, IReadOnlyList<object?> arguments, IntPtr result)
        {
            Function = function;
            ClassName = className;
            MethodName = methodName;
            Signature = signature;
            Instance = instance;
            Arguments = arguments;
            Result = result;
        }

        public string Function { get; }
        public string ClassName { get; }
        public string MethodName { get; }
        public string Signature { get; }
        /// <summary>The object called (zero for a static method).</summary>
        public IntPtr Instance { get; }
        /// <summary>Read back by the signature: bool, int... for primitives, the text for a Java string, a JniObjectRef for any other object, null for a Java null.</summary>
        public IReadOnlyList<object?> Arguments { get; }
        /// <summary>The object handed back (zero for void or a constructor).</summary>
        public IntPtr Result { get; }

        public override string ToString()
        {
            var target = Instance == IntPtr.Zero ? ClassName : ClassName + "#" + Instance;
            var text = new StringBuilder()
                .Append(Function).Append(' ').Append(target).Append('.').Append(MethodName)
                .Append('(').Append(JNIEnv.FormatArguments(Arguments)).Append(") ").Append(Signature);
            if (Result != IntPtr.Zero)
                text.Append(" -> #").Append(Result);
            return text.ToString();
        }
    }

    /// <summary>An object argument of a recorded call: its handle, class, and how it was made.</summary>
    public sealed class JniObjectRef
    {
        public JniObjectRef(IntPtr handle, string className, string origin)
        {
            Handle = handle;
            ClassName = className;
            Origin = origin;
        }

        public IntPtr Handle { get; }
        public string ClassName { get; }
        public string Origin { get; }

        public override string ToString()
        {
            return Origin + " #" + Handle;
        }
    }

    static class JniSignature
    {
        public const string StringClass = "java/lang/String";

        public static IReadOnlyList<string> ParametersOf(string signature)
        {
            if (string.IsNullOrEmpty(signature) || signature[0] != '(')
                throw new ArgumentException($"'{signature}' is not a JNI method signature.");
            var close = signature.IndexOf(')');
            if (close < 0)
                throw new ArgumentException($"'{signature}' is not a JNI method signature.");
            var parameters = new List<string>();
            var n = 1;
            while (n < close)
                parameters.Add(ReadType(signature, ref n));
            if (n != close)
                throw new ArgumentException($"'{signature}' is not a JNI method signature.");
            return parameters;
        }

        /// <summary>The class a method returns (arrays count as objects), or null for void and primitives.</summary>
        public static string? ReturnClassOf(string signature)
        {
            var n = signature.IndexOf(')') + 1;
            var type = ReadType(signature, ref n);
            if (type[0] == 'L')
                return type.Substring(1, type.Length - 2);
            return type[0] == '[' ? type : null;
        }

        static string ReadType(string signature, ref int n)
        {
            var start = n;
            while (n < signature.Length && signature[n] == '[')
                n++;
            if (n >= signature.Length)
                throw new ArgumentException($"'{signature}' is not a JNI method signature.");
            if (signature[n] == 'L') {
                var end = signature.IndexOf(';', n);
                if (end < 0)
                    throw new ArgumentException($"'{signature}' is not a JNI method signature.");
                n = end + 1;
            } else if ("ZBCSIJFDV".IndexOf(signature[n]) >= 0) {
                n++;
            } else {
                throw new ArgumentException($"'{signature}' is not a JNI method signature.");
            }
            return signature.Substring(start, n - start);
        }
    }
}
