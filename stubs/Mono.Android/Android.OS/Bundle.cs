// Stand-in for Android's android.os.Bundle (Mono.Android binding): a map of named values, as an activity's
// saved state or an intent's extras. Only the typed getters and putters the head uses.
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object?> _values;

        public Bundle()
        {
            _values = new Dictionary<string, object?>();
        }

        public Bundle(Bundle? bundle)
        {
            _values = bundle == null ? new Dictionary<string, object?>() : new Dictionary<string, object?>(bundle._values);
        }

        public bool IsEmpty => _values.Count == 0;

        public int Size() => _values.Count;

        public bool ContainsKey(string? key) => key != null && _values.ContainsKey(key);

        public ICollection<string> KeySet() => new List<string>(_values.Keys);

        public void Remove(string? key)
        {
            if (key != null)
                _values.Remove(key);
        }

        public void PutString(string? key, string? value) => Put(key, value);
        public void PutBoolean(string? key, bool value) => Put(key, value);
        public void PutInt(string? key, int value) => Put(key, value);
        public void PutLong(string? key, long value) => Put(key, value);

        public string? GetString(string? key) => Get<string?>(key, null);
        public string? GetString(string? key, string? defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string? key) => Get(key, false);
        public bool GetBoolean(string? key, bool defaultValue) => Get(key, defaultValue);
        public int GetInt(string? key) => Get(key, 0);
        public int GetInt(string? key, int defaultValue) => Get(key, defaultValue);
        public long GetLong(string? key) => Get(key, 0L);
        public long GetLong(string? key, long defaultValue) => Get(key, defaultValue);

        void Put(string? key, object? value)
        {
            _values[key ?? ""] = value;
        }

        // As on Android, a value of another type under the key gives the default.
        T Get<T>(string? key, T defaultValue)
        {
            return _values.TryGetValue(key ?? "", out var value) && value is T typed ? typed : defaultValue;
        }
    }
}
