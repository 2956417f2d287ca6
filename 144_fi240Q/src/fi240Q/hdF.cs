using System.Collections.Generic;

namespace fi240Q {
    /// <summary>
    /// Each value the builder was given, under its name without spaces in lower case.
    /// </summary>
    internal sealed class hdF {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void L(string key, object value) {
            values[key] = value;
        }
    }
}
