/*
 * Shared base for the SharePoint insert, update and delete procedures. Initialize stores the
 * context and builds the Parameters set that every later step reads and fills. TryBulkOperation
 * looks for an INSERTSELECT, UPDATESELECT or DELETESELECT attribute on _query; when one is
 * present, it turns the rows returned for the temporary table named in that query into
 * '#'-suffixed parameters and runs the matching item procedure once for the whole batch.
 * ProcessBatchResults then parses the batch's SOAP response into LastResultInfo rows. Results is
 * the common buffer that subclass Hd callbacks append to, so steps clear it before calling a
 * procedure whose output they check.
 */
using System;
using System.Collections.Generic;

namespace bratania
{
	// superclass
    internal class SpsUniversalProcedure
	{
        /// <summary>
        /// Must run before any other member, because all of them read Context or Parameters. It
        /// sets Context, creates Parameters from context.ng(), and then hands Parameters to iOc.G
        /// (together with context.nm()) and to iUd.T.
        /// </summary>
        protected internal void Initialize(ilr context)
        {
            this.Context = context;
	    this.Parameters = context.ng();
	    iOc.G(context.nm(), this.Parameters, false);
	    iUd.T(context, this.Parameters);
	}

        /// <summary>
        /// Returns true only when _query holds a non-empty select attribute for the given
        /// operation. In that case it expands the temporary table's rows into Parameters, runs ifJ,
        /// iXk or itr with procedure as the callback, and finishes with tempTables.O on that table.
        /// A false result tells the caller to take its single-item path. An unknown operation name
        /// leaves selectQuery empty, so it also returns false.
        /// </summary>
        protected internal bool TryBulkOperation(string operation, Um procedure)
        {
            bool handled = false;
            iyw languageService = (iyw)this.Context.Sn("language.service");
            iVc query = languageService.nq("_query");
            string selectQuery = "";
            string action = "";
            if (operation.Equals("spsUpdate"))
            {
                action = "update";
                // For spsUpdate the procedure's continueonerror is read through ifi's A set,
                // whereas the delete and insert branches read a Parameters field. It is copied
                // into Parameters only when iOc.UM returns false for it; otherwise Parameters
                // keeps what Initialize set.
                if (!iOc.UM(((ifi)(object)procedure).A.GetAttr("continueonerror")))
                {
                    this.Parameters.SetAttr("continueonerror", ((ifi)(object)procedure).A.GetAttr("continueonerror"));
                }
                selectQuery = query.GetAttr("UPDATESELECT");
            }
            else
            {
                if (operation.Equals("spsDelete"))
                {
                    action = "delete";
                    if (!iOc.UM(((SpsDelete)(object)procedure).Parameters.GetAttr("continueonerror")))
                    {
                        this.Parameters.SetAttr("continueonerror", ((SpsDelete)(object)procedure).Parameters.GetAttr("continueonerror"));
                    }
                    selectQuery = query.GetAttr("DELETESELECT");
                }
                else
                {
                    if (operation.Equals("spsInsert"))
                    {
                        action = "insert";
                        if (!iOc.UM(((SpsInsert)(object)procedure).Parameters.GetAttr("continueonerror")))
                        {
                            this.Parameters.SetAttr("continueonerror", ((SpsInsert)(object)procedure).Parameters.GetAttr("continueonerror"));
                        }
                        selectQuery = query.GetAttr("INSERTSELECT");
                    }
                }
            }

            // A null or empty select attribute means there is no bulk statement, so nothing below
            // runs and handled stays false.
            if (selectQuery != null && selectQuery.Length > 0)
            {
                iVc connection = languageService.nq("_connection");

                handled = true;

                // get the name of the temporary table
                string tempTable = "";
                // The table name is taken by imB.B from six characters past the first ' FROM '.
                // For 'SELECT * FROM t1' the match is at 8, so the name starts at 14. A ' FROM '
                // at index 0 is not accepted because of the > 0 test.
                if (selectQuery.IndexOf(" FROM ") > 0)
                {
                    tempTable = imB.B(selectQuery, selectQuery.IndexOf(" FROM ") + 6);
                }

                // Once a bulk select was found, a missing table name aborts with iOr instead of
                // returning false.
                if (tempTable.Equals(""))
                {
                    throw new iOr("Unable to determine the name of the temporary table used to perform the bulk operation!");
                }

                //get the columns of the list
                string tableName = query.GetAttr("table");
                // columns maps lower-cased column names to SpsFieldInfo. It is used below to
                // translate each row attribute into the list's internal field name and format.
                iNg columns = GetColumnInfo(tableName, procedure);

                // tempTables is created on first use and kept on the instance, so later calls
                // reuse it.
                if (this.tempTables == null)
                {
                    this.tempTables = new tt(this.Context);
                }
                iVc[] rows = this.tempTables.V(tempTable);

                // ready to execute
                ExecuteSelect(selectQuery, procedure);

                // ItemCount is the row count as text; for example, three rows give '3'.
                this.Parameters.SetAttr("List", tableName);
                this.Parameters.SetAttr("ItemCount", "" + rows.Length + "");
                for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
                {
                    iVc row = rows[rowIndex];
                    // The row's attribute name is used unchanged as the key into columns, whose
                    // keys GetColumnInfo stores lower-cased.
                    for (int attrIndex = 0; attrIndex < row.ListAttrs("*").Length; attrIndex++)
                    {
                        SpsFieldInfo field = (SpsFieldInfo)columns.r(row.ListAttrs("*")[attrIndex].ToString());
                        // fieldname# and format# are written only while the first row is
                        // processed, so the column description comes from that row's attributes.
                        if (rowIndex == 0)
                        {
                            this.Parameters.SetAttr("fieldname#", field.InternalName);
                            this.Parameters.SetAttr("format#", field.Format);
                        }
                        // A field whose internal name is 'Title' has its value stored under
                        // 'title#'. The value itself is read from the row using the original-case
                        // internal name.
                        string attrName = field.InternalName.ToLower() + "#";
                        this.Parameters.SetAttr(attrName, row.GetAttr(field.InternalName));
                    }
                }

                // Results is cleared so that the V() check below counts only what this batch call
                // produced through the callback.
                Results.Clear();
                if (action.Equals("insert"))
                {
                    ((ill)(object)this.Context).YU(new ifJ(), this.Parameters, procedure);
                }
                else
                {
                    if (action.Equals("update"))
                    {
                        // Update and delete both set itemid to the fixed text 'placeholder' before
                        // the call; insert sets no itemid.
                        this.Parameters.SetAttr("itemid", "placeholder");
                        ((ill)(object)this.Context).YU(new iXk(), this.Parameters, procedure);
                    }
                    else
                    {
                        if (action.Equals("delete"))
                        {
                            this.Parameters.SetAttr("itemid", "placeholder");
                            ((ill)(object)this.Context).YU(new itr(), this.Parameters, procedure);
                        }
                    }
                }

                // An empty Results is raised as iOr, and in that case tempTables.O on the
                // temporary table is not reached.
                if (Results.V() == 0)
                {
                    throw new iOr("Unable to process the batch operation!");
                }

                this.tempTables.O(tempTable);
            }

            bool result = handled;

            return result;
        }

