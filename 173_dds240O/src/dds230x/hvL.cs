using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace dds230x {
    /// <summary>
    /// Builds column metadata rows for one table, including nested and array paths and pseudo
    /// columns.
    /// </summary>
    internal class hvL : hrG, hrZ {
        public hrc b() {
            return type_mapping;
        }

        public hvL(UGL data_source_metadata_bag, string table_name, bool use_dot_path) {
            En connection = (En)data_source_metadata_bag.ec("connection");
            type_mapping = new hrc(connection); // maps column name to type
            // Reads the UseSimpleNames connection option; it defaults to false when unset.
            use_simple_names = connection.hz("UseSimpleNames", false);
            this.table_name = table_name;
            metadata_bag = data_source_metadata_bag; // used if you want metadata about a column
            separator = hvj.g(connection);
            this.use_dot_path = use_dot_path;
        }

        public void TM(Umm<string, string> partition_and_sort_key) {
            partition_and_sort_keys = partition_and_sort_key;
        }

        public void TK(Umm<string, hUY<string>> attributeDefinitions) {
            // attributeDefinitions: Umm<string, hUY<string>> is a map from the attribute name
            // to a list containing: attribute type
            // and optionally any index names associated with that attribute
            hUv attr_names = attributeDefinitions.s();
            // Element 0 of each definition is the attribute type, and element 1 is an optional
            // comma-joined list of index names.
            while (attr_names.Tw()) {
                string attr_name = (string)attr_names.TI();

                hUY<string> attrDef = attributeDefinitions.b(attr_name);
                string attrType = attrDef.l(0);

                // set up the metadata for each attribute
                hUb metadata_from_path_to_storage_system = new hUb();
                // The API name is quoted so names with special characters can be used directly in
                // expressions.
                metadata_from_path_to_storage_system.v("other:apiname", "\"" + attr_name + "\"");
                metadata_from_path_to_storage_system.v("other:relativepath", attr_name);
                metadata_from_path_to_storage_system.v("other:fullpath", attr_name);
                // The index property is written only when the attribute actually belongs to an
                // index.
                if (attrDef.g() > 1 && !@if.Fg(attrDef.l(1))) {
                    metadata_from_path_to_storage_system.v("other:index", attrDef.l(1));
                }

                // this line lets you find the metadata for table name and partition keys
                column_metadata.v(attr_name, metadata_from_path_to_storage_system);

                // this line lets you find the system visible name for
                // table name and partition keys
                column_names.v(attr_name, attr_name);

                // define return type for this attribute in the type mappings
                type_mapping.l(attr_name, hva.n(attrType), hva.C(attrType));
            }
        }

        public void Th(GD dynamo_table_metadata) {
            // Process partition key and sort key columns
            foreach (kZa attr in dynamo_table_metadata.u()) {
                // With dot paths, keys stay under the path name, so no separate visible-name
                // mapping is stored.
                if (!use_dot_path) {
                    // storing the storage system visible name into the table columns mapping
                    // causes us to return the storage system visible name to our user
                    // and then having to map that to the api name for our queries
                    // so if there's no path, we keep the name the same as the api name
                    hUb metadata_from_path_to_storage_system = new hUb();
                    metadata_from_path_to_storage_system.v("other:apiname", attr.VY("other:apiname"));
                    metadata_from_path_to_storage_system.v("other:relativepath", attr.VY("other:relativepath"));
                    metadata_from_path_to_storage_system.v("other:fullpath", attr.VY("other:fullpath"));

                    column_metadata.v(attr.Q(), metadata_from_path_to_storage_system);
                    column_names.v(attr.VY("other:fullpath"), attr.Q());
                }

                // Keys added here are merged into any keys already set through TM.
                if (attr.kU()) {
                    partition_and_sort_keys.Ie(attr.Q(), "");
                }

                // A width of -1 means no explicit width.
                type_mapping.l(attr.Q(), knZ.i(attr.j()), -1);
            }
        }

        public void TS(krP<krX> attribute_keys) {
            kro<krX> enumerator = attribute_keys.v();
            try {
                while (enumerator.MoveNext()) {
                    krX key = enumerator.get_Current();
                    // Any koU key cancels the column filter, so every non-mapped column is dropped
                    // from the list.
                    if (key is koU) {
                        requested_columns.Clear();
                        break;
                    }

                    // Lowercased so the later removal by API name ignores case.
                    requested_columns.v(key.A().ToLower(), "");
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        public void A() {
            // create column list for select from all columns found
            hUb pseudo_columns_list = hvj.C(column_list);

            // add rest of columns not mapped to an api name to a list
            hUb nonmapped = (hUb)requested_columns.Clone();

            hUX<string> api_names = type_mapping.u().F();
            try {
                while (api_names.MoveNext()) {
                    string api_name = api_names.get_Current();
                    WriteColumnMetadata(api_name, pseudo_columns_list);

                    // Whatever remains after this loop was requested but never found in the data.
                    nonmapped.Remove(api_name.ToLower());
                }
            } finally {
                if (api_names != null) {
                    ((IDisposable)api_names).Dispose();
                }
            }

            hUv nonmapped_names = nonmapped.F();
            while (nonmapped_names.Tw()) {
                string table_col_name = (string)nonmapped_names.TI();

                // This means we now understand a column name not mapped
                type_mapping.l(table_col_name, "string", 2);

                hUb metadata_from_path_to_storage_system = new hUb();
                metadata_from_path_to_storage_system.v("other:apiname", "\"" + table_col_name + "\"");
                metadata_from_path_to_storage_system.v("other:relativepath", table_col_name);
                metadata_from_path_to_storage_system.v("other:fullpath", table_col_name);

                column_metadata.v(table_col_name, metadata_from_path_to_storage_system);

                WriteColumnMetadata(table_col_name, pseudo_columns_list);
            }

            // Pseudo columns and nested rows are written after all real columns.
            WritePseudoColumns();
            WriteNestedRows();
        }

        private void WriteColumnMetadata(string api_name, hUb pseduocolumnlist) {
            string properDataName = type_mapping.u(api_name);
            hUb metadata_from_path_to_storage_system = (hUb)column_metadata.u(api_name);
            // Each property set is part of one row that YL commits, so every row rewrites all the
            // shared fields.
            metadata_bag.BP("@isschema", "true");
            metadata_bag.BP("TableName", table_name);

            // Names from the pseudo column list take priority over simple or raw names.
            if (pseduocolumnlist.ContainsKey(api_name)) {
                metadata_bag.BP("ColumnName", (string)pseduocolumnlist.u(api_name));
                if (use_dot_path) {
                    column_names.v(api_name, (string)pseduocolumnlist.u(api_name));
                } else {
                    column_names.v(metadata_from_path_to_storage_system.u("other:fullpath"), (string)pseduocolumnlist.u(api_name));
                }
            } else {
                if (use_simple_names) {
                    string simpleColumnName = @if.Ac(api_name);

                    metadata_bag.BP("ColumnName", simpleColumnName);

                    if (use_dot_path) {
                        // Records the renamed column so nested rows are emitted under the simple
                        // name.
                        column_names.v(api_name, simpleColumnName);
                    } else {
                        column_names.v(metadata_from_path_to_storage_system.u("other:fullpath"), simpleColumnName);
                    }
                } else {
                    metadata_bag.BP("ColumnName", api_name);
                }
            }

            metadata_bag.BP("SystemDataType", properDataName);
            metadata_bag.BP("Description", "Dynamic Column.");
            metadata_bag.BP("other:filterable", "true");
            if (partition_and_sort_keys != null && partition_and_sort_keys.ContainsKey(api_name)) {
                // we do it this way to nullcheck the dictionary
                metadata_bag.BP("IsKey", "true");
            }
            // Date and time types, and every dot-path column, only allow null checks in filters.
            if (@if.Fy(properDataName, "datetime") || @if.Fy(properDataName, "date") || @if.Fy(properDataName, "time") || use_dot_path) {
                metadata_bag.BP("other:supportedoperators", "IS,IS_NOT");
            } else {
                metadata_bag.BP("other:supportedoperators", "=,!=,>,<,>=,<=,IS,IS_NOT");
            }
            if (!use_dot_path) {
                metadata_bag.BP("other:apiname", (string)metadata_from_path_to_storage_system.u("other:apiname"));
                metadata_bag.BP("other:relativepath", (string)metadata_from_path_to_storage_system.u("other:relativepath"));
                metadata_bag.BP("other:fullpath", (string)metadata_from_path_to_storage_system.u("other:fullpath"));
                metadata_bag.BP("other:index", (string)metadata_from_path_to_storage_system.u("other:index"));
            }
            // An empty string is written when no data type is mapped.
            metadata_bag.BP("other:dynamodatatype", type_mapping.F(api_name) ?? "");

            metadata_bag.YL();
        }

        private void WritePseudoColumns() {
            // The index-selection pseudo column is only offered when PseudoColumns is "*=*".
            if (@if.Fy(metadata_bag.eq("PseudoColumns"), "*=*")) {
                metadata_bag.BP("ColumnName", "SecondaryIndexName");
                metadata_bag.BP("SystemDataType", "string");
                metadata_bag.BO("Description", "A column for specifying which index to use when selecting data.");
                metadata_bag.BP("IsReadOnly", "true");
                metadata_bag.BP("IsPseudoColumn", "true");
                metadata_bag.YL();
            }
        }

        private void WriteNestedRows() {
            hUX<hvW> paths = nested_paths.F();
            try {
                while (paths.MoveNext()) {
                    hvW nestedpath = paths.get_Current();
                    // The argument true starts a fresh row before the nested path values are
                    // written.
                    metadata_bag.YV().OI(true);

                    for (int i = 0; i < nestedpath.u().fq(); i++) {
                        string column = nestedpath.u().UO(i);
                        // Path names are translated to their visible column names when a mapping
                        // exists.
                        if (column_names.ContainsKey(column)) {
                            column = (string)column_names.u(column);
                        }
                        metadata_bag.BP(column, nestedpath.F().UO(i));
                    }
                    metadata_bag.YL();
                }
            } finally {
                if (paths != null) {
                    ((IDisposable)paths).Dispose();
                }
            }
        }

        // Path stuff for creating system visible names
        public void YN(string name_of_path_elem) {
            // Pushes an object element onto every path form; -1 in path_indices marks it as a
            // non-array element.
            visible_path.OT(separator).OT(name_of_path_elem);
            api_path.OT(separator).OT(Quote(name_of_path_elem));
            // The relative path only starts growing once an array index has started it.
            if (relative_path.F() > 0) {
                relative_path.OT(separator).OT(name_of_path_elem);
            }
            path_names.Add(name_of_path_elem);
            path_indices.Add(-1);
        }

        public void YG(int array_index) {
            path_indices.Add(array_index);

            visible_path.OT(separator).OT(array_index);
            // The API path uses bracket notation, e.g. "\"a\"[2]", while the visible path uses the
            // separator.
            api_path.OT("[").OT(array_index).OT("]");
            if (relative_path.F() == 0) {
                // A first index of 0 leaves the relative path empty, so element 0 keeps the plain
                // array name.
                if (array_index > 0) {
                    relative_path.OT(separator).OT(path_names.l(path_names.g() - 1)); //Add the array name as part of the apiname if it isn't the first index

                    // prepend the indices back to the last non-array element (-1) to the front of the relative name
                    hhW backwardNullsAndQuestions = new hhW();
                    // Walks back to the nearest object element, e.g. indices [-1,1,2] produce
                    // "[1][2]".
                    for (int ix = path_indices.g() - 1; ix >= 0; ix--) {
                        if (path_indices.l(ix) == -1) {
                            break;
                        }
                        backwardNullsAndQuestions.UD(0, "]").UD(0, path_indices.l(ix) + "").UD(0, "[");
                    }
                    relative_path.OT(backwardNullsAndQuestions);
                }
            } else {
                relative_path.OT("[").OT(array_index).OT("]");
            }
        }

        /// <summary>
        /// Pops an array index; the lengths undo what YG appended, 1 separator for the visible path
        /// and 2 brackets for the API path.
        /// </summary>
        public void YJ(int array_index) {
            path_indices.y(path_indices.g() - 1);
            visible_path.x(visible_path.F() - 1 - (array_index + "").Length);
            api_path.x(api_path.F() - 2 - (array_index + "").Length);
            if (relative_path.F() > 0) {
                relative_path.x(relative_path.F() - 2 - (array_index + "").Length);
            }
        }

        /// <summary>
        /// Pops an object element; the API path removes 3 extra characters: the separator and both
        /// quotes.
        /// </summary>
        public void Ya(string name_of_path_elem) {
            path_indices.y(path_indices.g() - 1);
            visible_path.x(visible_path.F() - 1 - name_of_path_elem.Length);
            api_path.x(api_path.F() - 3 - name_of_path_elem.Length);
            if (relative_path.F() > 0) {
                // The relative path could also have been empty when this element was pushed; the
                // code assumes it matches the push.
                relative_path.x(relative_path.F() - 1 - name_of_path_elem.Length);
            }
            path_names.y(path_names.g() - 1);
        }

        public void RS(string storage_sys_path, string data_type, int width) {
            // the system visible name for the path should be the last path item chained together with dots if necessary
            // since if there's array unpivoting, the path is the full data, so the last part of it is really the column name
            string systemVisibleName = hhD.F(visible_path, 1);
            // Each column is listed once even when many items carry it.
            if (!seen_columns.ContainsKey(systemVisibleName)) {
                if (use_simple_names) { // use simple column names
                    column_list.Add(@if.Ac(systemVisibleName));
                } else {
                    column_list.Add(systemVisibleName);
                }
                seen_columns.Ie(systemVisibleName, "");
            }

            if (use_dot_path) {
                // In dot-path mode, types are keyed by the storage path instead of the visible
                // name.
                type_mapping.m(storage_sys_path, data_type, width);
            } else {
                column_names.v(storage_sys_path, systemVisibleName);

                // Store the api name and relative path to the storage sys path, using the api name as the key to a hashtable
                if (!column_metadata.ContainsKey(systemVisibleName)) {
                    hUb metadata_from_path_to_storage_system = new hUb();
                    metadata_from_path_to_storage_system.v("other:apiname", hhD.F(api_path, 1));
                    // With no array context, the relative path is just the last element name.
                    metadata_from_path_to_storage_system.v("other:relativepath", relative_path.F() == 0 ? path_names.l(path_names.g() - 1) : hhD.F(relative_path, 1));
                    metadata_from_path_to_storage_system.v("other:fullpath", storage_sys_path);

                    column_metadata.v(systemVisibleName, metadata_from_path_to_storage_system);
                }

                type_mapping.m(systemVisibleName, data_type, width); // mapping for metadata api
            }
        }

        private string Quote(string str) {
            string quotedString = "\"" + str + "\"";
            return quotedString;
        }

        public void Yz(hvW nestedpath) {
            // Stores a copy, because the caller reuses and clears the same path object.
            nested_paths.Add(nestedpath.i());
        }

        private readonly hrc type_mapping; // actual type mapping thing
        private readonly string table_name;
        private readonly UGL metadata_bag; //data
        private readonly bool use_dot_path;
        private readonly char separator;
        private readonly bool use_simple_names;

        private Umm<string, string> partition_and_sort_keys = new Umm<string, string>();

        // Path Creation Stuff
        private readonly hhW api_path = new hhW(); // quoted api name path
        private readonly hhW visible_path = new hhW(); // storage sys path
        private readonly hhW relative_path = new hhW(); // relative path of the current element
        private readonly hUY<string> path_names = new hUY<string>(); // list containing the apiname of each path element 
        private readonly hUY<int> path_indices = new hUY<int>(); //List containing list indices of each path element, -1 for non arrays

        private hUb column_metadata = new hUb();
        private hUb column_names = new hUb();

        private kmP<hvW> nested_paths = new kmP<hvW>();
        private kmP<string> column_list = new kmP<string>();

        private Umm<string, string> seen_columns = new Umm<string, string>();
        private hUb requested_columns = new hUb();
    }
}
