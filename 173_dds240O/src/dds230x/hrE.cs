/*
 * Resolves a separator-joined storage-system table name to a table API name. When the metadata
 * collector cannot describe the full name, it also derives a quoted column path and an array path
 * from the name's later parts. Either constructor supplies the separator and the collector.
 * u(string) fills the result fields and returns the same instance, so the getters hold null until
 * it has run.
 */
using System;

namespace dds230x {
    internal class hrE {
        public hrE(En connection) {
            separator = hvj.g(connection);
            meta_data_collector = connection.i(connection.Xq(), connection.XD(), null);
        }
        public hrE(kmX meta_data_collector, char semicolon) {
            this.meta_data_collector = meta_data_collector;

            separator = semicolon;
        }
        public string u() {
            return table_api_name;
        }
        public string F() {
            return array_paths;
        }
        public string A() {
            return column_path;
        }
        public string i() {
            return storage_system_name;
        }
        public hrE u(string table_name_storage_system) {
            storage_system_name = table_name_storage_system;

            hhW what = new hhW();
            hhW paths = new hhW();

            string[] storage_sys_name_parts = @if.AR(table_name_storage_system, separator);

            // see if the property returns the expected table name with all storage system identifiers
            ULf view = null;
            // Any failure in the full-name lookup is swallowed so that the name can be parsed
            // instead.
            try {
                view = meta_data_collector.F(table_name_storage_system);
            } catch (Exception) {}
            if (view != null) {
                table_api_name = view.VY("other:tableApiName");
                return this;
            }

            // if it doesn't, generate the table name ourselves
            if (storage_sys_name_parts.Length == 1) {
                // A one-part name that the collector cannot describe leaves nothing to parse, so
                // it is rejected.
                throw new nQ("", "Invalid table name : " + table_name_storage_system);
            }
            else {
                // Only the first part names the real table; this lookup is not guarded, so its
                // failure propagates.
                table_api_name = meta_data_collector.F(storage_sys_name_parts[0]).VY("other:tableApiName");
            }

            // is_first_in_path stays true until an unpivoted [x] part is met, so parts after [x]
            // add nothing to the column path.
            bool is_first_in_path = true;
            bool was_array = false;

            for (int i = 1; i < storage_sys_name_parts.Length; i++) {
                string path_part = storage_sys_name_parts[i];
                bool is_last_in_path = (i == (storage_sys_name_parts.Length - 1));
                string this_semicolon = is_last_in_path ? "" : separator.ToString();
                string dot = is_last_in_path ? "" : ".";

                if (path_part.Equals("[x]")) {
                    // if unpivoted listing of array (e.g. "RECIPIENT[x]")
                    if (is_first_in_path) {
                        // Drops the trailing dot left by the previous part.
                        what.x(what.F() - 1);
                        is_first_in_path = false;
                    }
                    paths.OT(storage_sys_name_parts[i - 1]).OT(this_semicolon);
                }
                else if (path_part.StartsWith("[") && path_part.EndsWith("]") && @if.Fo(hhD.A(path_part, 1, path_part.Length - 1))) {
                    // if listing an element in the array (e.g. "RECIPIENT[0]")
                    if (is_first_in_path) {
                        // Replaces the trailing dot with the bracketed index, e.g. "Lines".
                        // becomes "Lines"[2].
                        what.x(what.F() - 1);
                        what.OT(path_part).OT(dot);
                    }

                    // Only the first non-zero index adds an array path entry; [0] never marks the
                    // path as an array.
                    if (!was_array && !path_part.Equals("[0]")) {
                        was_array = true;
                        paths.OT(storage_sys_name_parts[i - 1]).OT(path_part).OT(this_semicolon);
                    }
                } else {
                    if (is_first_in_path) {
                        what.OT("\"").OT(path_part).OT("\"").OT(dot);
                    }

                    if (!was_array && !is_last_in_path) {
                        paths.OT(path_part).OT(this_semicolon);
                    }
                }
            }

            // With separator ';', Orders;Lines;[2];Qty gives the column path "Lines"[2]."Qty", and
            // the last part gets no dot. An empty builder leaves null.
            column_path = (what.F() == 0) ? null : what.ToString();
            array_paths = (paths.F() == 0) ? null : paths.ToString();

            return this;
        }
        private char separator;
        private kmX meta_data_collector;
        private string table_api_name = null;
        private string column_path = null;
        private string array_paths = null;
        private string storage_system_name;
    }
}
