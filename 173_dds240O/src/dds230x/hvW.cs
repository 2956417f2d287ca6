/*
 * Collects one nested row as parallel lists of column names and values. Names are renamed through
 * an optional process_mapping as they are added, and i() returns a copy holding the same names,
 * values and a clone of the mapping.
 */
namespace dds230x {
    internal class hvW {
        private hUb process_mapping;
        public kmP<string> u() {
            return names;
        }

        public kmP<string> F() {
            return values;
        }

        public void u(hUb processmapping) {
            process_mapping = processmapping;
        }

        public void F(string process_path_elem) {
            if (process_mapping != null && process_mapping.ContainsKey(process_path_elem)) {
                names.Add((string)process_mapping.u(process_path_elem));
            } else {
                names.Add(process_path_elem);
            }
            return;
        }

        public void A(string nestedvalue) {
            values.Add(nestedvalue);
            return;
        }

        public void i(int array_index) {
            this.indices.Add(array_index);
            return;
        }

        public void A() {
            names.Clear();
            values.Clear();
        }

        // creates a copy of this object
        public hvW i() {
            hvW copy = new hvW();
            // Values are indexed by name position, so both lists must have the same count. Names
            // are copied before the mapping is set on the copy, so they are not renamed a second
            // time.
            for (int i = 0; i < names.fq(); i++) {
                copy.F(names.UO(i));
                copy.A(values.UO(i));
            }
            if (process_mapping != null) {
                copy.u((hUb)process_mapping.Clone());
            }
            return copy;
        }

        private readonly kmP<string> names = new kmP<string>();
        private readonly kmP<string> values = new kmP<string>();
        private readonly kmP<int> indices = new kmP<int>();
    }
}
