using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// Table of named values that falls back to a parent table for keys it does not hold.
    /// </summary>
    public class ScopedTable : SyncHashtable<string, object> {
        private readonly ScopedTable parent;
        public ScopedTable(ScopedTable parent) {
            this.parent = parent;
        }

        /// <summary>
        /// Gets the value of a named property from this table or the nearest parent holding it.
        /// </summary>
        /// <param name="name">The name of the property to fetch. Should not equal null.</param>
        /// <returns>The value of the property; null if no table holds it.</returns>
        public object GetObject(string name) {
            ScopedTable scope = this.RemoveValue(name);
            object value;
            bool found = scope != null;
            if (!found) {
                value = null;
            } else {
                value = scope.GetValue(name);
            }
            return value;
        }

        /// <summary>
        /// Gets the nearest table, starting with this one, that holds the given name.
        /// </summary>
        /// <param name="name">The name to look for.</param>
        /// <returns>The table holding the name, or null if there is none.</returns>
        public new ScopedTable RemoveValue(string name) {
            for (ScopedTable scope = this; scope != null; scope = scope.parent) {
                if (scope.ContainsKey(name)) {
                    return scope;
                }
            }
            return null;
        }

        public ScopedTable GetRoot() {
            ScopedTable root = this;
            while (root.parent != null) {
                root = root.parent;
            }
            return root;
        }
    }
}
