/*
 * Deletes entity records either one at a time by key or in bulk, depending on whether HWT.SK
 * reports true for the DELETESELECT query parameter. Mq first looks up the internal table name and
 * stores it in r, and both paths build on that. The bulk path reads rows from the temporary table
 * named after FROM in that query and sends their ids in packets of at most C() ids. Ma is the only
 * code here that appends to results, so results is cleared before each call that fills it and read
 * right after.
 */
using System;
using rms150b;
using rms150f;
using rms150g;
using Microsoft.Win32;

namespace dratenix
{
    // contains the implementation of the execution of the delete operation
    internal class HCJ : HCD, JC, Kx
    {
        /// <summary>
        /// Rows gathered by Ma during each lookup or request; the bulk path pairs its entries by
        /// position with the ids it sent.
        /// </summary>
        internal HfV results = new HfV();
        public string bj()
        {
            HQQ info = new HQQ();
            info.td("<rsb:info       desc='Executes the delete method.'>");
            info.td("<input name='*' desc='Inputs may vary for various operations.' />");
            info.td("</rsb:info>");
            return info.ToString();
        }
        public void Mq(HMb entity)
        {
            A(entity);
            HCo operations = HCo.g(base.cfe);
            Q(operations);

            results.Clear();
            // select all of the data in this table (need to determine the table name for actionssy  internl:table)
            base.r.SetAttr("tablename", entity.NM("Table"));
            entity.it(new lD(), r, this);
            // Takes the first lookup row whose tablename equals the entity's Table ignoring case;
            // if none matches, table and query:table are not set here.
            for (int i = 0; i < results.e(); i++)
            {
                HMl table = (HMl)results.A(i);
                if (table.B("tablename").ToLower().Equals(entity.NM("Table").ToLower()))
                {
                    base.r.SetAttr("table", this.f(table.B("internaltablename")));
                    base.r.SetAttr("query:table", this.f(table.B("internaltablename")));
                    break;
                }
            }
            // Cleared so both delete paths start with an empty results list, because
            // ExecuteBulkDelete does not clear it before its packets.
            results.Clear();
            HYH languageService = (HYH)entity.Nt("language.service");
            HIT queryParams = languageService.FU("_query");
            string strActionsOperation = queryParams.GetAttr("DELETESELECT");
            // When HWT.SK reports true for the DELETESELECT value, the record is deleted by id;
            // otherwise that value is used as the query naming the temporary table.
            if (HWT.SK(strActionsOperation))
            {
                ExecuteSingleDelete(entity, operations); // either handle it generically or through actions operations
            }
            else
            {
                ExecuteBulkDelete(strActionsOperation, entity, operations);
            }
        }

        /// <summary>
        /// Writes the ids of rows start..end, clipped to the array length, into r as
        /// entityid:request&lt;index&gt; and appends them to ids. The key uses the absolute row
        /// index. Rows whose id HWT.SK reports true for are skipped and not counted, so start 100
        /// and end 199 over 150 rows gives keys request100 to request149.
        /// </summary>
        private void AddRequestIds(HIT[] rows, int start, int end,
            HfV ids)
        {
            if (rows.Length == 0)
                return;
            int count = 0;
            for (int index = start; index <= end && index < rows.Length; index++)
            {
                string id = rows[index].GetAttr("id");
                if (!HWT.SK(id))
                {
                    base.r.SetAttr("entityid:request" + index, id);
                    ids.Add(id);
                    count++;
                }
            }
            base.r.SetAttr("entitycount", count + "");
            base.r.SetAttr("entitystartIndex", start + "");
        }

