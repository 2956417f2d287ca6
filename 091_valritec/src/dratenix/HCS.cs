/*
 * Inserts entity records. It sends a single create request when HWT.SK reports true for the
 * INSERTSELECT query parameter. Otherwise it reads rows from the temporary table named in that
 * query and sends them in batches of at most C() rows. Mq stores languageService and queryParams
 * first, and the single path reads _connection from languageService. Input attributes are copied
 * to new:<name> entries in r, matched to the table's columns and turned into indexed property
 * entries. Ma is the only code here that appends to results, so each step clears results before
 * the call that fills it.
 */
using System;
using rms150b;
using rms150f;
using rms150g;
using Microsoft.Win32;

namespace dratenix
{
    // contains the implementation of the execution of the post operation
    internal class HCS : HCD, JC, Kx
    {
        /// <summary>
        /// Mq never clears this list, so bulk results are whatever Ma has added since construction;
        /// the single path clears it before each lookup.
        /// </summary>
        internal HfV results = new HfV();
        internal HYH languageService;
        internal HIT queryParams;
        public string bj()
        {
            HQQ info = new HQQ();
            info.td("<rsb:info       desc='Executes the post method.'>");
            info.td("<input name='*' desc='Inputs may vary for various operations.' />");
            info.td("</rsb:info>");
            return info.ToString();
        }
        public void Mq(HMb entity)
        {
            A(entity);
            HCo operations = HCo.g(base.cfe);
            Q(operations);

            languageService = (HYH)entity.Nt("language.service");
            queryParams = languageService.FU("_query");
            string strActionsOperation = queryParams.GetAttr("INSERTSELECT");
            if (HWT.SK(strActionsOperation))
            {
                ExecuteSingleInsert(entity, operations); // either handle it generically or through asctions operations
            }
            else
            {
                ExecuteBulkInsert(strActionsOperation, entity, operations);
            }
                return;
        }

        private void ExecuteBulkInsert(string query, HMb entity, HCo operations)
        {
            if (!base.Y)
            {
                throw HNW.R("ExecutePostExceptions", "Batch INSERT queries (INSERT-SELECT) aren't supported in CRM 4.0 and 2011.");
            }
            string strTableName = entity.NM("Table").ToLower();
            // don't allow bulk operations to tables that don't support it
            if (HWT.rE("listmember", strTableName) ||
                HWT.rE("campaignitem", strTableName))
            {
                throw HNW.R("ExecutePostExceptions", "The table '{0}' does not support BULK operations.", strTableName);
            }
            string strAliasTableName = "";
            // The text after " FROM " is the alias; +6 skips that six-character marker.
            if (query.IndexOf(" FROM ") > 0)
            {
                strAliasTableName = HQo.g(query, query.IndexOf(" FROM ") + 6);
            }
            if(HWT.SK(strAliasTableName))
            {
                throw HNW.R("ExecutePostExceptions", "Unable to determine the name of the temporary table used to perform the bulk operation.");
            }
            HIT[] openTableRows = D(entity, strAliasTableName);
            int maxRecords = this.C();
            // how many packets will be executed ?
            int rows = openTableRows.Length;
            // Rounds up: 5 rows with maxRecords 2 give 2 full packets plus one for the remainder
            // 1, so 3 batch requests.
            int packets = rows % maxRecords != 0 ? rows / maxRecords + 1 : rows / maxRecords;
            for (int i = 0; i < packets; i++)
            {
                // false and null go to A here, so no id list is kept while sending.
                this.A(openTableRows, false, i * maxRecords, ((i + 1) * maxRecords)-1, strTableName, null);
                SendBatchRequest(operations);
            }
            // handle any managed attribute patches
            SG[] managedIdPatches = this.m(entity);
            for (int i = 0; i < this.results.e(); i++)
            {
                HMl result = (HMl)this.results.A(i);
                // The row id comes from each result itself rather than from a list kept while
                // sending, so no position-based pairing is used.
                string rowId = result.B("id");
                bool bSuccess = HWT.rS(result.B("success"), false);
                string strErrorCode = HWT.rp(result.B("errors_statuscode"), "");
                string strErrorMessage = HWT.rp(result.B("errors_message"), "");
                this.I(entity, rowId, bSuccess, strErrorCode, strErrorMessage, managedIdPatches);
            }
            // any rows that didn't make it to the gateway have been skipped
            if (openTableRows.Length > this.results.e())
            {
                for (int i = this.results.e(); i < openTableRows.Length; i++)
                {
                    this.I(entity, "", false, "0", HNW.A("Dynamics CRM did not {0} this record due to a previous error.", "ADD"), managedIdPatches);
                }
            }
            entity.hO("success", "true");
            entity.Fa();
            L(entity, strAliasTableName);
        }

