using System.Collections.Generic;

namespace fendavel {
    /// <summary>
    /// Each value the builder was given, under its name without spaces in lower case.
    /// </summary>
    internal sealed class Rhv {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void k(string key, object value) {
            values[key] = value;
        }
    }
}
