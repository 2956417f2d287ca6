/*
 * Deletes SharePoint list items. HF first offers the spsDelete operation to the shared bulk path,
 * and if that ran, ProcessBatchResults records its outcome. Otherwise HF resolves the list's
 * internaltablename through St and finds the key column through SU. It then runs itr once with
 * itemid, an optional fileref and the internal list name. Hd collects every item a called
 * procedure pushes into Results.
 */
using System;

namespace bratania
{
	#region spsDelete
    /// <summary>
    /// Serves as both the procedure (HF, gc) and its own callback (Hd), which is why HF passes this
    /// to TryBulkOperation.
    /// </summary>
    internal class SpsDelete : SpsUniversalProcedure, SS, Um
    {
        public void HF(ilr context)
        {
            this.Initialize(context);

            string operation = "spsDelete";
            iyw languageService = (iyw)context.Sn("language.service");
            iVc query = languageService.nq("_query");
            iVc connection = languageService.nq("_connection");

            string itemId = "";
            string table = context.Sg("table");
            // Only table can be null here, because itemId starts as an empty string; a null table
            // raises the Delete error before any lookup.
            if (itemId == null || table == null)
            {
                throw iXN.V("Delete", "The list must be specified.");
            }

            bool handled = false;
            handled = TryBulkOperation(operation, this);

            if (!handled)
            {
                //retrieve table info
                iVc input = context.ng();
                input.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
                input.SetAttr("query:table", table);
                iVc[] tables = ((ill)(object)context).ga(new St(), input);
                string internalTable = null;
                // Names are compared case-insensitively. If none matches, internalTable stays null
                // and is still passed on as list.
                for (int i = 0; i < tables.Length; i++)
                {
                    iVc item = tables[i];
                    if (item.GetAttr("tablename").ToLower().Equals(table.ToLower()))
                    {
                        internalTable = item.GetAttr("internaltablename");
                        break;
                    }
                }

                //retrieve the column names and parameters to use
                iVc[] columns = ((ill)(object)context).ga(new SU(), input);
                // Only the first column flagged iskey is used. Its value is what context.Sg
                // returns for the name iOc.Uf builds from the column. If that is null, the delete
                // is refused with a message naming the column and the list.
                for (int i = 0; i < columns.Length; i++)
                {
                    iVc item = columns[i];
                    string columnName = item.GetAttr("ColumnName");
                    string parameterName = iOc.Uf(columnName);
                    if (iOc.dV(item.GetAttr("iskey"), false))
                    {
                        if (context.Sg(parameterName) != null)
                        {
                            itemId = context.Sg(parameterName);
                            break;
                        }
                        throw iXN.V("SharePoint Exception", "Specify the {0} to delete data from {1}.", new object[] { columnName, table });
                    }
                }

                this.Parameters.SetAttr("itemid", itemId);
                // fileref is added only when it passes the iOc.UM check; gc describes it as the
                // file reference for document-library deletes.
                if (!iOc.UM(context.Sg("fileref")))
                {
                    this.Parameters.SetAttr("fileref", context.Sg("fileref"));
                }
                this.Parameters.SetAttr("list", internalTable);
                ((ill)(object)context).gi(new itr(), this.Parameters);
            }
            else
            {
                // The bulk delete already ran inside TryBulkOperation, so only its results remain
                // to be recorded.
                this.ProcessBatchResults(this.Results);
            }
        }

        /// <summary>
        /// Returns the rsb:info block describing the Id and FileRef inputs and a wildcard output.
        /// </summary>
        public string gc()
        {
            imP info = new imP();
            info.Sc("<rsb:info                     desc='Deletes am item from the SharePoint list.'>");
            info.Sc("<input name='Id'              desc='The Id of the list item to be deleted.' />");
            info.Sc("<input name='FileRef'         desc='A reference to the file to delete if deleting items from a document library.' />");
            info.Sc("<output name='*'              desc='The results from the delete operation.' />");
            info.Sc("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        /// <summary>
        /// Each item a called procedure pushes is converted by s() and appended to Results, which
        /// TryBulkOperation and ProcessBatchResults then read.
        /// </summary>
        public void Hd(iVc item)
        {
            ilJ row = ((iVN)(object)item).s();
            this.Results.Add(row);
        }
    }
	#endregion
}
