/*
 * Runs delete, update (merge) and insert operations for a named table by filling the shared input
 * object this.o and handing it to request Wt calls. Every Qh first calls s(request), builds
 * services with Bnn.M(clz) and passes them to q. It then picks a single-record path or a bulk path
 * depending on whether the "_query" item holds a DELETESELECT, UPDATESELECT or INSERTSELECT text.
 * Single paths look up the table's internal name through a wJ call and its column metadata through
 * a wV call, then send one operation. Bulk paths split the rows returned by L into batches, report
 * each record's outcome through c and end with A. Rows from each Wt call, which is passed this,
 * come back through QG into the results list, so each step clears that list before the call whose
 * rows it reads.
 */
namespace ralriRen
{
    using System;
    using System.Windows.Forms;
    using System.Web;
    using System.Web.Security;
    using zenrizo;
    using dratenix;
    using rms150A;
    using Tk = zenrizo;
    
    /// <summary>
    /// NX returns a new BSQ on every call; it caches nothing.
    /// </summary>
    internal sealed class BSC : xn
    {
        public override xB NX()
        {
            xB factory = new BSQ();
            return factory;
        }
    }
    

    /// <summary>
    /// Delete handler: resolves the table, then deletes either the single record whose key column
    /// is among the inputs, or every row of a temporary table, batch by batch.
    /// </summary>
    internal class BSV : BnH, wT, An
    {
        /// <summary>
        /// Returns an rsb:info block that describes the delete and declares a wildcard input, so
        /// any input name is accepted.
        /// </summary>
        public string NV()
        {
            BEA builder=new BEA();
            builder.tD("<rsb:info"+"       desc='Executes the delete method.'>");
            builder.tD("<input name='*' desc='Inputs may vary for various operations.' />");
            builder.tD("</rsb:info>");
            string info=builder.ToString();
            return info;
        }

        /// <summary>
        /// The order is fixed: s and q must run before this.o is filled, and "table" must be
        /// resolved before either delete path runs.
        /// </summary>
        public void Qh(BuM request)
        {
            s(request);
            Bnn services=Bnn.M(clz);
            base.q(services);
            
            // The list is cleared so that only rows from the following wJ call are scanned below.
            results.Clear();
            this.o.NV("tablename", request.bQ("Table"));
            ((Bul)(object)request).Wt((wJ)(new wJ()), this.o, this);
            for (int index=0;index<results.g();index++)
            {
                BQg row=(BQg)results.n(index);
                // Names are compared case-insensitively and the loop stops at the first match, so
                // "Account" picks the row whose tablename is "account"; when nothing matches,
                // "table" is not set here.
                if (row.f("tablename").ToLower().Equals(request.bQ("Table").ToLower()))
                {
                    this.o.NV("table", d(row.f("internaltablename")));
                    this.o.NV("query:table", d(row.f("internaltablename")));
                    break;
                }
            }
            results.Clear();
            BiE languageService=(BiE)request.bt("language.service");
            BTA queryItem=languageService.YD("_query");
            // An empty DELETESELECT means a plain delete of one record; any other text is treated
            // as a bulk delete whose source rows come from a temporary table.
            string selectQuery=queryItem.tY("DELETESELECT");
            
            if (BYn.kj(selectQuery))
            {
                ExecuteSingleDelete(request, services);
            }
            else
            {
                ExecuteBulkDelete(selectQuery, request, services);
            }
        }

        /// <summary>
        /// Writes one batch of row ids into this.o and appends the same ids to the list shared
        /// across batches; endIndex is inclusive.
        /// </summary>
        private void AddBatchIds(BTA[] rows, int startIndex, int endIndex, BVw ids)
        {
            if (rows.Length == 0)
            {
                
            }
            else
            {
                int count=0;
                // The index < rows.Length test clips the last batch: with 250 rows and a batch
                // size of 100, the call for 200..299 stops at 249.
                for (int index=startIndex;index<=endIndex && index<rows.Length;index++)
                {
                    string id=rows[index].tY("id");
                    if(!BYn.kj(id))
                    {
                        // Keys use the absolute row index, for example entityid:request200 in the
                        // third batch, and entitystartIndex records where the batch starts.
                        this.o.NV("entityid:request"+index, id);
                        ids.Add(id);
                        count++;
                    }
                }
                // entitycount holds only ids that were written, so rows with an empty id lower it
                // below the batch size.
                this.o.NV("entitycount", ""+count);
                this.o.NV("entitystartIndex", ""+startIndex);
            }
        }