        private void ExecuteSingleInsert(HMb entity, HCo operations)
        {
            // Only the attribute names are tested with HQo.H here. Every kept attribute is copied
            // to new:<name>, so it can be found later by column name.
            string[] attrNames = r.ListAttrs();
            HIT connection = languageService.FU("_connection");
            bool useDisplayNames = HWT.rS(connection.GetAttr("usedisplaynames"), false);
            for (int i = 0; i < attrNames.Length; i++)
            {
                bool include = true;
                string value = r.GetAttr(attrNames[i]);
                if (HQo.H(attrNames[i], "table") || HQo.H(attrNames[i], "@x-http-method") ||
                    HQo.H(attrNames[i], "querylocator") || HQo.H(attrNames[i], "externalidcolumn") ||
                    HQo.H(attrNames[i], "callerid"))
                {
                    include = false;
                }
                if (include)
                {
                    r.SetAttr("new:" + attrNames[i], value);
                }
            }
            this.results.Clear();
            // select all of the data in this table (need to determine the table name for actionssy  internl:table)
            r.SetAttr("tablename", entity.NM("Table"));
            r.SetAttr("entityset", entity.NM("Table"));
            entity.it(new lD(), r, this);
            // The first lookup row whose tablename matches the entity's Table ignoring case gives
            // internaltablename; with no match, internaltablename is not set here.
            for (int i = 0; i < this.results.e(); i++)
            {
                HMl table = (HMl)this.results.A(i);
                if (table.B("tablename").ToLower().Equals(entity.NM("Table").ToLower()))
                {
                    r.SetAttr("internaltablename", this.f(table.B("internaltablename")));
                    r.SetAttr("query:table", this.f(table.B("internaltablename")));
                    break;
                }
            }
            // create one request for each record that needs to be inserted            
            this.results.Clear();
            int propertyIndex = 0;
            entity.it(new JA(), r, this);
            for (int i = 0; i < this.results.e(); i++)
            {
                HMl column = (HMl)this.results.A(i);
                // The new: value is looked up under the lowercased column name, or its HWT.SC form
                // when usedisplaynames is set. Columns whose value HWT.SK reports true for are
                // skipped entirely.
                string columnName = useDisplayNames ? HWT.SC(column.B("columnname")).ToLower() : column.B("columnname").ToLower();
                string newValue = r.GetAttr("new:" + columnName);
                if (!HWT.SK(newValue))
                {
                    if (column.B("IsKey").ToLower().Equals("true"))
                    {
                        // A supplied key value is rejected when cff is set; otherwise it becomes
                        // newid and is not added as a property.
                        if (cff)
                        {
                            throw HNW.R("ExecutePostException", "The Id cannot be specified when inserting an entity in Dynamics CRM.");
                        }
                        r.SetAttr("newid", newValue);
                    }
                    else
                    {
                        if (column.B("IsReadOnly").ToLower().Equals("true"))
                        {
                            throw HNW.R("ExecutePostException", "Could not update the read-only column {0}.", column.B("ColumnName"));
                        }
                        // Status and state columns are refused on insert; the messages direct the
                        // caller to a later update.
                        if (column.B("internalcolumnname").ToLower().Equals("statuscode"))
                        {
                            throw HNW.R("ExecutePostException", "The data could not be inserted: The StatusCode was specified. Update the StatusCode after the insert.");
                        }
                        if (column.B("internalcolumnname").ToLower().Equals("statecode"))
                        {
                            throw HNW.R("ExecutePostException", "The data could not be inserted: The StateCode was specified. Update the StateCode after the insert.");
                        }

                        r.SetAttr("propertytype", column.B("DataSourceDataType"), propertyIndex);
                        r.SetAttr("propertyname", column.B("OriginalName"), propertyIndex);

                        bool bUseName = HWT.rS(connection.GetAttr("UseNameForPickListValue"), true);
                        // Values go through HCD.c when the column has a Values list and HWT.rS
                        // reports true for UseNameForPickListValue with true as fallback.
                        // Statuscode and statecode need no exclusion here, because they were
                        // rejected above.
                        if (!HWT.SK(column.B("Values")) && bUseName)
                        {
                            r.SetAttr("propertyvalue", HCD.c(column.B("OriginalName"), column.B("DataSourceDataType"), newValue, column.B("Values"), null), propertyIndex);
                        }
                        else
                        {
                            r.SetAttr("propertyvalue", newValue, propertyIndex);
                        }
                        // Only non-key columns with a value advance propertyIndex, so property
                        // entries stay numbered from 0 without gaps.
                        propertyIndex++;
                    }
                }
            }

            if (!HWT.SK(r.GetAttr("internaltablename")))
            {
                r.SetAttr("table", r.GetAttr("internaltablename"));
            }
            this.results.Clear();
            SendCreateRequest(operations);
            // Each create result's Id is set on the entity with hO, followed by Fa.
            for (int i = 0; i < this.results.e(); i++)
            {
                HMl result = (HMl)this.results.A(i);
                entity.hO("Id", result.B("Id"));
                entity.Fa();
            }
        }

