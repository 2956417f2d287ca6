/*
 * Inserts one SharePoint list item or, through the shared bulk path, a batch of them. Without a
 * bulk select, HF looks up the list's internaltablename with St. For each SU column whose
 * IsReadOnly value fails iwd.T and whose iOc.Uf name has a value, it adds a name#/value#/format#
 * triple, then runs ifJ with Parameters. After a bulk run it records the outcome with
 * ProcessBatchResults instead.
 */
using System;

namespace bratania
{
	#region spsInsert
    internal class SpsInsert : SpsUniversalProcedure, SS, Um
    {
        public void HF(ilr context)
        {
            this.Initialize(context);

            string operation = "spsInsert";
            iyw languageService = (iyw)context.Sn("language.service");
            iVc query = languageService.nq("_query");
            iVc connection = languageService.nq("_connection");

            string id = context.Sg("id");
            string table = context.Sg("table");
            // Only table is required; id may be null and is passed on as given.
            if (table == null)
            {
                throw iXN.V("Insert", "The list in which the item is to be inserted must be specified.");
            }

            bool handled = false;
            handled = TryBulkOperation(operation, this);

            if (!handled)
            {
                //retrieve table info, the internal table name
                iVc input = context.ng();
                input.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
                input.SetAttr("query:table", table);
                iVc[] tables = ((ill)(object)context).ga(new St(), input);
                string internalTable = null;
                for (int i = 0; i < tables.Length; i++)
                {
                    iVc item = tables[i];
                    // Names are compared case-insensitively. If none matches, internalTable stays
                    // null and is still set as list.
                    if (item.GetAttr("tablename").ToLower().Equals(table.ToLower()))
                    {
                        internalTable = item.GetAttr("internaltablename");
                        break;
                    }
                }

                this.Parameters.SetAttr("id", id);
                this.Parameters.SetAttr("list", internalTable);

                //retrieve the column names and parameters to use
                iVc[] columns = ((ill)(object)context).ga(new SU(), input);
                for (int i = 0; i < columns.Length; i++)
                {
                    iVc item = columns[i];
                    string columnName = item.GetAttr("ColumnName");
                    string parameterName = iOc.Uf(columnName);
                    // A column contributes only when both conditions hold, so columns without a
                    // supplied value are left out of the triples.
                    if (!iwd.T(item.GetAttr("IsReadOnly")) && context.Sg(parameterName) != null)
                    {
                        this.Parameters.SetAttr("name#", item.GetAttr("internalcolumnname"));
                        this.Parameters.SetAttr("value#", context.Sg(parameterName));
                        this.Parameters.SetAttr("format#", item.GetAttr("systemdatatype"));
                    }
                }

                ((ill)(object)context).gi(new ifJ(), this.Parameters);
            }
            else
            {
                // The bulk insert already ran inside TryBulkOperation, so only its results remain
                // to be recorded.
                this.ProcessBatchResults(this.Results);
            }
        }

        /// <summary>
        /// Returns the rsb:info block with wildcard column inputs and outputs.
        /// </summary>
        public string gc()
        {
            imP info = new imP();
            info.Sc("<rsb:info                     desc='Insert an item in the SharePoint list.'>");
            info.Sc("<input name='*'               desc='The columns to be updated.' />");
            info.Sc("<output name='*'              desc='The Id and other results from the insert.' />");
            info.Sc("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        /// <summary>
        /// Appends each pushed item, converted by s(), to Results for the bulk path and
        /// ProcessBatchResults.
        /// </summary>
        public void Hd(iVc item)
        {
            ilJ row = ((iVN)(object)item).s();
            this.Results.Add(row);
        }
    }
	#endregion
}
