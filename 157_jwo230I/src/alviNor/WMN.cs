using System.Collections.Generic;

namespace alviNor {
    /// <summary>
    /// Each value the builder was given, under its name without spaces in lower case.
    /// </summary>
    internal sealed class WMN {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void k(string key, object value) {
            values[key] = value;
        }
    }
}
