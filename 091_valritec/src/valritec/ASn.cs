/*
 * Runs a delete request against Dynamics CRM. fT first resolves the requested table to its
 * internal name through table metadata. It then takes the batched path when the query element has
 * a DELETESELECT value, and the single-record path otherwise. The batched path writes each batch's
 * ids onto this.o as numbered entityid:request keys through SetBatchIds and pairs returned
 * outcomes with those ids by position. The single path finds the key column, requires its value,
 * and sends the delete through RunEntityOperation.
 */
using System;

namespace valritec
{
    internal class ASn : AWW, VV, eU
    {
        /// <summary>
        /// Filled by fb. fT clears it after the table lookup, and DeleteBulk lets it grow across
        /// batches.
        /// </summary>
        internal AhD results = new AhD();

        public string wD()
        {
            AUm info = new AUm();
            info.gE("<rsb:info       desc='Executes the delete method.'>");
            info.gE("<input name='*' desc='Inputs may vary for various operations.' />");
            info.gE("</rsb:info>");
            string description = info.ToString();
            return description;
        }

        /// <summary>
        /// Unlike the insert and update handlers, this writes the matched internal name straight to
        /// table and query:table. results is cleared after the lookup so both paths start empty.
        /// </summary>
        public void fT(Amj request)
        {
            this.Q(request);
            ASB operations = ASB.j(this.cjj);
            base.G(operations);
            this.results.Clear();
            this.o.SetAttr("tablename", request.Vf("Table"));
            ((Ami)request).Xg(new VW(), this.o, this);
            for (int i = 0; i < this.results.Y(); i++)
            {
                Amo table = (Amo)this.results.c(i);
                if (!table.n("tablename").ToLower().Equals(request.Vf("Table").ToLower()))
                {
                    continue;
                }
                this.o.SetAttr("table", this.m(table.n("internaltablename")));
                this.o.SetAttr("query:table", this.m(table.n("internaltablename")));
                break;
            }
            this.results.Clear();
            AjS languageService = (AjS)request.Vg("language.service");
            Ayy query = languageService.Nh("_query");
            string deleteSelect = query.GetAttr("DELETESELECT");
            if (Any.Rx(deleteSelect))
            {
                this.DeleteSingle(request, operations);
                return;
            }
            else
            {
                this.DeleteBulk(deleteSelect, request, operations);
                return;
            }
        }

        /// <summary>
        /// Keys use the absolute row index. With batch size 100, the second batch covers rows
        /// 100..199, writes entityid:request100 onward and sets entitystartIndex to 100.
        /// entitycount counts only rows whose id passes the Any.Rx check. The i &lt; rows.Length
        /// bound stops a shorter last batch at the end of the array.
        /// </summary>
        private void SetBatchIds(Ayy[] rows, int startIndex, int endIndex, AhD ids)
        {
            if ((int)rows.Length == 0)
            {
                return;
            }
            int count = 0;
            for (int i = startIndex; i <= endIndex && i < (int)rows.Length; i++)
            {
                string id = rows[i].GetAttr("id");
                if (!Any.Rx(id))
                {
                    this.o.SetAttr(string.Concat("entityid:request", i), id);
                    // ids is shared across all batches; outcomes are later matched to it by
                    // position. An empty id is not sent, so it is not added either.
                    ids.Add(id);
                    count++;
                }
            }
            this.o.SetAttr("entitycount", string.Concat(count));
            this.o.SetAttr("entitystartIndex", string.Concat(startIndex));
        }

