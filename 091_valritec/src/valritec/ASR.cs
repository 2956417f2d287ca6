/*
 * Runs an update request against Dynamics CRM. A query element with an UPDATESELECT value selects
 * the batched path; otherwise one record is updated. Both paths write table names, the key id and
 * indexed propertytype/propertyname/propertyvalue entries onto this.o. They then pass this.o to
 * request.Xg together with an operation object and this instance. After each Xg call the code
 * reads the results list that fb fills, clearing it first when a call's output must be read on its
 * own. The single path resolves the internal table name and column metadata first, and sends
 * StateCode/StatusCode changes through a separate operation.
 */
using System;

namespace valritec
{
    internal class ASR : AWW, VV, eU
    {
        /// <summary>
        /// Set in fT from the request's "language.service" value. UpdateSingle reads the _query and
        /// _connection elements from it.
        /// </summary>
        internal AjS languageService;

        internal Ayy queryElement;

        /// <summary>
        /// Outcomes collected by fb. UpdateSingle clears it before each Xg call so metadata rows
        /// and operation results never mix. UpdateBulk lets it grow across batches so that entry j
        /// lines up with entry j of the id list.
        /// </summary>
        internal AhD results = new AhD();

        /// <summary>
        /// Names of the input attributes kept by UpdateSingle. columnValues holds their values at
        /// the same index, and the column-matching loop relies on that pairing.
        /// </summary>
        internal AhD columnNames = new AhD();

        internal AhD columnValues = new AhD();

        /// <summary>
        /// Returns the rsb:info block built line by line through AUm.gE, which declares a wildcard
        /// input.
        /// </summary>
        public string wD()
        {
            AUm info = new AUm();
            info.gE("<rsb:info       desc='Executes the merge method.'>");
            info.gE("<input name='*' desc='Inputs may vary for various operations.' />");
            info.gE("</rsb:info>");
            string description = info.ToString();
            return description;
        }

        /// <summary>
        /// Runs this.Q, builds operations from this.cjj and passes it to this.G before the query
        /// element is read, so both paths start from that setup. When Any.Rx is false for the
        /// UPDATESELECT value, that text goes to the batched path; otherwise the single-record path
        /// runs.
        /// </summary>
        public void fT(Amj request)
        {
            this.Q(request);
            ASB operations = ASB.j(this.cjj);
            this.G(operations);
            this.languageService = (AjS)request.Vg("language.service");
            this.queryElement = this.languageService.Nh("_query");
            string updateSelect = this.queryElement.GetAttr("UPDATESELECT");
            if (Any.Rx(updateSelect))
            {
                this.UpdateSingle(request, operations);
                return;
            }
            else
            {
                this.UpdateBulk(updateSelect, request, operations);
                return;
            }
        }

        /// <summary>
        /// Reads the rows of the temporary table named in the UPDATE-SELECT text and sends them in
        /// batches of this.I() rows. It then reports one outcome per row through this.A and
        /// finishes with this.p on the temporary table. It throws before reading any row when cjk
        /// is false, when the table is listmember or campaignitem, or when no table name follows
        /// FROM.
        /// </summary>
        private void UpdateBulk(string updateSelect, Amj request, ASB operations)
        {
            string table;
            int batchCount;
            int index;
            string statusCode;
            if (!cjk)
            {
                throw AWp.a("ExecuteMergeException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.", new object[0]);
            }
            // Lower-cased so the listmember/campaignitem check below matches any casing; the same
            // lower-cased name is passed to this.P for every batch.
            table = request.Vf("Table").ToLower();
            if (Any.kt("listmember", table) || Any.kt("campaignitem", table))
            {
                string errorCode = "ExecuteMergeException";
                string errorMessage = "The table '{0}' does not support BULK operations.";
                object[] errorArgs = new object[] { table };
                throw AWp.a(errorCode, errorMessage, errorArgs);
            }
            string tempTable = "";
            // Only a case-sensitive " FROM " found after the first character counts, and AUB.v
            // gets the index just past it. In "SELECT * FROM tmp", IndexOf returns 8, so AUB.v
            // gets 14, where "tmp" begins. With no match tempTable stays "" and goes to the Any.Rx
            // check.
            if (updateSelect.IndexOf(" FROM ") > 0)
            {
                tempTable = AUB.v(updateSelect, updateSelect.IndexOf(" FROM ") + 6);
            }
            if (Any.Rx(tempTable))
            {
                throw AWp.a("ExecuteMergeException", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
            }
            Ayy[] rows = this.c(request, tempTable);
            int batchSize = this.I();
            AhD ids = new AhD();
            int length = (int)rows.Length;
            // Ceiling division. With 250 rows and a batch size of 100 the remainder is 50, so
            // 250/100 + 1 = 3 batches; 200 rows give exactly 2. Zero rows give zero batches. A
            // batch size of 0 makes the % operator throw DivideByZeroException.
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
                // Each batch covers the inclusive index range i*batchSize to (i+1)*batchSize-1.
                // With 250 rows and size 100 the last range is 200..299, which runs past the end
                // of rows. The same ids list is passed for all batches.
                this.P(rows, true, i * batchSize, ((i + 1) * batchSize) - 1, table, ids);
                this.a();
                ((Ami)request).Xg(operations.Vh(), this.o, this);
            }
            // Outcomes are paired with ids by position: entry j of results is reported under entry
            // j of ids.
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
            // Rows beyond the number of returned outcomes are reported as failed with an empty id
            // and status "0". For example, 250 rows and 180 outcomes give 70 such reports.
            if ((int)rows.Length > this.results.Y())
            {
                for (index = this.results.Y(); index < (int)rows.Length; index++)
                {
                    Amj failedRequest = request;
                    string id = "";
                    string failedStatusCode = "0";
                    string failedMessage = "Dynamics CRM did not {0} this record due to a previous error.";
                    object[] failedArgs = new object[] { "UPDATE" };
                    this.A(failedRequest, id, false, failedStatusCode, AWp.H(failedMessage, failedArgs), columns);
                }
            }
            // The success row is set only after all per-row reports, and this.p runs last with the
            // temporary table name.
            request.Mu("success", "true");
            request.Nb();
            this.p(request, tempTable);
        }

