/*
 * Runs an insert request against Dynamics CRM, taking a batched path when the query element has an
 * INSERTSELECT value and a single-record path otherwise. The single path stores each input on
 * this.o under "new:" plus its lower-cased name, then looks up the internal table name and column
 * metadata. It turns matching inputs into indexed property entries and sends them through
 * RunEntityOperation, which picks other operations for listmember and campaignitem. The batched
 * path reads a temporary table and sends its rows in groups through RunCreate. fb collects every
 * returned result into results.
 */
using System;

namespace valritec
{
    internal class ASl : AWW, VV, eU
    {
        internal AjS languageService;

        internal Ayy queryElement;

        /// <summary>
        /// Filled by fb. InsertSingle clears it before each call whose output it reads; InsertBulk
        /// lets it grow across batches so every outcome is kept for reporting.
        /// </summary>
        internal AhD results = new AhD();

        public string wD()
        {
            AUm info = new AUm();
            info.gE("<rsb:info       desc='Executes the post method.'>");
            info.gE("<input name='*' desc='Inputs may vary for various operations.' />");
            info.gE("</rsb:info>");
            string description = info.ToString();
            return description;
        }

        /// <summary>
        /// Same setup order as the other request handlers. When Any.Rx is false for the
        /// INSERTSELECT value, that text goes to InsertBulk; otherwise InsertSingle runs.
        /// </summary>
        public void fT(Amj request)
        {
            this.Q(request);
            ASB operations = ASB.j(this.cjj);
            this.G(operations);
            this.languageService = (AjS)request.Vg("language.service");
            this.queryElement = this.languageService.Nh("_query");
            string insertSelect = this.queryElement.GetAttr("INSERTSELECT");
            if (Any.Rx(insertSelect))
            {
                this.InsertSingle(request, operations);
                return;
            }
            else
            {
                this.InsertBulk(insertSelect, request, operations);
                return;
            }
        }

