using System.Collections.Generic;

namespace BigQueryConnector {
    /// <summary>
    /// Connection settings by name: the values a user gave a connection builder, and the settings
    /// a provider writes out.
    /// </summary>
    internal class ConnectionProperties : Dictionary<string, object> {
        /// <summary>
        /// Sets the value under the name, replacing one already there.
        /// </summary>
        public void Set(string name, object value) {
            this[name] = value;
        }

        /// <summary>
        /// Sets the text under the name, replacing one already there.
        /// </summary>
        public void h(string name, string value) {
            this[name] = value;
        }
    }
}