        /// <summary>
        /// Works only from the first entry of batchResults. Its soapresponse value is parsed into
        /// one record per Result element, and each record is written to LastResultInfo as a
        /// five-value row. The column positions inside that row are resolved once per instance.
        /// </summary>
        protected internal void ProcessBatchResults(iNV batchResults)
        {
            if (this.tempTables == null)
            {
                this.tempTables = new tt(this.Context);
            }

            // Get the output on the LastResultInfo Temp Table, that will be inserted
            Uw[] idColumns = new Uw[1];
            idColumns[0] = new Uw("Id", "VARCHAR", 30);

            // tempTables.O on LastResultInfo runs inside a try, and any exception it throws is
            // ignored so that it never stops the new rows from being written.
            try
            {
                this.tempTables.O("LastResultInfo");
            }
            catch (System.Exception)
            {
                // ignore
            }
            // idColumns passes a single Id definition (VARCHAR, 30) to tempTables.X. The column
            // set it returns is what every row below is written with.
            Uw[] resultColumns = this.tempTables.X(idColumns);

            // SOAP response
            string soapResponse = ((ilJ)batchResults.V(0)).r("soapresponse");

            Results.Clear();

            if (this.tempTables == null)
            {
                this.tempTables = new tt(this.Context);
            }

            // Positions are cached in resultColumnIndexes on the first call and reused afterwards,
            // so the column order from tempTables.X must stay the same across calls. A name not
            // found stays at -1, and indexing values with -1 throws, so all five names must be
            // present.
            if (this.resultColumnIndexes == null)
            {
                this.resultColumnIndexes = new iNJ<string, int>();
                int successIndex = -1;
                int statusCodeIndex = -1;
                int messageIndex = -1;
                int descriptionIndex = -1;
                int idIndex = -1;
                for (int i = 0; i < resultColumns.Length; i++)
                {
                    if (resultColumns[i].T().Equals("Success"))
                    {
                        successIndex = i;
                    }
                    else if (resultColumns[i].T().Equals("ErrorStatusCode"))
                    {
                        statusCodeIndex = i;
                    }
                    else if (resultColumns[i].T().Equals("ErrorMessage"))
                    {
                        messageIndex = i;
                    }
                    else if (resultColumns[i].T().Equals("ErrorDescription"))
                    {
                        descriptionIndex = i;
                    }
                    else if (resultColumns[i].T().Equals("Id"))
                    {
                        idIndex = i;
                    }
                }
                this.resultColumnIndexes.k("Success", successIndex);
                this.resultColumnIndexes.k("ErrorStatusCode", statusCodeIndex);
                this.resultColumnIndexes.k("ErrorMessage", messageIndex);
                this.resultColumnIndexes.k("ErrorDescription", descriptionIndex);
                // The Id position is stored under the lower-case key 'id', which is the key read
                // back when filling values.
                this.resultColumnIndexes.k("id", idIndex);
            }

            iNg xpathMap = new iNg();
            iwB parser = new iwB(this.Context);
            // xpathMap pairs paths under each Result element with the record attribute names read
            // below: methodid, errorcode and errortext.
            xpathMap.V("/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result@ID", "methodid");
            xpathMap.V("/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/ErrorCode", "errorcode");
            xpathMap.V("/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/ErrorText", "errortext");
            parser.k(xpathMap, "/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result", false);
            parser.I(soapResponse);
            parser.D();

            iNd<iVc> records = parser.C();
            for (int i = 0; i < records.E(); i++)
            {
                iVc record = records.I(i);
                string methodId = record.GetAttr("methodid");
                string errorCode = record.GetAttr("errorcode");
                // Success means the exact code 0x00000000. When the code starts with '0x', imB.B
                // is applied from index 2 before the value goes to ikt.s, whose result becomes the
                // status code.
                bool success = errorCode.Equals("0x00000000");
                if (errorCode.IndexOf("0x") == 0)
                {
                    errorCode = imB.B(errorCode, 2);
                }
                int statusCode = (int)ikt.s(errorCode);
                // Successful records report 'Success!', and failures use errortext. The same text
                // is reused as the description.
                string message = (success ? "Success!" : record.GetAttr("errortext"));
                string description = message;
                // The id comes from the part of methodid before its first comma; for example,
                // '1,Update' gives '1'.
                string id = imB.B(methodId, 0, methodId.IndexOf(","));
                // values has five slots, one per cached index. success is written as the C# bool
                // text 'True' or 'False'.
                string[] values = new string[5];
                values[this.resultColumnIndexes.l("Success")] = success + "";
                values[this.resultColumnIndexes.l("ErrorStatusCode")] = statusCode + "";
                values[this.resultColumnIndexes.l("ErrorMessage")] = message;
                values[this.resultColumnIndexes.l("ErrorDescription")] = description;
                values[this.resultColumnIndexes.l("id")] = id;
                this.tempTables.a("LastResultInfo", resultColumns, values);
            }
        }