        /// <summary>
        /// Chooses Nj by default, NO for listmember and NK for campaignitem. For those two, related
        /// ids are copied from new: entries into entityid and listid or campaignid, and u(r) is
        /// applied. For listmember, new:entity and new:marketing_list are read when cfg's
        /// usedisplaynames passes HWT.rS with true as fallback; otherwise the _id forms are read.
        /// </summary>
        private void SendCreateRequest(HCo operations)
        {
            string name = M.NM("table");
            JC request = operations.Nj();
            if (HWT.SK(name))
            {
                throw HNW.R("ExecuteOperationException", "The table name was not specified.");
            }
            if (name.ToLower().Equals("listmember"))
            {
                request = operations.NO();
                if (HWT.rS(cfg.GetAttr("usedisplaynames"), true))
                {
                    r.SetAttr("entityid", M.NM("new:entity"));
                    r.SetAttr("listid", M.NM("new:marketing_list"));
                }
                else
                {
                    r.SetAttr("entityid", M.NM("new:entityid_id"));
                    r.SetAttr("listid", M.NM("new:listid_id"));
                }
                u(r);
            }
            else
            {
                if (name.ToLower().Equals("campaignitem"))
                {
                    request = operations.NK();
                    r.SetAttr("entityid", M.NM("new:entityid_id"));
                    r.SetAttr("campaignid", M.NM("new:campaignid_id"));
                    u(r);
                }
            }
            r.SetAttr("entityset", this.f(name));
            M.it(request, r, this);
        }

        /// <summary>
        /// k() is called once per packet, right before that packet's NG request is sent through
        /// M.it.
        /// </summary>
        private void SendBatchRequest(HCo operations)
        {
            k();
            this.M.it(operations.NG(), r, this);
        }
        /// <summary>
        /// Adds each received record's row to results.
        /// </summary>
        public void Ma(HIT record)
        {
            HMl row = ((HIW)record).P();
            this.results.Add(row);
        }
    }
}
