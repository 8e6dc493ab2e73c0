// Stand-in for Prism (Prism.Core parameters): small working replacement written from this project's callers.
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Prism.Common
{
    /// <summary>Ordered key/value pairs, also read from a "?a=1&amp;b=2" query; values are converted on read.</summary>
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object?>>
    {
        private readonly List<KeyValuePair<string, object?>> _entries = new();

        protected ParametersBase() { }

        protected ParametersBase(string query)
        {
            foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                Add(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty);
            }
        }

        public int Count => _entries.Count;
        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        public void Add(string key, object? value) => _entries.Add(new(key, value));
        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public T GetValue<T>(string key) => TryGetValue<T>(key, out var value) ? value : default!;

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key != key) continue;
                value = Convert<T>(entry.Value);
                return true;
            }
            value = default!;
            return false;
        }

        private static T Convert<T>(object? value)
        {
            if (value is null) return default!;
            if (value is T typed) return typed;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (value is string text) return (T)TypeDescriptor.GetConverter(target).ConvertFromInvariantString(text)!;
            return (T)System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        public IEnumerator<KeyValuePair<string, object?>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _entries.Count == 0 ? string.Empty
            : "?" + string.Join("&", _entries.Select(e => $"{Uri.EscapeDataString(e.Key)}={Uri.EscapeDataString(System.Convert.ToString(e.Value, CultureInfo.InvariantCulture) ?? string.Empty)}"));
    }
}
