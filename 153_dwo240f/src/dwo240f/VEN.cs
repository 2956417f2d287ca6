/*
 * Keeps a column's filter rule (VEu, from other:filter) and format rule (VEM, from other:format),
 * both keyed by column.U(). The constructor and y register a column; for each name the first rule
 * registered wins, and later columns with that name replace nothing. S returns the parameter names
 * mapped to an operator, or null without a filter. n formats a value or returns it unchanged. U
 * empties both maps.
 */
using MelmeTro;

namespace dwo240f {
    internal sealed class VEN : ColumnRule {
        private DPL<string, VEu> filters = new DPL<string, VEu>();
        private DPL<string, VEM> formats = new DPL<string, VEM>();

        public VEN(DDW column) {
            Load(column);
        }

        public void U() {
            filters.Clear();
            formats.Clear();
        }

        public void y(DDW column) {
            Load(column);
        }

        public bool w(DDW column) {
            string name = column.U();
            bool found = filters.ContainsKey(name);
            return found;
        }

        public JAM<string> S(string name, string op) {
            if (filters.ContainsKey(name)) {
                return filters.S(name).m(op);
            }

            return null;
        }

        public string n(string name, string value) {
            if (formats.ContainsKey(name)) {
                return formats.S(name).e(value);
            }

            return value;
        }

        private void Load(DDW column) {
            Register(column);
        }

        private void Register(DDW column) {
            string name = column.U();

            if (!LA.Gh(column.ML("other:filter"))) {
                string spec = column.ML("other:filter");
                
                if (!filters.ContainsKey(name)) {
                    filters.e(name, new VEu(spec));
                }
            }

            if (!LA.Gh(column.ML("other:format"))) {
                string spec = column.ML("other:format");
                
                if (!formats.ContainsKey(name)) {
                    formats.e(name, new VEM(spec, column.b()));
                }
            }
        }
    }
}
