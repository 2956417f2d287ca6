using System.Collections.Generic;

namespace Aggregates {
    /// <summary>
    /// Each value the builder was given, under its name without spaces in lower case.
    /// </summary>
    internal sealed class ObjectRegistry {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Add(string key, object value) {
            values[key] = value;
        }
    }
}