        private void ExecuteBulkDelete(string query, BuM request, Bnn services)
        {
            // Bulk deletes are rejected unless base.g is true.
            if (!base.g)
            {
                throw Bni.i("ExecuteMergeException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.");
            }
            string table = request.bQ("Table").ToLower();
            // The table name was lowercased above, so these two tables are refused whatever case
            // the request used.
            if(BYn.SL("listmember", table)||BYn.SL("campaignitem", table))
            {
                throw Bni.i("ExecuteDeleteException", "The table '{0}' does not support BULK operations.", table);
            }
            string tempTable = "";
            // The search is case-sensitive and needs a space before FROM at a position past zero,
            // so a query that writes " from " in lowercase ends with the exception below.
            if(query.IndexOf(" FROM ") > 0)
            {
                // 6 is the length of " FROM "; the position right after it is handed to BEM.f,
                // whose result is used as the temporary table name.
                tempTable=BEM.f(query, query.IndexOf(" FROM ")+6);
            }
            
            if (BYn.kj(tempTable))
            {
                throw Bni.i("ExecuteDeleteException", "Unable to determine the name of the temporary table used to perform the bulk operation.");
            }
            //get fetch results
            BTA[] rows = L(request, tempTable);
            //break results up into groups of the batch size and execute
            int batchSize=B();
            BVw ids=new BVw();
            int total=rows.Length;
            int batchCount=total%batchSize;
            // Rounds up: 250 rows with a batch size of 100 gives 250 % 100 = 50, so 250 / 100 + 1
            // = 3 batches; 200 rows give exactly 2, and 0 rows give none.
            batchCount=batchCount!=0 ? total/batchSize+1 : total/batchSize;
            // entityset is set once, because every batch targets the same table.
            this.o.NV("entityset", table);
            // Batch b covers rows b*batchSize to (b+1)*batchSize-1, so with a size of 100 the
            // ranges are 0..99, 100..199 and so on.
            for (int batch=0;batch<batchCount;batch++)
            {
                //pass results for this batch
                AddBatchIds(rows, batch*batchSize, (((batch+1)*batchSize)-1), ids);

                //set entity in soap object
                ((Bul)(object)request).Wt(services.tS(), this.o, this);
            }
            //carry forward the list of mappings
            PJ[] mappings = B(request);
            //cycle through result and save each record's outcome
            for (int index=0;index<results.g();index++)
            {
                BQg result=(BQg)results.n(index);
                // Results are paired with ids by position across all batches, which is why one ids
                // list is shared by every AddBatchIds call.
                string id=ids.n(index).ToString();
                // A missing success value counts as false, and missing error fields become empty
                // strings.
                bool success=BYn.Sr(result.f("success"), false);
                string statusCode=BYn.Sd(result.f("errors_statuscode"), "");
                string message=BYn.Sd(result.f("errors_message"), "");
                c(request, id, success, statusCode, message, mappings);
                
            }
            //cycle through retrieved entities and mark anything that wasnt processed [eg has errors]
            if (ids.g()>results.g())
            {
                // Every id past the last returned result is reported as a failure with status "0"
                // and a message naming the DELETE operation.
                for (int index=results.g();index<ids.g();index++) {
                    // Ids are only collected for rows with a non-empty id, so this reads ids at
                    // the position of each sent id and rows with an empty id are not counted.
                    c(request, ""+ids.n(index), false, "0", Bni.v("Dynamics CRM did not {0} this record due to a previous error.", "DELETE"), mappings);
                }
            }
            // The request as a whole is marked successful even when single records failed; each
            // record's outcome has already been reported through c.
            request.mu("success", "true");
            request.YG();

            // A runs only after all outcomes are reported and receives the same temporary table
            // name.
            A(request, tempTable);
        }
        /// <summary>
        /// Finds the key column in the wV metadata, copies the key value from the inputs into "id",
        /// sends the delete and copies each returned row into the request output.
        /// </summary>
        private void ExecuteSingleDelete(BuM request, Bnn services)
        {
            ((Bul)(object)request).Wt((wV)(new wV()), this.o, this);
            for (int index=0;index<results.g();index++)
            {
                BQg column=(BQg)results.n(index);
                // Only the literal text "true" in any case marks a key column; for every key
                // column a non-empty input is required, otherwise the delete is refused.
                if (column.f("IsKey").ToLower().Equals("true"))
                {
                    if (!BYn.kj(this.o.tY(column.f("columnname"))))
                    {
                        this.o.NV("id", this.o.tY(column.f("columnname")));
                        // primarykey takes the internal column name, while the value is read from
                        // the input under the column's plain name.
                        this.o.NV("primarykey", column.f("internalcolumnname"));
                    }
                    else
                    {
                        throw Bni.i("ExecuteDeleteException", "The Id must be specified to delete an entity in Dynamics CRM.");
                    }
                } 
            }
            
            // Metadata rows are cleared so the loop below sees only the rows returned by the
            // delete.
            results.Clear();
            SendDelete(services);
            
            for (int index=0;index<results.g();index++)
            {
                request.mu("id", this.o.tY("id"));
                request.YG();
                BQg result=(BQg)results.n(index);
                // Each returned row is copied into the item from YO, and YG follows, as it does
                // after the id is written.
                BTP item=(BTP)(object)request.YO();
                BQg target=item.U();
                target.P(result.i());
                request.YG();
            }
            
        }
        /// <summary>
        /// Chooses the operation by table: tF by default, tE for listmember and tj for
        /// campaignitem, with U applied to this.o for the last two only.
        /// </summary>
        private void SendDelete(Bnn services)
        {
            wT operation=services.tF();
   
            // The table is read from R rather than this.o, and an empty name stops the delete
            // before anything is sent.
            string table=R.bQ("table");
            if (BYn.kj(table))
            {
                throw Bni.i("ExecuteOperationException", "The table name was not specified.");
            }
            if(table.ToLower().Equals("listmember"))
            {
                operation=services.tE();
                U(this.o);
            }
            else if(table.ToLower().Equals("campaignitem"))
            {
                operation=services.tj();
                U(this.o);
            }
            // entityset is set after the operation is chosen, so it holds d(table) for every
            // table, listmember and campaignitem included.
            this.o.NV("entityset", d(table));
            
            ((Bul)(object)R).Wt(operation, this.o, this);
        }

