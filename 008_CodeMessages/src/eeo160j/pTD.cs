/*
 * Lists table names for a schema. WW reads the requested schema name and an optional table name,
 * both lowercased, and stores the schema under 'schemas' in this.n. It then asks cwb.Bp, given a
 * pHS object, for schema entries and writes one output row for each entry that passes the filters.
 * An entry is written when it equals the requested table name, or when it equals one of the
 * 'Tables' input values, or unconditionally when 'Tables' has no values. Entries without a table
 * name are skipped.
 */
using System;
using System.Web;
using System.IO.Compression;

namespace eeo160j {
    internal class pTD : pTQ, XG {

        /// <summary>
        /// Used to get information about a class.
        /// </summary>
        /// <returns>
        /// String containing XML for info.
        /// </returns>
        public string By() {
            pSB infoDoc = new pSB();
            infoDoc.qG("<rsb:info                     desc='Lists tables available for the dataset in the specified project.'>");
            infoDoc.qG("<input name='*'               desc='Inputs may vary for various operations.' />");
            infoDoc.qG("<output name='tablename'      desc='The name of the returned table.' />");
            infoDoc.qG("<output name='*'              desc='Entities may be returned with many values.' />");
            infoDoc.qG("</rsb:info>");
            string result = infoDoc.ToString();
            return result;
        }

        /// <summary>
        /// Get table list.
        /// </summary>
        /// <param name="runner"></param>
        public void WW(Sea runner) {
            i(runner);

            // Nothing is written unless aT.A of the empty-name value of this.n is true.
            if (!aT.A(this.n.LI(""), false)) {
                return;
            }

            String name = aT.jj(this.cwb.Lh("schemaname"), "").ToLower();
            this.n.Wf("schemas", name);

            // The table filter falls back from 'tablename' to 'table'; both are lowercased, and
            // each mapping name is lowercased before comparison, so matching ignores case.
            String tname = aT.jj(this.cwb.Lh("tablename"), "").ToLower();
            if (aT.qE(tname)) {
                tname = aT.jj(this.cwb.Lh("table"), "").ToLower();
            }

            SuZ[] schemas = this.cwb.Bp(new pHS(), this.n);

            foreach (SuZ schema in schemas) {
                string mappingName = schema.LI("tablename");
                if (aT.qE(mappingName)) {
                    continue;
                }

                this.cwb.Ba("SchemaName", schema.LI("schemaname"));
                this.cwb.Ba("BaseSchemaName", schema.LI("schemaname"));
                // An exact match on the requested table writes the row and skips the 'Tables'
                // check, so that entry is written only once.
                if (tname.Equals(mappingName.ToLower())) {
                    this.cwb.Ba("TableName", mappingName);
                    this.cwb.qG();
                    continue;
                }

                // When 'Tables' has values, an entry is written once for each matching value, so a
                // value listed twice yields two rows for the same table.
                if (this.n.Lv("Tables") > 0) {
                    for (int i = 0; i < this.n.Lv("Tables"); i++) {
                        if (aT.jj(this.n.WG("Tables", i), "").ToLower().Equals(mappingName.ToLower())) {
                            this.cwb.Ba("TableName", mappingName);
                            this.cwb.qG();
                        }
                    }
                }
                else {
                    this.cwb.Ba("TableName", mappingName);
                    this.cwb.qG();
                }
            }
        }
    }
}