        private void ExecuteBulkDelete(string query, HMb entity, HCo operations)
        {
            if (!Y)
            {
                throw HNW.R("ExecuteMergeException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.");
            }
            string strTableName = entity.NM("Table").ToLower();
            // don't allow bulk operations to tables that don't support it
            if (HWT.rE("listmember", strTableName) ||
                HWT.rE("campaignitem", strTableName))
            {
                throw HNW.R("ExecuteDeleteException", "The table '{0}' does not support BULK operations.", strTableName);
            }
            string strAliasTableName = "";
            // The alias is read from just after " FROM ", which is six characters long, hence the
            // +6. A match at position 0 or a lowercase from leaves it empty, which leads to the
            // exception below.
            if (query.IndexOf(" FROM ") > 0)
            {
                strAliasTableName = HQo.g(query, query.IndexOf(" FROM ") + 6);
            }
            if (HWT.SK(strAliasTableName))
            {
                throw HNW.R("ExecuteDeleteException", "Unable to determine the name of the temporary table used to perform the bulk operation.");
            }
            HIT[] openTableRows = D(entity, strAliasTableName);
            int maxRecords = this.C();
            HfV rowids = new HfV();
            int rows = openTableRows.Length;
            // how many packets will be executed ?
            int packets = rows % maxRecords != 0 ? rows / maxRecords + 1 : rows / maxRecords;
            // loop based on the requests
            base.r.SetAttr("entityset", strTableName);
            for (int i = 0; i < packets; i++)
            {
                this.AddRequestIds(openTableRows, i * maxRecords, ((i + 1) * maxRecords) - 1, rowids);
                // given the number of entities -- make a request for deleting a set of entities in CRM
                entity.it(operations.Np(), base.r, this);
            }
            SG[] managedIdPatches = this.m(entity);
            // Result i is matched to rowids entry i, so this relies on results coming back one per
            // sent id and in the order the ids were sent.
            for (int i = 0; i < results.e(); i++)
            {
                HMl result = (HMl)results.A(i);
                string rowId = rowids.A(i).ToString();
                bool bSuccess = HWT.rS(result.B("success"), false);
                string strErrorCode = HWT.rp(result.B("errors_statuscode"), "");
                string strErrorMessage = HWT.rp(result.B("errors_message"), "");
                this.I(entity, rowId, bSuccess, strErrorCode, strErrorMessage, managedIdPatches);
            }
            // any rows that didn't make it to the gateway have been skipped
            if (rowids.e() > results.e())
            {
                // Sent ids with no result are reported as failed; rows with an empty id were not
                // sent and are not counted.
                for (int i = results.e(); i < rowids.e(); i++)
                {
                    this.I(entity, rowids.A(i).ToString(), false, "0", HNW.A("Dynamics CRM did not {0} this record due to a previous error.", "DELETE"), managedIdPatches);
                }
            }
            // Overall success is reported only after the per-row outcomes, and L then receives the
            // alias table name.
            entity.hO("success", "true");
            entity.Fa();
            L(entity, strAliasTableName);
        }

        private void ExecuteSingleDelete(HMb entity, HCo operations)
        {
            // Fills results with the table's column rows. Every column flagged IsKey must have a
            // value in r, and the last such column sets id and primarykey.
            entity.it(new JA(), r, this);
            for (int i = 0; i < results.e(); i++)
            {
                HMl column = (HMl)results.A(i);
                if (column.B("IsKey").ToLower().Equals("true"))
                {
                    if (!HWT.SK(r.GetAttr(column.B("columnname"))))
                    {
                        r.SetAttr("id", r.GetAttr(column.B("columnname")));
                        r.SetAttr("primarykey", column.B("internalcolumnname"));
                    }
                    else
                    {
                        throw HNW.R("ExecuteDeleteException", "The Id must be specified to delete an entity in Dynamics CRM.");
                    }
                }
            }
            results.Clear();
            SendDeleteRequest(operations);
            // For each response, entity.hO sets id and Fa follows. The response fields are then
            // copied into the row obtained from FK, with a second Fa.
            for (int i = 0; i < results.e(); i++)
            {
                entity.hO("id", r.GetAttr("id"));
                entity.Fa();
                HMl result = (HMl)results.A(i);
                HMl row = ((HIW)entity.FK()).P();
                row.w(result.s());
                entity.Fa();
            }
        }

        /// <summary>
        /// Chooses the request by the table name in M: Nq by default, Nc for listmember and Na for
        /// campaignitem, with u(r) applied for those two; entityset gets the name mapped through f.
        /// </summary>
        private void SendDeleteRequest(HCo operations)
        {
            JC request = operations.Nq();
            string name = M.NM("table");
            if (HWT.SK(name))
            {
                throw HNW.R("ExecuteOperationException", "The table name was not specified.");
            }
            if (name.ToLower().Equals("listmember"))
            {
                request = operations.Nc();
                u(r);
            }
            else
                if (name.ToLower().Equals("campaignitem"))
                {
                    request = operations.Na();
                    u(r);
                }
            r.SetAttr("entityset", f(name));
            M.it(request, r, this);
        }
        /// <summary>
        /// Adds each received record's row to results.
        /// </summary>
        public void Ma(HIT record)
        {
            HMl row = ((HIW)record).P();
            results.Add(row);
        }
    }
}
