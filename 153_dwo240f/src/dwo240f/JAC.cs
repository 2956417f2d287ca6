using System.Collections.Generic;

namespace dwo240f {
    /// <summary>
    /// Each value the builder was given, under its name without spaces in lower case.
    /// </summary>
    internal sealed class JAC {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void j(string key, object value) {
            values[key] = value;
        }
    }
}
