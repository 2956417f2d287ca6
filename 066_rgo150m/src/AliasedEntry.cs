/*
 * Holds a name and value pair plus an optional alias collection that is created only when the
 * first alias is added, and reports whether a given string matches a stored alias.
 */
namespace rgo150m {
    internal sealed class AliasedEntry {

        protected internal string name;
        protected internal string value;
        protected internal TYv aliases;

        public AliasedEntry() : this("", "") {
        }

        public AliasedEntry(string name, string value) {
            this.name = name;
            this.value = value;
        }

        public string GetName() {
            string result = name;
            return result;
        }

        public string GetValue() {
            string result = this.value;
            return result;
        }

        public void AddAlias(string alias) {
            bool hasAliases = !(aliases == null);
            // The alias collection stays null until the first AddAlias call, so HasAlias has to
            // treat null as having no aliases.
            if (!hasAliases) {
                aliases = new TYv();
            }
            aliases.Add(alias);
        }

        public bool HasAlias(string alias) {
            if (aliases == null || alias == null) {
                return false;
            }
            for (int index = 0; index < aliases.u(); index++) {
                string candidate = (string)aliases.o(index);
                // Null entries are skipped before the comparison.
                if (candidate != null && Tup.G(alias, candidate)) {
                    return true;
                }
            }
            return false;
        }
    }
}
