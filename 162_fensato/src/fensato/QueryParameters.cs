/*
 * Collects named, typed parameter values in three parallel lists that Add keeps in step, so index
 * i of GetNames, GetValues and GetTypes describes the same parameter, matching the arrays
 * QueryRequest.SetParameters takes.
 */
using fensato;

namespace fensato {
    internal sealed class QueryParameters {
        private readonly VJI<string> names = new VJI<string>();
        private readonly VJI<object> values = new VJI<object>();
        private readonly VJI<int> types = new VJI<int>();
        public QueryParameters() {
        }
        public void Add(string name, object value, int type) {
            names.Add(name);
            values.Add(value);
            types.Add(type);
        }
        public string[] GetNames() {
            return names.P();
        }
        public object[] GetValues() {
            return values.P();
        }
        public int[] GetTypes() {
            return types.P();
        }
        public int Count() {
            return values.dH();
        }
    }
}
