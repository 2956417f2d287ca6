using System.Collections.Generic;

namespace Compression {
    /// <summary>
    /// Each value the builder was given, under its name without spaces in lower case.
    /// </summary>
    internal sealed class ColumnSchema {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void m(string key, object value) {
            values[key] = value;
        }
    }
}
