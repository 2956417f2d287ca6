/*
 * Describes one table. VK posts a DescribeTable request, and the /json/Table response is routed
 * back to KG on this same object. KG reads the flattened response keys into the attribute
 * definitions, key columns and item count that m, u and p return. Each list in the response is
 * read by counting an index up from 0 until its name key comes back empty.
 */
namespace dds230x {
    internal class hrX : TL {
        public void VK(hrY data_source_meta_data_collector, string table_name) {
            Tb json_request = new Tb();
            json_request.u("/json/TableName", table_name, TW<TQ>.apq);

            hc json_request_props = hvj.x(data_source_meta_data_collector.u());
            json_request_props.MF(hvj.r(data_source_meta_data_collector.u()));
            hvj.m(json_request_props, data_source_meta_data_collector.u(), "post", json_request.ToString(), "DescribeTable");

            Tr json_response_props = new Tr(data_source_meta_data_collector.F());
            json_response_props.u("/json/Table");
            // Registers this object as the callback, so parsing happens in KG rather than here.
            json_response_props.F(this);

            hrW json_request_data = new hrW(json_request_props, json_response_props);
            json_request_data.E(json_request.ToString());
            json_request_data.x("POST");
        }

        public void KG(UGL table_desc_metadatabag) {
            hLj metadata = table_desc_metadatabag.YV();

            // Read attribute definitions
            for (int i = 0; true; i++) {
                // Entries look like AttributeDefinitions.0.AttributeName; the first empty name
                // ends the list, so any entries after a gap are not read.
                string attr_def_name = "AttributeDefinitions." + i + ".AttributeName";
                string attr_def_type = "AttributeDefinitions." + i + ".AttributeType";

                if (@if.Fg(metadata.OK(attr_def_name))) {
                    break;
                }

                hUY<string> name_and_type = new hUY<string>();
                name_and_type.Add(metadata.OK(attr_def_type));
                attribute_definitions.Ie(metadata.OK(attr_def_name), name_and_type);
            }

            // Definitions must be read first, because secondary-index parsing only annotates
            // attributes already present in attribute_definitions.
            ReadKeySchema(metadata);
            ReadSecondaryIndexes(metadata, "Global");
            ReadSecondaryIndexes(metadata, "Local");

            // 0 is passed to @if.Fc as the default for the item count.
            item_count = @if.Fc(metadata.OK("ItemCount"), 0);
        }

        private void ReadSecondaryIndexes(hLj metadata, string index_type) {
            for (int i = 0; true; i++) {
                string index_name = metadata.OK(index_type + "SecondaryIndexes." + i + ".IndexName");

                if (@if.Fg(index_name)) {
                    break;
                }

                for (int j = 0; true; j++) {
                    string attr_name = metadata.OK(index_type + "SecondaryIndexes." + i + ".KeySchema." + j + ".AttributeName");

                    if (@if.Fg(attr_name)) {
                        break;
                    }

                    // Index attributes without a definition are skipped. Each list starts as
                    // [type], and the first index name becomes its second entry. Later names are
                    // appended with commas, so an attribute in global index A and local index B
                    // ends as [type, "A,B"].
                    if (attribute_definitions.ContainsKey(attr_name)) {
                        hUY<string> name_and_type = attribute_definitions.b(attr_name);
                        if (name_and_type.g() > 1) {
                            name_and_type[1] = name_and_type[1] + "," + index_name;
                        } else {
                            name_and_type.F(1, index_name);
                        }
                    }
                }
            }
        }

        private void ReadKeySchema(hLj metadata) {
            for (int i = 0; true; i++) {
                string attr_def_name = "KeySchema." + i + ".AttributeName";

                if (@if.Fg(metadata.OK(attr_def_name))) {
                    break;
                }

                // Only the key names matter here; the empty string value carries nothing.
                attribute_key_columns.Ie(metadata.OK(attr_def_name), "");
            }
        }

        public Umm<string, hUY<string>> m() {
            return attribute_definitions;
        }

        public Umm<string, string> u() {
            return attribute_key_columns;
        }

        public int p() {
            return item_count;
        }

        private Umm<string, hUY<string>> attribute_definitions = new Umm<string, hUY<string>>();
        private Umm<string, string> attribute_key_columns = new Umm<string, string>();
        private int item_count = 0;
    }
}