        /// <summary>
        /// Runs SU with the list name, sysresults TRUE and the connection object, passing procedure
        /// as the callback. It then reads every row in Results and maps each lower-cased ColumnName
        /// to its internalcolumnname and systemdatatype. It depends on procedure's callback adding
        /// rows to this instance's Results.
        /// </summary>
        protected internal iNg GetColumnInfo(string tableName, Um procedure)
        {
            iNg columns = new iNg();
            iyw languageService = (iyw)this.Context.Sn("language.service");
            iVc connection = languageService.nq("_connection");
            iVc input = this.Context.ng();
            input.SetAttr("query:table", tableName);
            input.SetAttr("sysresults", "TRUE");
            input.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
            ((ill)(object)this.Context).YU(new SU(), input, procedure);
            for (int i = 0; i < Results.V(); i++)
            {
                ilJ row = (ilJ)Results.T(i);
                string columnName = row.r("ColumnName");
                SpsFieldInfo field = new SpsFieldInfo(row.r("internalcolumnname"), row.r("systemdatatype"));
                columns.V(columnName.ToLower(), field);
            }
            return columns;
        }

        /// <summary>
        /// A value for which iOc.UM returns true is returned unchanged. Otherwise, if the value
        /// contains ';#', imB.B is applied with the position just past that marker; in '5;#Title'
        /// the marker is at 1, so the position is 3.
        /// </summary>
        protected internal string TrimLookupValue(string value)
        {
            if (!iOc.UM(value))
            {
                int index = value.IndexOf(";#");
                if (index >= 0)
                {
                    value = imB.B(value, 0, index + 2);
                }
            }
            return value;
        }

        /// <summary>
        /// Runs the select through Sz with an empty connection attribute and procedure as the
        /// callback. Results is cleared first so it holds only rows from this select.
        /// </summary>
        private void ExecuteSelect(string query, Um procedure)
        {
            try
            {
                SS select = new Sz();
                iVc input = this.Context.ng();
                input.SetAttr("query", query);
                input.SetAttr("connection", "");
                Results.Clear();
                ((ill)(object)this.Context).Z(select, input, procedure, null);
            }
            catch (ilc ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Shared row buffer that the subclass Hd callbacks append to and that GetColumnInfo and
        /// TryBulkOperation read.
        /// </summary>
        protected internal iNV Results = new iNV();
        protected internal ilr Context = null;
        protected internal iVc Parameters = null;
        /// <summary>
        /// Created lazily by whichever of TryBulkOperation or ProcessBatchResults needs it first.
        /// </summary>
        private tt tempTables = null;
        /// <summary>
        /// Cache of LastResultInfo column positions, filled on the first ProcessBatchResults call
        /// and kept for the life of the instance.
        /// </summary>
        private iNJ<string, int> resultColumnIndexes = null;
    }

    /// <summary>
    /// Pairs a list column's internal name with its system data type (Format), as GetColumnInfo
    /// receives them from the SU column query.
    /// </summary>
    internal sealed class SpsFieldInfo
    {
        public string InternalName;
        public string Format;

        public SpsFieldInfo(string internalName, string format)
        {
            this.InternalName = internalName;
            this.Format = format;
        }
    }
}