        /// <summary>
        /// Appends the row of each item passed in to results; the other methods clear and read
        /// results around each Wt call that receives this.
        /// </summary>
        public void QG(BTA item)
        {
            BQg row=((BTP)(object)item).U();
            results.Add(row);
        }
        /// <summary>
        /// Rows from the most recent Wt call; it is reused by metadata lookups, deletes and result
        /// reporting, so it is cleared between them.
        /// </summary>
        internal BVw results=new BVw();
    }
    

    /// <summary>
    /// Minimal handler: its info text is empty, and Qh runs the usual s and q setup and then passes
    /// services.VW() and this.o to mh on the request.
    /// </summary>
    internal class BSE : BnH, wT
    {
        public string NV()
        {
            string info="";
            return info;
        }

        public void Qh(BuM request)
        {
            s(request);
            Bnn services=Bnn.M(clz);
            q(services);
            ((Bul)(object)request).mh(services.VW(), this.o);
        }
    }
    

    /// <summary>
    /// Update handler: sends either one update built from the inputs and column metadata, or
    /// batched updates from a temporary table.
    /// </summary>
    internal class BSJ : BnH, wT, An
    {
        public string NV()
        {
            BEA builder=new BEA();
            builder.tD("<rsb:info"+"       desc='Executes the merge method.'>");
            builder.tD("<input name='*' desc='Inputs may vary for various operations.' />");
            builder.tD("</rsb:info>");
            string info=builder.ToString();
            return info;
        }

        /// <summary>
        /// Both fields are set by Qh, and ExecuteSingleUpdate reads languageService, so Qh must run
        /// first.
        /// </summary>
        internal BiE languageService;
        internal BTA queryItem;
        public void Qh(BuM request)
        {
            s(request);
            Bnn services=Bnn.M(clz);
            q(services);
            languageService=(BiE)request.bt("language.service");
            queryItem=languageService.YD("_query");
            // An empty UPDATESELECT selects the single-record update; any other text is parsed as
            // a bulk source query.
            string selectQuery=queryItem.tY("UPDATESELECT");
            if (BYn.kj(selectQuery))
            {
                ExecuteSingleUpdate(request, services);
            }
            else
            {
                ExecuteBulkUpdate(selectQuery, request, services);
            }
        }

