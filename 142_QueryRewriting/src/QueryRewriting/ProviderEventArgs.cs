using System.Collections.Generic;

namespace QueryRewriting {
    /// <summary>
    /// Values by name: here the values a connection-string builder was given, under their names
    /// without spaces in lower case.
    /// </summary>
    internal sealed class ProviderEventArgs {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Adds the value, or replaces the one held under that name.
        /// </summary>
        public void Set(string key, object value) {
            values[key] = value;
        }

        public bool ContainsKey(string key) {
            return values.ContainsKey(key);
        }
    }
}
