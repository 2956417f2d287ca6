/*
 * Updates one row of the query's table. The update goes first to the salesforceUpdateRow handlers:
 * base.A when the connection's usebulkapi setting is on, and h otherwise. Only when neither
 * reports it handled does Gm build the column values itself and send them through tu with an FzF.
 * Values are gathered in P under new:<column> and null:<column> keys, and FormatValue reshapes
 * date columns. Result rows arrive through Ie into O, which Gm passes to Q after bulk handling or
 * to WriteResult otherwise.
 */
using System;
namespace rfo150q
{
    internal class FBC : FoT, Hs, oC
    {
        public void Gm(FDX context)
        {
            // Runs ahead of every read of l, P and O below.
            Y(context);
            FAo languageService = (FAo) l.Wj("language.service");
            FKE connection = languageService.WX("_connection");
            FKE query = languageService.WX("_query");
            // objectname is set before the handler attempt, so it is already in P when this object
            // is passed to h or base.A.
            this.P.PS("objectname", query.ve("table"));
            bool handled = false;
            bool handledInBulk = false;
            // The usebulkapi value, with false as the fallback argument, decides which single
            // handler is tried; the flag for the other path stays false.
            bool useBulkApi = FvE.Ry(connection.ve("usebulkapi"), false);
            if (!useBulkApi)
            {
                handled = h("salesforceUpdateRow", this);
            }
            else
            {
                handledInBulk = base.A("salesforceUpdateRow", this);
            }
            // Only when no handler claimed the update is it built here from column metadata.
            if (!handled && !handledInBulk)
            {
                FKE columnsInput = context.Wd();
                FvE.z(connection, columnsInput, false);
                columnsInput.PS("query:table", query.ve("table"));
                columnsInput.PS("connectionobject", connection.ve("connectionobject"));
                string nullUpdates = query.ve("NullUpdates");
                nullUpdates = nullUpdates.ToLower();
                // Column metadata for the table comes from dn, given an HH and the
                // connection-based inputs above.
                FKE[] columns = ((FDU) (object) context).dn((Hs) new HH(), columnsInput);
                foreach (FKE column in columns)
                {
                    // Pseudo columns and read-only columns are never written, even if the caller
                    // supplied a value for them.
                    bool writable = !FvE.Ry(column.ve("IsPseudoColumn"), false) && !FvE.Ry(column.ve("IsReadOnly"), false);
                    if (!writable)
                    {
                        continue;
                    }
                    // Both the column name and the NullUpdates list are lowercased, so matching
                    // ignores case. For example, NullUpdates 'Name, Phone' becomes 'name, phone',
                    // splits into 'name' and ' phone', and after Trim matches the column 'phone'.
                    string columnName = column.ve("columnName").ToLower();
                    string dataType = column.ve("int_dstype").ToLower();
                    // A supplied value wins over a NullUpdates entry for the same column.
                    if (l.WO(columnName) != null)
                    {
                        string value = FormatValue(dataType, l.WO(columnName));
                        this.P.PS("new:" + columnName, value);
                    }
                    else if (System.Array.Exists(nullUpdates.Split(','), n => n.Trim().Equals(columnName)))
                    {
                        // A listed null column sends an empty new: value plus a null: flag set to
                        // true.
                        this.P.PS("new:" + columnName, "");
                        this.P.PS("null:" + columnName, "true");
                    }
                }
                // id and the connection object are added after the loop, once every new: key is in
                // P.
                this.P.PS("id", l.WO("id"));
                this.P.PS("connectionobject", For.E(context));
                ((FDU) (object) context).tu((Hs) new FzF(), this.P, (oC) this);
            }
            // Rows in O go to Q after bulk handling. In every other case they go to WriteResult,
            // including when h handled the update.
            if (handledInBulk)
            {
                Q(O);
            }
            else
            {
                WriteResult(O);
            }
        }
        /// <summary>
        /// Only xsd:date and xsd:datetime values for which FvE.Bj is false are reshaped, through
        /// FvG.o and then es with FoT.M for datetime or FoT.cir for date. Any other type, or a
        /// value failing that check, is returned unchanged. dataType arrives lowercased from Gm, so
        /// the comparisons ignore the caller's case.
        /// </summary>
        private string FormatValue(string dataType, string value)
        {
            string result = value;
            bool isDate = !FvE.Bj(value) && (dataType.Equals("xsd:date") || dataType.Equals("xsd:datetime"));
            if (isDate)
            {
                FvG date = FvG.o(value, false, true);
                // isDate already requires an exact match, so EndsWith here selects the same type
                // Equals would.
                if (dataType.EndsWith("xsd:datetime"))
                {
                    result = date.es(FoT.M);
                }
                else if (dataType.EndsWith("xsd:date"))
                {
                    result = date.es(FoT.cir);
                }
            }
            return result;
        }
        /// <summary>
        /// Describes the operation as an rsb:info block with wildcard inputs and outputs and an id
        /// output.
        /// </summary>
        public string Pm()
        {
            FwY info = new FwY();
            info.vf("<rsb:info                     desc='Updates an entity or set of entities on a given table.'>");
            info.vf("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.vf("<output name='id'             desc='Id of the updated entity.' />");
            info.vf("<output name='*'              desc='Entities may be returned with additional values.' />");
            info.vf("</rsb:info>");
            string text = info.ToString();
            return text;
        }
        /// <summary>
        /// Each item given to this oC callback is converted with N and appended to O, which Gm
        /// reads afterwards.
        /// </summary>
        public void Ie(FKE item)
        {
            FDn row = ((FKD) (object) item).N();
            O.Add((object) row);
        }
        /// <summary>
        /// Uses only the first row: it copies that row's id and sf:success into the keys id and
        /// successs, then calls WP. With an empty O, nothing is written and WP is not called.
        /// </summary>
        private void WriteResult(FJA results)
        {
            if (results.J() > 0)
            {
                FDn result = (FDn) results.k(0);
                l.dO("id", result.R("id"));
                l.dO("successs", result.R("sf:success"));
                l.WP();
            }
        }

        public FBC()
        {
        }
    }
}