        /// <summary>
        /// Follows the bulk delete steps, but each batch is filled by s with true and the shared
        /// ids list, and is sent with services.tX().
        /// </summary>
        private void ExecuteBulkUpdate(string query, BuM request, Bnn services)
        {
            if (!base.g)
            {
                throw Bni.i("ExecuteMergeException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.");
            }
            string table = request.bQ("Table").ToLower();
            if(BYn.SL("listmember", table) || BYn.SL("campaignitem", table))
            {
                throw Bni.i("ExecuteMergeException", "The table '{0}' does not support BULK operations.", table);
            }
            string tempTable = "";
            if(query.IndexOf(" FROM ") > 0)
            {
                // 6 skips the text " FROM "; the value BEM.f returns from that position is taken
                // as the temporary table name.
                tempTable = BEM.f(query, query.IndexOf(" FROM ")+6);
            }
            if (BYn.kj(tempTable))
            {
                throw Bni.i("ExecuteMergeException", "Unable to determine the name of the temporary table used to perform the bulk operation.");
            }
            //get fetch results
            BTA[] rows = L(request, tempTable);
            //break results up into groups of the batch size and execute
            int batchSize=B();
            BVw ids=new BVw();
            int total=rows.Length;
            int batchCount=total%batchSize;
            // Rounds up in the same way: 101 rows with a batch size of 50 give 101 % 50 = 1, so
            // 101 / 50 + 1 = 3 batches.
            batchCount=batchCount!=0 ? total/batchSize+1 : total/batchSize;
            for (int batch=0;batch<batchCount;batch++)
            {
                //pass results for this batch
                s(rows, true, batch*batchSize, (((batch+1)*batchSize)-1), table, ids);
                // For every batch the order is s, then L(), then the Wt call.
                L();

                //set entity in soap object
                ((Bul)(object)request).Wt(services.tX(), this.o, this);

            }
            //carry forward the list of mappings
            PJ[] mappings = B(request);
            //cycle through result and save each record's outcome
            for (int index=0;index<results.g();index++)
            {
                BQg result=(BQg)results.n(index);
                // Each result is paired with the id at the same position in the ids list passed to
                // s.
                string id=ids.n(index).ToString();
                bool success=BYn.Sr(result.f("success"), false);
                string statusCode=BYn.Sd(result.f("errors_statuscode"), "");
                string message=BYn.Sd(result.f("errors_message"), "");
                c(request, id, success, statusCode, message, mappings);
            }
            //cycle through retrieved entities and mark anything that wasnt processed [eg has errors]
            if (rows.Length>results.g())
            {
                // Rows beyond the number of results are reported as failed UPDATEs with an empty
                // id and status "0".
                for (int index=results.g();index<rows.Length;index++) {
                    c(request, "", false, "0", Bni.v("Dynamics CRM did not {0} this record due to a previous error.", "UPDATE"), mappings);
                }
            }
            // The request is marked successful after every record's outcome has been reported,
            // whether or not records failed.
            request.mu("success", "true");
            request.YG();

            A(request, tempTable);
        }
        /// <summary>
        /// Turns the inputs into indexed propertytype, propertyname and propertyvalue entries for
        /// the non-key columns, takes the id from the key column and sends either a state change or
        /// a plain update.
        /// </summary>
        private void ExecuteSingleUpdate(BuM request, Bnn services)
        {
            string[] names=this.o.bS();
            BTA query=languageService.YD("_query");
            BTA connection=languageService.YD("_connection");
            string nullUpdates=query.tY("NullUpdates");
            bool useDisplayNames=BYn.Sr(connection.tY("usedisplaynames"), false);
            // Lowercased once so it can be matched against the lowercased column names below.
            nullUpdates=nullUpdates.ToLower();

            for (int index=0;index<names.Length;index++)
            {
                bool include=true;
                string value=this.o.tY(names[index]);
                // Control inputs such as the table name, the HTTP method, querylocator,
                // externalidcolumn and callerid are never treated as column values.
                if(BEM.e(names[index], "table") || BEM.e(names[index], "@x-http-method") || BEM.e(names[index], "querylocator") || BEM.e(names[index], "externalidcolumn") || BEM.e(names[index], "callerid"))
                {
                    include=false;
                }
                if (include)
                {
                    // columnNames and columnValues are appended together, so one index refers to
                    // the same input in both lists.
                    columnNames.Add(names[index]);
                    columnValues.Add(value);
                }
            }
            results.Clear();
            this.o.NV("tablename", request.bQ("Table"));
            this.o.NV("entityset", request.bQ("Table"));
            ((Bul)(object)request).Wt((wJ)(new wJ()), this.o, this);
            // Same first-match, case-insensitive lookup as the delete handler, but the result is
            // stored as internaltablename.
            for (int index=0;index<results.g();index++)
            {
                BQg row=(BQg)results.n(index);
                if (row.f("tablename").ToLower().Equals(request.bQ("Table").ToLower()))
                {
                    this.o.NV("internaltablename", d(row.f("internaltablename")));
                    this.o.NV("query:table", d(row.f("internaltablename")));
                    break;
                }
            }
            
            // When no metadata row matched, the table name from the request, passed through d, is
            // used instead.
            if (BYn.kj(this.o.tY("internaltablename")))
            {
                this.o.NV("internaltablename", d(request.bQ("table")));
                this.o.NV("query:table", d(request.bQ("table")));
            }
            
            // These checks run after the table lookup, so a refused update still costs the wJ
            // call.
            if(request.bQ("table").ToLower().Equals("listmember"))
            {
                throw Bni.i("ExecuteMergeException", "The ListMember table does not support the update operation");
            }
            if(request.bQ("table").ToLower().Equals("campaignitem"))
            {
                throw Bni.i("ExecuteMergeException", "The CampaignItem table does not support the update operation.");
            }
            // primarykey is reset before the metadata scan, so a table with no key column leaves
            // it empty rather than holding an earlier value.
            this.o.NV("primarykey", "");
            results.Clear();
            ((Bul)(object)request).Wt((wV)(new wV()), this.o, this);
            int propertyIndex=0;
            for (int index=0;index<results.g();index++)
            {
                BQg column=(BQg)results.n(index);
                if (column.f("IsKey").ToLower().Equals("true"))
                {
                    // The key column's originalname becomes primarykey, and its input value
                    // becomes "id"; an empty value stops the update.
                    this.o.NV("primarykey", column.f("originalname"));
                    if(!BYn.kj(this.o.tY(column.f("columnname"))))
                    {
                        this.o.NV("id", this.o.tY(column.f("columnname")));
                    }
                    else
                    {
                        throw Bni.i("ExecuteMergeException", "The {0} column must be specified to update an entity in Dynamics CRM.", column.f("columnname"));
                    }
                }
                else
                {
                    // With display names enabled, the metadata name is first converted by BYn.kn,
                    // so inputs must use that form of the name to match.
                    string columnName = useDisplayNames ? BYn.kn(column.f("columnname")).ToLower() : column.f("columnname").ToLower();
                    bool found=false;
                    // The scan does not stop at a match, so two inputs whose names differ only in
                    // case each add an entry.
                    for(int inputIndex=0;inputIndex<columnNames.g();inputIndex++)
                    {
                        string inputName=columnNames.n(inputIndex).ToString().ToLower();
                        if(inputName.Equals(columnName))
                        {
                            // propertyIndex advances only when an entry is written, which keeps
                            // the three indexed lists in step.
                            this.o.Wr("propertytype", column.f("DataSourceDataType"), propertyIndex);
                            this.o.Wr("propertyname", column.f("OriginalName"), propertyIndex);
                            // The read-only check comes after type and name are written, so the
                            // exception leaves those two entries behind in this.o.
                            if(column.f("isreadonly").ToLower().Equals("true"))
                            {
                                throw Bni.i("ExecuteMergeException", "Could not update the read-only column {0}.", columnName);
                            }
                            string internalName=column.f("internalcolumnname").ToLower();
                            bool useNameForPickList=BYn.Sr(connection.tY("UseNameForPickListValue"), true);
                            // State and status columns, columns without a Values list, or a
                            // UseNameForPickListValue of false keep the raw input; that setting
                            // defaults to true.
                            if (internalName.Equals("statuscode") || internalName.Equals("statecode") || BYn.kj(column.f("values")) || !useNameForPickList)
                            {
                                this.o.Wr("propertyvalue", columnValues.n(inputIndex).ToString(), propertyIndex);
                            }
                            else
                            {
                                // Otherwise the input is passed to n with the column's name, type
                                // and Values list, and the value n returns is sent.
                                this.o.Wr("propertyvalue", n(column.f("OriginalName"), column.f("DataSourceDataType"), columnValues.n(inputIndex).ToString(), column.f("Values"), null), propertyIndex);
                            }
                            propertyIndex++;
                            found=true;
                        }
                    }
                    
                    // A column with no input can still be sent, empty, when it is listed in
                    // NullUpdates.
                    if (!found)
                    {
                        // Each comma-separated name in the lowercased NullUpdates text is matched
                        // whole, so "name" does not match a list that contains "fullname".
                        if (System.Array.Exists(nullUpdates.Split(','), n => n.Trim().Equals(columnName)))
                        {
                            //NULL UPDATES
                            this.o.Wr("propertytype", column.f("DataSourceDataType"), propertyIndex);
                            this.o.Wr("propertyname", column.f("OriginalName"), propertyIndex);
                            this.o.Wr("propertyvalue", "", propertyIndex);
                            // The null: flag uses the lowercased column name, for example
                            // null:description.
                            this.o.NV("null:"+columnName, "true");
                            propertyIndex++;
                        }
                    }
                }
                
            }
            bool hasStateFields=false;
            bool hasOtherFields=false;
            // Scans the written property names: a statecode or statuscode entry is copied to
            // StateCode or StatusCode, and any other name counts as an ordinary field.
            for(int index=0;index<this.o.tb("propertyname");index++)
            {
                string propertyName=this.o.Nt("propertyname", index).ToLower();
                if(propertyName.Equals("statecode"))
                {
                    this.o.NV("StateCode", this.o.Nt("propertyvalue", index));
                    hasStateFields=true;
                }
                else if(propertyName.Equals("statuscode"))
                {
                    this.o.NV("StatusCode", this.o.Nt("propertyvalue", index));
                    hasStateFields=true;
                }
                else
                {
                    hasOtherFields=true;
                }
            }
            if(!BYn.kj(this.o.tY("internaltablename")))
            {
                this.o.NV("table", this.o.tY("internaltablename"));
            }
            // Example: inputs statecode=1 and name=x set both flags and end here, so a state
            // change must be sent on its own.
            if(hasStateFields && hasOtherFields)
            {
                throw Bni.i("ExecuteMergeException", "You cannot include any other fields when updating StateCode and StatusCode.");
            }
            results.Clear();
            // State changes go through a BSr operation; every other update goes through
            // services.tK().
            if(hasStateFields)
            {
                ((Bul)(object)request).Wt((BSr)(new BSr()), this.o, this);
                for (int index=0;index<results.g();index++)
                {
                    BQg result=(BQg)results.n(index);
                    BTP item=(BTP)(object)request.YO();
                    BQg target=item.U();
                    target.P(result.i());
                    request.YG();
                }
            }
            else
            {
                ((Bul)(object)request).Wt(services.tK(), this.o, this);
                // The plain-update path copies each returned row into the output and also adds the
                // Id value from this.o.
                for (int index=0;index<results.g();index++)
                {
                    BQg result=(BQg)results.n(index);
                    BTP item=(BTP)(object)request.YO();
                    BQg target=item.U();
                    target.P(result.i());
                    target.mS("Id", this.o.tY("Id"));
                    request.YG();
                }
            }
            
        }
        public void QG(BTA item)
        {
            BQg row=((BTP)(object)item).U();
            results.Add(row);
        }
        /// <summary>
        /// Rows from the most recent Wt call, cleared before each metadata lookup and before the
        /// final send.
        /// </summary>
        internal BVw results=new BVw();
        /// <summary>
        /// Input names and values kept in the same order, so index i in each describes one input;
        /// only ExecuteSingleUpdate fills and reads them.
        /// </summary>
        internal BVw columnNames=new BVw();
        internal BVw columnValues=new BVw();
    }