        /// <summary>
        /// Batches rows the same way as the update path, but this.P gets null for the id list and
        /// each outcome's own id field is reported. Rows past the last returned outcome are
        /// reported as failed with an empty id and status "0".
        /// </summary>
        private void InsertBulk(string insertSelect, Amj request, ASB operations)
        {
            string table;
            string tempTable;
            int batchCount;
            int index;
            string statusCode;
            string message;
            if (!cjk)
            {
                throw AWp.a("ExecutePostExceptions", "Batch INSERT queries (INSERT-SELECT) aren't supported in CRM 4.0 and 2011.", new object[0]);
            }
            table = request.Vf("Table").ToLower();
            if (Any.kt("listmember", table) || Any.kt("campaignitem", table))
            {
                string errorCode = "ExecutePostExceptions";
                string errorMessage = "The table '{0}' does not support BULK operations.";
                object[] errorArgs = new object[] { table };
                throw AWp.a(errorCode, errorMessage, errorArgs);
            }
            tempTable = "";
            // The temporary table name is whatever AUB.v returns from the index just past the
            // first case-sensitive " FROM ". If none is found after the start, the Any.Rx check
            // below throws.
            if (insertSelect.IndexOf(" FROM ") > 0)
            {
                tempTable = AUB.v(insertSelect, insertSelect.IndexOf(" FROM ") + 6);
            }
            if (Any.Rx(tempTable))
            {
                throw AWp.a("ExecutePostExceptions", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
            }
            Ayy[] rows = this.c(request, tempTable);
            int batchSize = this.I();
            int length = (int)rows.Length;
            // Ceiling division: 7 rows in batches of 3 give 7/3 + 1 = 3 batches, covering 0..2,
            // 3..5 and 6..8.
            if (length % batchSize != 0)
            {
                batchCount = (length / batchSize) + 1;
            }
            else
            {
                batchCount = length / batchSize;
            }
            for (int i = 0; i < batchCount; i++)
            {
                this.P(rows, false, i * batchSize, ((i + 1) * batchSize) - 1, table, null);
                this.RunCreate(operations);
            }
            ex[] columns = this.e(request);
            for (int j = 0; j < this.results.Y(); j++)
            {
                Amo result = (Amo)this.results.c(j);
                string id = result.n("id");
                bool success = Any.kg(result.n("success"), false);
                statusCode = Any.kP(result.n("errors_statuscode"), "");
                message = Any.kP(result.n("errors_message"), "");
                this.A(request, id, success, statusCode, message, columns);
            }
            if ((int)rows.Length > this.results.Y())
            {
                for (index = this.results.Y(); index < (int)rows.Length; index++)
                {
                    Amj failedRequest = request;
                    string id = "";
                    string failedStatusCode = "0";
                    string failedMessage = "Dynamics CRM did not {0} this record due to a previous error.";
                    object[] failedArgs = new object[] { "ADD" };
                    this.A(failedRequest, id, false, failedStatusCode, AWp.H(failedMessage, failedArgs), columns);
                }
            }
            request.Mu("success", "true");
            request.Nb();
            this.p(request, tempTable);
        }

        /// <summary>
        /// Builds and sends one insert. A key value is kept as newid only when r is false.
        /// statuscode, statecode and read-only columns with a value are refused. Every other column
        /// with an input becomes an indexed property entry.
        /// </summary>
        private void InsertSingle(Amj request, ASB operations)
        {
            string columnName;
            string value;
            string[] names = this.o.ListAttrs();
            Ayy connection = this.languageService.Nh("_connection");
            bool useDisplayNames = Any.kg(connection.GetAttr("usedisplaynames"), false);
            for (int i = 0; i < (int)names.Length; i++)
            {
                bool include = true;
                string attrValue = this.o.GetAttr(names[i]);
                // Routing and control inputs are left out. Every other input is copied under
                // "new:" plus its lower-cased name, so FirstName becomes new:firstname.
                if (AUB.m(names[i], "table") || AUB.m(names[i], "@x-http-method") || AUB.m(names[i], "querylocator") || AUB.m(names[i], "externalidcolumn") || AUB.m(names[i], "callerid"))
                {
                    include = false;
                }
                if (include)
                {
                    this.o.SetAttr(string.Concat("new:", names[i].ToLower()), attrValue);
                }
            }
            this.results.Clear();
            this.o.SetAttr("tablename", request.Vf("Table"));
            this.o.SetAttr("entityset", request.Vf("Table"));
            ((Ami)request).Xg(new VW(), this.o, this);
            for (int j = 0; j < this.results.Y(); j++)
            {
                Amo table = (Amo)this.results.c(j);
                if (!table.n("tablename").ToLower().Equals(request.Vf("Table").ToLower()))
                {
                    continue;
                }
                this.o.SetAttr("internaltablename", this.m(table.n("internaltablename")));
                this.o.SetAttr("query:table", this.m(table.n("internaltablename")));
                break;
            }
            // Cleared so only the column rows from the Ve call follow.
            this.results.Clear();
            int propertyIndex = 0;
            ((Ami)request).Xg(new Ve(), this.o, this);
            for (int k = 0; k < this.results.Y(); k++)
            {
                Amo column = (Amo)this.results.c(k);
                if (useDisplayNames)
                {
                    columnName = Any.Ra(column.n("columnname")).ToLower();
                }
                else
                {
                    columnName = column.n("columnname").ToLower();
                }
                // Input is matched by lower-cased name. Columns with no value are skipped
                // silently.
                value = this.o.GetAttr(string.Concat("new:", columnName));
                if (Any.Rx(value))
                {
                    continue;
                }
                // A key column with no input never reaches this check because of the continue
                // above.
                if (column.n("IsKey").ToLower().Equals("true"))
                {
                    if (!r)
                    {
                        this.o.SetAttr("newid", value);
                    }
                    else
                    {
                        throw AWp.a("ExecutePostException", "The Id cannot be specified when inserting an entity in Dynamics CRM.", new object[0]);
                    }
                }
                else if (!column.n("IsReadOnly").ToLower().Equals("true"))
                {
                    // statuscode and statecode are refused with their own messages. A read-only
                    // column is refused by the outer check before these two are looked at.
                    if (!column.n("internalcolumnname").ToLower().Equals("statuscode"))
                    {
                        if (!column.n("internalcolumnname").ToLower().Equals("statecode"))
                        {
                            this.o.SetAttr("propertytype", column.n("DataSourceDataType"), propertyIndex);
                            this.o.SetAttr("propertyname", column.n("OriginalName"), propertyIndex);
                            // Picklist text goes through AWW.a only when the column has Values and
                            // Any.kg on UseNameForPickListValue (default argument true) is true;
                            // otherwise the raw value is sent.
                            bool useNameForPickList = Any.kg(connection.GetAttr("UseNameForPickListValue"), true);
                            if (!Any.Rx(column.n("Values")) && useNameForPickList)
                            {
                                this.o.SetAttr("propertyvalue", AWW.a(column.n("OriginalName"), column.n("DataSourceDataType"), value, column.n("Values"), null), propertyIndex);
                            }
                            else
                            {
                                this.o.SetAttr("propertyvalue", value, propertyIndex);
                            }
                            propertyIndex++;
                        }
                        else
                        {
                            throw AWp.a("ExecutePostException", "The data could not be inserted: The StateCode was specified. Update the StateCode after the insert.", new object[0]);
                        }
                    }
                    else
                    {
                        throw AWp.a("ExecutePostException", "The data could not be inserted: The StatusCode was specified. Update the StatusCode after the insert.", new object[0]);
                    }
                }
                else
                {
                    string errorCode = "ExecutePostException";
                    string errorMessage = "Could not update the read-only column {0}.";
                    object[] errorArgs = new object[] { column.n("ColumnName") };
                    throw AWp.a(errorCode, errorMessage, errorArgs);
                }
            }
            // When an internal name was found, it replaces table on this.o before the operation is
            // sent.
            if (!Any.Rx(this.o.GetAttr("internaltablename")))
            {
                this.o.SetAttr("table", this.o.GetAttr("internaltablename"));
            }
            this.results.Clear();
            // For each result, its Id is set on the request with Mu, followed by request.Nb.
            this.RunEntityOperation(operations);
            for (int l = 0; l < this.results.Y(); l++)
            {
                Amo result = (Amo)this.results.c(l);
                request.Mu("Id", result.n("Id"));
                request.Nb();
            }
        }

        /// <summary>
        /// Chooses the operation by the table read from this.S: operations.VD() by default, Vu for
        /// listmember and VP for campaignitem. The two special tables copy link ids from "new:"
        /// inputs onto this.o and call this.a on it. Throws when Any.Rx is true for the table name.
        /// entityset is set last from this.m(table).
        /// </summary>
        private void RunEntityOperation(ASB operations)
        {
            string table = this.S.Vf("table");
            VV operation = operations.VD();
            if (Any.Rx(table))
            {
                throw AWp.a("ExecuteOperationException", "The table name was not specified.", new object[0]);
            }
            if (table.ToLower().Equals("listmember"))
            {
                operation = operations.Vu();
                // For listmember, the input names depend on usedisplaynames: new:entity and
                // new:marketing_list, or new:entityid_id and new:listid_id.
                if (Any.kg(this.j.GetAttr("usedisplaynames"), true))
                {
                    this.o.SetAttr("entityid", this.S.Vf("new:entity"));
                    this.o.SetAttr("listid", this.S.Vf("new:marketing_list"));
                }
                else
                {
                    this.o.SetAttr("entityid", this.S.Vf("new:entityid_id"));
                    this.o.SetAttr("listid", this.S.Vf("new:listid_id"));
                }
                this.a(this.o);
            }
            else if (table.ToLower().Equals("campaignitem"))
            {
                operation = operations.VP();
                this.o.SetAttr("entityid", this.S.Vf("new:entityid_id"));
                this.o.SetAttr("campaignid", this.S.Vf("new:campaignid_id"));
                this.a(this.o);
            }
            this.o.SetAttr("entityset", this.m(table));
            ((Ami)this.S).Xg(operation, this.o, this);
        }

        /// <summary>
        /// Runs this.a() and then sends this.o with operations.Vr(). InsertBulk calls it once per
        /// batch, right after this.P.
        /// </summary>
        private void RunCreate(ASB operations)
        {
            this.a();
            ((Ami)this.S).Xg(operations.Vr(), this.o, this);
        }

        /// <summary>
        /// Casts the item to Ayp and appends its Y() result to results, which InsertSingle and
        /// InsertBulk read after their Xg calls.
        /// </summary>
        public void fb(Ayy item)
        {
            Amo result = ((Ayp)item).Y();
            this.results.Add(result);
        }
    }
}
