/*
 * Lists tables. RK pages through ListTables 100 names at a time, and KG receives each page as the
 * callback and collects the names. RK then writes one row per collected table with its display
 * name, raw API name, schema, catalog and type. The last name seen and the end flag are fields
 * shared by both methods.
 */
using System;

namespace dds230x {
    internal class hvY : hrQ, TL {
        public void RK(En cnx, kPZ operation, hrY resultset_metadata) {
            // When om.FT rejects the result metadata, nothing is requested or written.
            if (!om.FT(resultset_metadata.F())) {
                return;
            }
            use_simple_names = cnx.hz("UseSimpleNames", false);

            bool isLast = true;
            do {
                RequestTablePage(last_table_name, resultset_metadata);
                // Another page is requested only while the value from table_api_names.u() is a
                // positive multiple of 100 and KG has not seen an empty page; e.g. values of 100
                // then 137 stop after the second request.
                isLast = (table_api_names.u() > 0) && (table_api_names.u() % 100 == 0) && !reached_end;
            }
            while (isLast);

            // TableName comes from the map hvj.C builds over the collected names;
            // other:tableApiName keeps the raw name stored by KG.
            hUb result_transform = hvj.C(table_names);
            hUX<string> itr = table_names.F();
            try {
                while (itr.MoveNext()) {
                    string key = itr.get_Current();

                    resultset_metadata.F().BP("TableName", (string)result_transform.u((object)key));
                    resultset_metadata.F().BP("other:tableApiName", (string)table_api_names.u((object)key));
                    resultset_metadata.F().BP("SchemaName", cnx.XD());
                    resultset_metadata.F().BP("CatalogName", cnx.Xq());
                    resultset_metadata.F().BP("TableType", "TABLE");
                    resultset_metadata.F().YL();
                }
            } finally {
                if (itr != null) {
                    ((IDisposable)itr).Dispose();
                }
            }
        }

        private void RequestTablePage(string lastEvaluateTableNameUrl, hrY table_schema_properties) {
            Tb json_request = new Tb();
            // The first call has no last name yet, so it starts at the beginning; later calls
            // resume after the last name KG saw.
            if (@if.Fg(lastEvaluateTableNameUrl) == false) {
                json_request.u("/json/ExclusiveStartTableName", lastEvaluateTableNameUrl, TW<TQ>.apq);  // return the next 100   
            }
            json_request.u("/json/Limit", "100");

            hc json_request_props = hvj.x(table_schema_properties.u());
            json_request_props.MF(hvj.r(table_schema_properties.u()));
            hvj.m(json_request_props, table_schema_properties.u(), "post", json_request.ToString(), "ListTables");

            Tm json_response_props = new Tm(table_schema_properties.F());
            json_response_props.u("/json");
            json_response_props.F(this);

            hrW json_request_data = new hrW(json_request_props, json_response_props);
            json_request_data.E(json_request.ToString());
            json_request_data.x("POST");
        }

        //TL Methods
        public void KG(UGL tables_query_result_mapping) {
            // A page with no TableNames ends paging even if the count is a multiple of 100.
            if (tables_query_result_mapping.YV().Oh("TableNames") == 0) { // reached the end
                reached_end = true;
                return;
            }

            int i = 0;
            // Names are read by index until the first blank one.
            while (@if.Fg(tables_query_result_mapping.YV().UB("TableNames", i)) == false) {
                string tableName = tables_query_result_mapping.YV().UB("TableNames", i);

                // The map is keyed by the display name; when another table already holds it, the
                // raw name is used instead, and a raw name already listed is skipped.
                string properTableName = use_simple_names ? @if.Ac(tableName) : tableName;
                if (table_api_names.ContainsKey(properTableName) && !tableName.Equals((string)table_api_names.u((object)properTableName))) {
                    properTableName = tableName;
                }
                if (table_api_names.ContainsKey(properTableName) == false) {
                    table_api_names.v(properTableName, tableName);
                    table_names.Add(properTableName);
                }

                i++;
                // Holds the page's final name, which the next request uses as its exclusive start.
                last_table_name = tableName;
            }
        }

        private readonly hUb table_api_names = new hUb();
        private readonly kmP<string> table_names = new kmP<string>();
        private string last_table_name = "";
        private bool reached_end = false;
        private bool use_simple_names = false;
    }
}