    /// <summary>
    /// Insert handler: sends either one new record built from the inputs, or batched inserts from a
    /// temporary table.
    /// </summary>
    internal class BSo : BnH, wT, An
    {
        public string NV()
        {
            BEA builder=new BEA();
            builder.tD("<rsb:info"+"       desc='Executes the post method.'>");
            builder.tD("<input name='*' desc='Inputs may vary for various operations.' />");
            builder.tD("</rsb:info>");
            string info=builder.ToString();
            return info;
        }

        internal BiE languageService;
        internal BTA queryItem;
        public void Qh(BuM request)
        {
            s(request);
            Bnn services=Bnn.M(clz);
            q(services);
            languageService=(BiE)request.bt("language.service");
            queryItem=languageService.YD("_query");
            // An empty INSERTSELECT selects the single insert; any other text is parsed as the
            // bulk source query.
            string selectQuery=queryItem.tY("INSERTSELECT");
            if(BYn.kj(selectQuery))
            {
                ExecuteSingleInsert(request, services);
            }
            else
            {
                ExecuteBulkInsert(selectQuery, request, services);
            }
        }

        /// <summary>
        /// Follows the other bulk paths, but s receives false and no id list, and each batch is
        /// sent through SendBatchInsert.
        /// </summary>
        private void ExecuteBulkInsert(string query, BuM request, Bnn services)
        {
            if (!base.g)
            {
                throw Bni.i("ExecutePostExceptions", "Batch INSERT queries (INSERT-SELECT) aren't supported in CRM 4.0 and 2011.");
            }
            string table = request.bQ("Table").ToLower();
            if(BYn.SL("listmember", table) || BYn.SL("campaignitem", table))
            {
                throw Bni.i("ExecutePostExceptions", "The table '{0}' does not support BULK operations.", table);
            }
            string tempTable = "";
            if (query.IndexOf(" FROM ") > 0)
            {
                // The position after the six characters of " FROM " is handed to BEM.f to obtain
                // the temporary table name.
                tempTable = BEM.f(query, query.IndexOf(" FROM ")+6);
            }
            if (BYn.kj(tempTable))
            {
                throw Bni.i("ExecutePostExceptions", "Unable to determine the name of the temporary table used to perform the bulk operation.");
            }
            //get fetch results
            BTA[] rows = L(request, tempTable);
            //break results up into groups of the batch size and execute
            int batchSize=B();
            int total=rows.Length;
            int batchCount=total%batchSize;
            // 0 rows give 0 batches, so nothing is sent and only the final steps run.
            batchCount=batchCount!=0 ? total/batchSize+1 : total/batchSize;
            for (int batch=0;batch<batchCount;batch++)
            {
                //pass results for this batch
                s(rows, false, batch*batchSize, (((batch+1)*batchSize)-1), table, null);
                
                // Each batch is sent right after s has filled this.o for that range.
                SendBatchInsert(services);
            }
            //carry forward the list of mappings
            PJ[] mappings = B(request);
            //cycle through result and save each record's outcome
            for (int index=0;index<results.g();index++)
            {
                BQg result=(BQg)results.n(index);
                // Inserted records have no id before the call, so each id is read from the result
                // row itself.
                string id= result.f("id");
                bool success=BYn.Sr(result.f("success"), false);
                string statusCode=BYn.Sd(result.f("errors_statuscode"), "");
                string message=BYn.Sd(result.f("errors_message"), "");
                c(request, id, success, statusCode, message, mappings);
            }
            //cycle through retrieved entities and mark anything that wasnt processed [eg has errors]
            if (rows.Length>results.g())
            {
                // Rows beyond the number of returned results are reported as failed ADDs with an
                // empty id.
                for (int index=results.g();index<rows.Length;index++) {
                    c(request, "", false, "0", Bni.v("Dynamics CRM did not {0} this record due to a previous error.", "ADD"), mappings);
                }
            }
            request.mu("success", "true");
            request.YG();

            A(request, tempTable);
        }
        /// <summary>
        /// Stages the inputs as new: values, builds indexed property entries from the column
        /// metadata, and sends one insert, copying each returned Id to the output.
        /// </summary>
        private void ExecuteSingleInsert(BuM request, Bnn services)
        {
            string[] names=this.o.bS();
            BTA connection=languageService.YD("_connection");
            bool useDisplayNames=BYn.Sr(connection.tY("usedisplaynames"), false);
            for (int index=0;index<names.Length;index++)
            {
                bool include=true;
                string value=this.o.tY(names[index]);
                if(BEM.e(names[index], "table") || BEM.e(names[index], "@x-http-method") || BEM.e(names[index], "querylocator") || BEM.e(names[index], "externalidcolumn") || BEM.e(names[index], "callerid"))
                {
                    include=false;
                }
                if (include)
                {
                    // Inputs are staged under a new: prefix and a lowercased name, because the
                    // metadata loop below looks them up by the lowercased column name.
                    this.o.NV("new:"+names[index].ToLower(), value);
                }
            }
            // Unlike the update path, no fallback is applied: when no metadata row matches,
            // internaltablename stays unset and "table" is not copied below.
            results.Clear();
            this.o.NV("tablename", request.bQ("Table"));
            this.o.NV("entityset", request.bQ("Table"));
            ((Bul)(object)request).Wt((wJ)(new wJ()), this.o, this);
            for (int index=0;index<results.g();index++)
            {
                BQg row=(BQg)results.n(index);
                if (row.f("tablename").ToLower().Equals(request.bQ("Table").ToLower()))
                {
                    this.o.NV("internaltablename", d(row.f("internaltablename")));
                    this.o.NV("query:table", d(row.f("internaltablename")));
                    break;
                }
            }
            results.Clear();
            // propertyIndex counts only the entries written, so columns without input leave no
            // gaps in the indexed lists.
            int propertyIndex=0;
            ((Bul)(object)request).Wt((wV)(new wV()), this.o, this);
            for (int index=0;index<results.g();index++)
            {
                BQg column=(BQg)results.n(index);
                string columnName = useDisplayNames ? BYn.kn(column.f("columnname")).ToLower() : column.f("columnname").ToLower();
                // Lookups use the staged new: key, for example new:firstname for an input named
                // FirstName.
                string value=this.o.tY("new:"+columnName);
                // Columns whose staged input is empty are skipped, so omitted columns are not sent
                // at all.
                if (!BYn.kj(value))
                {
                    if (column.f("IsKey").ToLower().Equals("true"))
                    {
                        // When e is true, any value given for the key column stops the insert;
                        // otherwise that value is kept as newid.
                        if (e)
                        {
                            throw Bni.i("ExecutePostException", "The Id cannot be specified when inserting an entity in Dynamics CRM.");
                        }
                        this.o.NV("newid", value);
                    }
                    else
                    {
                        // Read-only, status and state columns with a value are refused, because
                        // these values cannot be sent with a new record.
                        if (column.f("IsReadOnly").ToLower().Equals("true"))
                        {
                            throw Bni.i("ExecutePostException", "Could not update the read-only column {0}.", column.f("ColumnName"));
                        }
                        if (column.f("internalcolumnname").ToLower().Equals("statuscode"))
                        {
                            throw Bni.i("ExecutePostException", "The data could not be inserted: The StatusCode was specified. Update the StatusCode after the insert.");
                        }
                        if (column.f("internalcolumnname").ToLower().Equals("statecode"))
                        {
                            throw Bni.i("ExecutePostException", "The data could not be inserted: The StateCode was specified. Update the StateCode after the insert.");
                        }
                        this.o.Wr("propertytype", column.f("DataSourceDataType"), propertyIndex);
                        this.o.Wr("propertyname", column.f("OriginalName"), propertyIndex);
                        bool useNameForPickList=BYn.Sr(connection.tY("UseNameForPickListValue"), true);
                        // UseNameForPickListValue defaults to true; a column with a Values list
                        // then has its input passed to n, and the value n returns is stored.
                        if (BYn.kj(column.f("Values")) || !useNameForPickList)
                        {
                            this.o.Wr("propertyvalue", value, propertyIndex);
                        }
                        else
                        {
                            this.o.Wr("propertyvalue", n(column.f("OriginalName"), column.f("DataSourceDataType"), value, column.f("Values"), null), propertyIndex);
                        }
                        propertyIndex++;
                    }

                }
            }
            // "table" is overwritten only when the lookup found an internal name.
            if(!BYn.kj(this.o.tY("internaltablename")))
            {
                this.o.NV("table", this.o.tY("internaltablename"));
            }
            results.Clear();
            // Metadata rows are cleared first, so the loop below reads only the rows returned by
            // the insert.
            SendInsert(services);

            for (int index=0;index<results.g();index++)
            {
                BQg result=(BQg)results.n(index);
                // Each returned row's Id is written to the request output, followed by YG.
                request.mu("Id", result.f("Id"));
                request.YG();
            }
        }
        /// <summary>
        /// Chooses the insert operation: tG by default, tD for listmember and tC for campaignitem;
        /// for the last two, ids are copied from new: inputs and U is applied to this.o.
        /// </summary>
        private void SendInsert(Bnn services)
        {
            string table=R.bQ("table");
            // The operation is taken before the table check, so an empty table name still fails
            // before anything is sent.
            wT operation=services.tG();
            if (BYn.kj(table))
            {
                throw Bni.i("ExecuteOperationException", "The table name was not specified.");
            }
            if(table.ToLower().Equals("listmember"))
            {
                operation=services.tD();
                // When usedisplaynames is missing, it defaults to false here, as in the input
                // loops. This decides which new: inputs provide the entity and list ids.
                if (BYn.Sr(M.tY("usedisplaynames"), false))
                {
                    // With display names, an input named Entity is staged as new:entity, which is
                    // why these keys are lowercase.
                    this.o.NV("entityid", R.bQ("new:entity"));
                    this.o.NV("listid", R.bQ("new:marketing_list"));
                }
                else
                {
                    this.o.NV("entityid", R.bQ("new:entityid_id"));
                    this.o.NV("listid", R.bQ("new:listid_id"));
                }
                U(this.o);
            }
            else if(table.ToLower().Equals("campaignitem"))
            {
                operation=services.tC();
                // campaignitem always reads the _id inputs, whatever usedisplaynames says.
                this.o.NV("entityid", R.bQ("new:entityid_id"));
                this.o.NV("campaignid", R.bQ("new:campaignid_id"));
                U(this.o);
            }
            // entityset is set after any table-specific ids, for every table.
            this.o.NV("entityset", d(table));
            ((Bul)(object)R).Wt(operation, this.o, this);
        }
        /// <summary>
        /// Runs L() and then sends the batch with services.tp(), the same order the bulk update
        /// uses.
        /// </summary>
        private void SendBatchInsert(Bnn services)
        {
            L();

            ((Bul)(object)R).Wt(services.tp(), this.o, this);
        }

        /// <summary>
        /// Adds each item's row to results; the insert paths read these rows after each Wt call
        /// that receives this.
        /// </summary>
        public void QG(BTA item)
        {
            BQg row=((BTP)(object)item).U();
            results.Add(row);
        }
        /// <summary>
        /// Holds rows from the latest call; the bulk path keeps them across batches and reads them
        /// all at the end.
        /// </summary>
        internal BVw results=new BVw();
    }
    
}
