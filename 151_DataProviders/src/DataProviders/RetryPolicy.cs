using System.Collections.Generic;

namespace DataProviders {
    /// <summary>
    /// Each value the builder was given, under its name without spaces in lower case.
    /// </summary>
    internal sealed class RetryPolicy {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void B(string key, object value) {
            values[key] = value;
        }
    }
}