        /// <summary>
        /// Builds and sends one update by pairing input attributes with the table's column
        /// metadata. The key column supplies the id, and other matching inputs become indexed
        /// property entries. Columns listed in NullUpdates that have no input are sent empty.
        /// Throws for listmember and campaignitem, a missing key value, a read-only column, or a
        /// mix of state/status and other fields.
        /// </summary>
        private void UpdateSingle(Amj request, ASB operations)
        {
            string[] names = this.o.ListAttrs();
            Ayy query = this.languageService.Nh("_query");
            Ayy connection = this.languageService.Nh("_connection");
            string nullUpdates = query.GetAttr("NullUpdates");
            bool useDisplayNames = Any.kg(connection.GetAttr("usedisplaynames"), false);
            // Lower-cased to match columnName, which both branches below lower-case.
            nullUpdates = nullUpdates.ToLower();
            for (int i = 0; i < (int)names.Length; i++)
            {
                bool include = true;
                string value = this.o.GetAttr(names[i]);
                if (AUB.m(value, "table") || AUB.m(value, "@x-http-method") || AUB.m(value, "querylocator") || AUB.m(value, "externalidcolumn") || AUB.m(value, "callerid"))
                {
                    include = false;
                }
                if (include)
                {
                    this.columnNames.Add(names[i]);
                    this.columnValues.Add(value);
                }
            }
            this.results.Clear();
            // Table metadata is requested with tablename and entityset set to the requested table.
            // The first result whose tablename matches it, ignoring case, supplies
            // internaltablename and query:table and ends the loop.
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
            // When no metadata row matched, the requested table name itself, passed through
            // this.m, is used instead.
            if (Any.Rx(this.o.GetAttr("internaltablename")))
            {
                this.o.SetAttr("internaltablename", this.m(request.Vf("table")));
                this.o.SetAttr("query:table", this.m(request.Vf("table")));
            }
            if (request.Vf("table").ToLower().Equals("listmember"))
            {
                throw AWp.a("ExecuteMergeException", "The ListMember table does not support the update operation", new object[0]);
            }
            if (request.Vf("table").ToLower().Equals("campaignitem"))
            {
                throw AWp.a("ExecuteMergeException", "The CampaignItem table does not support the update operation.", new object[0]);
            }
            // Reset before the column metadata pass, so primarykey holds a name only if some
            // column reports IsKey true.
            this.o.SetAttr("primarykey", "");
            this.results.Clear();
            ((Ami)request).Xg(new Ve(), this.o, this);
            int propertyIndex = 0;
            for (int k = 0; k < this.results.Y(); k++)
            {
                Amo column = (Amo)this.results.c(k);
                // For a key column, the input under its columnname must not test true with Any.Rx,
                // or the update is refused. Otherwise that input becomes id and the column's
                // originalname becomes primarykey.
                if (column.n("IsKey").ToLower().Equals("true"))
                {
                    this.o.SetAttr("primarykey", column.n("originalname"));
                    if (Any.Rx(this.o.GetAttr(column.n("columnname"))))
                    {
                        string errorCode = "ExecuteMergeException";
                        string errorMessage = "The {0} column must be specified to update an entity in Dynamics CRM.";
                        object[] errorArgs = new object[] { column.n("columnname") };
                        throw AWp.a(errorCode, errorMessage, errorArgs);
                    }
                    else
                    {
                        this.o.SetAttr("id", this.o.GetAttr(column.n("columnname")));
                    }
                }
                else
                {
                    // With usedisplaynames on, the column name passed through Any.Ra is compared
                    // instead of the raw column name. Either way the comparison is on lower-case
                    // text.
                    string columnName = (useDisplayNames ? Any.Ra(column.n("columnname")).ToLower() : column.n("columnname").ToLower());
                    bool found = false;
                    // The loop does not stop at the first match, so two input names that
                    // lower-case to the same column each add a property entry.
                    for (int index = 0; index < this.columnNames.Y(); index++)
                    {
                        string name = this.columnNames.c(index).ToString().ToLower();
                        if (name.Equals(columnName))
                        {
                            // propertyIndex advances only when an entry is written, which keeps
                            // propertytype, propertyname and propertyvalue aligned at the same
                            // index.
                            this.o.SetAttr("propertytype", column.n("DataSourceDataType"), propertyIndex);
                            this.o.SetAttr("propertyname", column.n("OriginalName"), propertyIndex);
                            if (!column.n("isreadonly").ToLower().Equals("true"))
                            {
                                string internalName = column.n("internalcolumnname").ToLower();
                                bool useNameForPickList = Any.kg(connection.GetAttr("UseNameForPickListValue"), true);
                                // Text is converted through AWW.a only when the column has Values,
                                // Any.kg on UseNameForPickListValue (default argument true) is
                                // true, and the column is neither statuscode nor statecode.
                                // Otherwise the input text is sent as given.
                                if (!internalName.Equals("statuscode") && !internalName.Equals("statecode") && !Any.Rx(column.n("values")) && useNameForPickList)
                                {
                                    this.o.SetAttr("propertyvalue", AWW.a(column.n("OriginalName"), column.n("DataSourceDataType"), this.columnValues.c(index).ToString(), column.n("Values"), null), propertyIndex);
                                }
                                else
                                {
                                    this.o.SetAttr("propertyvalue", this.columnValues.c(index).ToString(), propertyIndex);
                                }
                                propertyIndex++;
                                found = true;
                            }
                            else
                            {
                                string errorCode = "ExecuteMergeException";
                                string errorMessage = "Could not update the read-only column {0}.";
                                object[] errorArgs = new object[] { columnName };
                                throw AWp.a(errorCode, errorMessage, errorArgs);
                            }
                        }
                    }
                    if (!found)
                    {
                        // NullUpdates is a comma list matched after lower-casing and trimming:
                        // "Fax, Telephone2" becomes "fax, telephone2" and matches the columns fax
                        // and telephone2. Such a column is sent with an empty value, and a
                        // null:<column> flag is set to true.
                        if (System.Array.Exists(nullUpdates.Split(','), n => n.Trim().Equals(columnName)))
                        {
                            this.o.SetAttr("propertytype", column.n("DataSourceDataType"), propertyIndex);
                            this.o.SetAttr("propertyname", column.n("OriginalName"), propertyIndex);
                            this.o.SetAttr("propertyvalue", "", propertyIndex);
                            this.o.SetAttr(string.Concat("null:", columnName), "true");
                            propertyIndex++;
                        }
                    }
                }
            }
            // Classifies the written properties. statecode and statuscode copy their values to
            // StateCode and StatusCode and mark a state change; any other name marks an other
            // change. The check below refuses the two kinds together.
            bool stateChange = false;
            bool otherChange = false;
            for (int l = 0; l < this.o.GetAttrCount("propertyname"); l++)
            {
                string propertyName = this.o.GetAttr("propertyname", l).ToLower();
                if (propertyName.Equals("statecode"))
                {
                    this.o.SetAttr("StateCode", this.o.GetAttr("propertyvalue", l));
                    stateChange = true;
                }
                else if (!propertyName.Equals("statuscode"))
                {
                    otherChange = true;
                }
                else
                {
                    this.o.SetAttr("StatusCode", this.o.GetAttr("propertyvalue", l));
                    stateChange = true;
                }
            }
            if (!Any.Rx(this.o.GetAttr("internaltablename")))
            {
                this.o.SetAttr("table", this.o.GetAttr("internaltablename"));
            }
            if (stateChange && otherChange)
            {
                throw AWp.a("ExecuteMergeException", "You cannot include any other fields when updating StateCode and StatusCode.", new object[0]);
            }
            this.results.Clear();
            // A state change is sent with an Axj operation, and each result is handed to a row
            // taken from request.NP(). The other path uses operations.VA() and also sets Id on
            // each such row.
            if (stateChange)
            {
                ((Ami)request).Xg(new Axj(), this.o, this);
                for (int m = 0; m < this.results.Y(); m++)
                {
                    Amo result = (Amo)this.results.c(m);
                    Amo row = ((Ayp)request.NP()).Y();
                    row.G(result.o());
                    request.Nb();
                }
                return;
            }
            else
            {
                ((Ami)request).Xg(operations.VA(), this.o, this);
                for (int n = 0; n < this.results.Y(); n++)
                {
                    Amo result = (Amo)this.results.c(n);
                    Amo row = ((Ayp)request.NP()).Y();
                    row.G(result.o());
                    row.MC("Id", this.o.GetAttr("Id"));
                    request.Nb();
                }
                return;
            }
        }

        /// <summary>
        /// Casts the item to Ayp and appends the Amo from its Y() to results. The loops above read
        /// results after each Xg call that was given this instance.
        /// </summary>
        public void fb(Ayy item)
        {
            Amo result = ((Ayp)item).Y();
            this.results.Add(result);
        }
    }
}
