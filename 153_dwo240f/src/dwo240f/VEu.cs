/*
 * Parses an other:filter specification into query parameter names and the operators each accepts,
 * and answers which names accept a given operator through JqD.t. Entries are separated by ';' and
 * take the form name or name:ops, with ops a comma list; an entry without ':' accepts only '='.
 * For q:<,<=;id, q maps to < and <= and id maps to =. A name listed twice throws.
 */
using System;
using MelmeTro;

namespace dwo240f {
    internal sealed class VEu : ColumnRule {
        private DPL<string, string[]> operations = new DPL<string, string[]>();

        internal VEu(string filter) {
            string spec = filter;
            string[] entries = spec.Split(';');
            
            for (int index = 0; index < entries.Length; index++) {
                string[] parts = entries[index].Split(':');
                string[] ops;
                
                // Only the part after the first ':' is used, and a trailing ';' yields an entry
                // with an empty name mapped to '='.
                if (parts.Length == 1 || (parts.Length == 2 && LA.Gh(parts[1]))) {
                    ops = new string[] { "=" };
                } else {
                    ops = parts[1].Split(',');
                }

                if (operations.ContainsKey(parts[0])) {
                    throw new MelmeTro.RSBException("HttpadoUtils", "other:filter must contain a single instance of a query parameter name. If multiple operations map to that name, separate them by commas. e.g other:filter=\"param:<,<=\"");
                }

                operations.e(parts[0], ops);
            }
        }

        public JAM<string> m(string op) {
            JAM<string> names = new JAM<string>();

            foreach (string item in operations.b()) {
                string[] ops = operations.S(item);
                
                for (int i = 0; i < ops.Length; i++) {
                    string candidate = ops[i];
                    
                    if (JqD.t(candidate, op)) {
                        names.Add(item);
                    }
                }
            }

            JAM<string> result = names;
            return result;
        }
    }
}