        /// <summary>
        /// Reads ids from the temporary table named after FROM and sends them in batches of
        /// this.I() with operations.Vi(). Each outcome is then reported under the id at the same
        /// position, and this.p runs last with the temporary table name.
        /// </summary>
        private void DeleteBulk(string deleteSelect, Amj request, ASB operations)
        {
            string table;
            int batchCount;
            int index;
            string statusCode;
            if (!cjk)
            {
                throw AWp.a("ExecuteMergeException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.", new object[0]);
            }
            table = request.Vf("Table").ToLower();
            if (Any.kt("listmember", table) || Any.kt("campaignitem", table))
            {
                string errorCode = "ExecuteDeleteException";
                string errorMessage = "The table '{0}' does not support BULK operations.";
                object[] errorArgs = new object[] { table };
                throw AWp.a(errorCode, errorMessage, errorArgs);
            }
            string tempTable = "";
            if (deleteSelect.IndexOf(" FROM ") > 0)
            {
                tempTable = AUB.v(deleteSelect, deleteSelect.IndexOf(" FROM ") + 6);
            }
            if (Any.Rx(tempTable))
            {
                throw AWp.a("ExecuteDeleteException", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
            }
            Ayy[] rows = this.c(request, tempTable);
            int batchSize = this.I();
            AhD ids = new AhD();
            int length = (int)rows.Length;
            // Ceiling division, as in the other bulk paths: 5 rows in batches of 2 make 5/2 + 1 =
            // 3 batches.
            if (length % batchSize != 0)
            {
                batchCount = (length / batchSize) + 1;
            }
            else
            {
                batchCount = length / batchSize;
            }
            // entityset gets the lower-cased table name once, before all batches.
            this.o.SetAttr("entityset", table);
            for (int i = 0; i < batchCount; i++)
            {
                this.SetBatchIds(rows, i * batchSize, ((i + 1) * batchSize) - 1, ids);
                ((Ami)request).Xg(operations.Vi(), this.o, this);
            }
            ex[] columns = this.e(request);
            for (int j = 0; j < this.results.Y(); j++)
            {
                Amo result = (Amo)this.results.c(j);
                string id = ids.c(j).ToString();
                bool success = Any.kg(result.n("success"), false);
                statusCode = Any.kP(result.n("errors_statuscode"), "");
                string message = Any.kP(result.n("errors_message"), "");
                this.A(request, id, success, statusCode, message, columns);
            }
            // Sent ids with no returned outcome are reported as failed with status "0". This loop
            // reads ids.c(index) for each sent id, so rows with an empty id are not counted.
            if (ids.Y() > this.results.Y())
            {
                for (index = this.results.Y(); index < ids.Y(); index++)
                {
                    Amj failedRequest = request;
                    string id = ids.c(index).ToString();
                    string failedStatusCode = "0";
                    string failedMessage = "Dynamics CRM did not {0} this record due to a previous error.";
                    object[] failedArgs = new object[] { "DELETE" };
                    this.A(failedRequest, id, false, failedStatusCode, AWp.H(failedMessage, failedArgs), columns);
                }
            }
            request.Mu("success", "true");
            request.Nb();
            this.p(request, tempTable);
        }

        /// <summary>
        /// The id comes from the input named like the key column, and primarykey from its
        /// internalcolumnname. If Any.Rx is true for that input, the delete stops before anything
        /// is sent.
        /// </summary>
        private void DeleteSingle(Amj request, ASB operations)
        {
            ((Ami)request).Xg(new Ve(), this.o, this);
            for (int i = 0; i < this.results.Y(); i++)
            {
                Amo column = (Amo)this.results.c(i);
                if (column.n("IsKey").ToLower().Equals("true"))
                {
                    if (Any.Rx(this.o.GetAttr(column.n("columnname"))))
                    {
                        throw AWp.a("ExecuteDeleteException", "The Id must be specified to delete an entity in Dynamics CRM.", new object[0]);
                    }
                    else
                    {
                        this.o.SetAttr("id", this.o.GetAttr(column.n("columnname")));
                        this.o.SetAttr("primarykey", column.n("internalcolumnname"));
                    }
                }
            }
            this.results.Clear();
            this.RunEntityOperation(operations);
            // For each result, the request gets an id row and then a row built from the result, so
            // request.Nb runs twice per result.
            for (int j = 0; j < this.results.Y(); j++)
            {
                request.Mu("id", this.o.GetAttr("id"));
                request.Nb();
                Amo result = (Amo)this.results.c(j);
                Amo row = ((Ayp)request.NP()).Y();
                row.G(result.o());
                request.Nb();
            }
        }

        /// <summary>
        /// The default operation is operations.VT(). listmember uses VO and campaignitem uses Vb,
        /// each after this.a(this.o). Throws when Any.Rx is true for the table from this.S;
        /// otherwise entityset is set from this.m(table) before the call.
        /// </summary>
        private void RunEntityOperation(ASB operations)
        {
            VV operation = operations.VT();
            string table = this.S.Vf("table");
            if (Any.Rx(table))
            {
                throw AWp.a("ExecuteOperationException", "The table name was not specified.", new object[0]);
            }
            if (table.ToLower().Equals("listmember"))
            {
                operation = operations.VO();
                this.a(this.o);
            }
            else if (table.ToLower().Equals("campaignitem"))
            {
                operation = operations.Vb();
                this.a(this.o);
            }
            this.o.SetAttr("entityset", this.m(table));
            ((Ami)this.S).Xg(operation, this.o, this);
        }

        /// <summary>
        /// Casts the item to Ayp and appends its Y() result to results, which the delete paths read
        /// after each Xg call.
        /// </summary>
        public void fb(Ayy item)
        {
            Amo result = ((Ayp)item).Y();
            this.results.Add(result);
        }
    }
}
