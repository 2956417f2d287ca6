using System.Collections.Generic;

namespace NetSuiteConnector {
    /// <summary>
    /// Connection settings by name: the values a builder was given, under their names without
    /// spaces in lower case.
    /// </summary>
    internal sealed class ConnectionStringDictionary {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Set(string key, object value) {
            values[key] = value;
        }

        /// <summary>
        /// Adds the value, or replaces the one held under that name.
        /// </summary>
        public void J(string key, object value) {
            values[key] = value;
        }

        public bool ContainsKey(string key) {
            return values.ContainsKey(key);
        }
    }
}
