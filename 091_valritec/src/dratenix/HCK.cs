/*
 * Updates entity records, choosing a single keyed update or a bulk update by whether HWT.SK
 * reports true for the UPDATESELECT query parameter. Mq must run first, because it stores
 * languageService and queryParams, which ExecuteSingleUpdate reads again. The single path collects
 * input columns into columnNames and columnValues and matches them against the table's column
 * list. It then builds indexed propertyname, propertytype and propertyvalue entries in r. Ma is
 * the only code here that appends to results, so each lookup clears results and reads it right
 * after the call that passes this object.
 */
using System;
using rms150b;
using rms150f;
using rms150g;
using Microsoft.Win32;

namespace dratenix
{
    // contains the implementation of the execution of the merge operation
    internal class HCK : HCD, JC, Kx
    {
        /// <summary>
        /// Set by Mq; ExecuteSingleUpdate reads _query and _connection from it, so it must not run
        /// before Mq.
        /// </summary>
        internal HYH languageService;
        internal HIT queryParams;
        public string bj()
        {
            HQQ info = new HQQ();
            info.td("<rsb:info       desc='Executes the merge method.'>");
            info.td("<input name='*' desc='Inputs may vary for various operations.' />");
            info.td("</rsb:info>");
            return info.ToString();
        }
        /// <summary>
        /// Mq does not clear this list, so the bulk path reads whatever Ma has added since the
        /// object was made.
        /// </summary>
        internal HfV results = new HfV();
        /// <summary>
        /// Parallel lists: entry j of columnNames is the input attribute name whose value is entry
        /// j of columnValues; the code shown only adds to them and never clears them.
        /// </summary>
        internal HfV columnNames = new HfV();
        internal HfV columnValues = new HfV();
        public void Mq(HMb entity)
        {
            A(entity);
            HCo operations = HCo.g(base.cfe);
            Q(operations);

            languageService = (HYH)entity.Nt("language.service");
            queryParams = languageService.FU("_query");
            string strActionsOperation = queryParams.GetAttr("UPDATESELECT");
            if (HWT.SK(strActionsOperation))
            {
                ExecuteSingleUpdate(entity, operations); // either handle it generically or through asctions operations
            }
            else
            {
                this.ExecuteBulkUpdate(strActionsOperation, entity, operations);
            }
            return;
        }

        private void ExecuteBulkUpdate(string query, HMb entity, HCo operations)
        {
            if (!base.Y)
            {
                throw HNW.R("ExecuteMergeException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.");
            }
            string strTableName = entity.NM("Table").ToLower();
            // don't allow bulk operations to tables that don't support it
            if (HWT.rE("listmember", strTableName) ||
                HWT.rE("campaignitem", strTableName))
            {
                throw HNW.R("ExecuteMergeException", "The table '{0}' does not support BULK operations.", strTableName);
            }
			string strAliasTableName = "";
            // The alias starts six characters after " FROM ", the length of that marker. No match,
            // or a match at index 0, leaves it empty and raises the exception below.
            if (query.IndexOf(" FROM ") > 0)
            {
                strAliasTableName = HQo.g(query, query.IndexOf(" FROM ") + 6);
            }
            if (HWT.SK(strAliasTableName))
            {
                throw HNW.R("ExecuteMergeException", "Unable to determine the name of the temporary table used to perform the bulk operation.");
            }
            HIT[] openTableRows = D(entity, strAliasTableName);
            int maxRecords = this.C();
            HfV rowids = new HfV();
            int rows = openTableRows.Length;
            // how many packets will be executed ?
            int packets = rows % maxRecords != 0 ? rows / maxRecords + 1 : rows / maxRecords;
            // loop based on the requests
            for (int i = 0; i < packets; i++)
            {
                // true and rowids are passed here, while the insert path passes false and null;
                // rowids is read below by position.
                this.A(openTableRows, true, i * maxRecords, ((i + 1) * maxRecords) - 1, strTableName, rowids);
                // given the number of entities -- make a request for updating a set of entities in CRM
                this.k();
                entity.it(operations.NU(), r, this);
            }
            // handle any managed attribute patches
            SG[] managedIdPatches = this.m(entity);
            // Result i is paired with rowids entry i, so results must arrive in the order the rows
            // were sent.
            for (int i = 0; i < results.e(); i++)
            {
                HMl result = (HMl)this.results.A(i);
                string rowId = rowids.A(i).ToString();
                bool bSuccess = HWT.rS(result.B("success"), false);
                string strErrorCode = HWT.rp(result.B("errors_statuscode"), "");
                string strErrorMessage = HWT.rp(result.B("errors_message"), "");
                this.I(entity, rowId, bSuccess, strErrorCode, strErrorMessage, managedIdPatches);
            }
            // any rows that didn't make it to the gateway have been skipped
            if (openTableRows.Length > results.e())
            {
                for (int i = results.e(); i < openTableRows.Length; i++)
                {
                    this.I(entity, "", false, "0", HNW.A("Dynamics CRM did not {0} this record due to a previous error.", "UPDATE"), managedIdPatches);
                }
            }
            entity.hO("success", "true");
            entity.Fa();
            L(entity, strAliasTableName);
        }

        private void ExecuteSingleUpdate(HMb entity, HCo operations)
        {
            // Every attribute of r is a candidate column except those whose value HQo.H matches
            // against table, @x-http-method, querylocator, externalidcolumn or callerid.
            string[] attrNames = r.ListAttrs();
            HIT query = languageService.FU("_query");
            HIT connection = languageService.FU("_connection");
            string nullUpdates = query.GetAttr("NullUpdates");
            bool useDisplayNames = HWT.rS(connection.GetAttr("usedisplaynames"), false);
            // Lowercased once so the comma list can be compared with the lowercased column names
            // below.
            nullUpdates = nullUpdates.ToLower();
            for (int i = 0; i < attrNames.Length; i++)
            {
                bool include = true;
                string value = r.GetAttr(attrNames[i]);
                if (HQo.H(value, "table") || HQo.H(value, "@x-http-method") ||
                    HQo.H(value, "querylocator") || HQo.H(value, "externalidcolumn") ||
                    HQo.H(value, "callerid"))
                {
                    include = false;
                }
                if (include)
                {
                    columnNames.Add(attrNames[i]);
                    columnValues.Add(value);
                }
            }
            results.Clear();
            // select all of the data in this table (need to determine the table name for actionssy  internl:table)
            r.SetAttr("tablename", entity.NM("Table"));
            r.SetAttr("entityset", entity.NM("Table"));
            entity.it(new lD(), r, this);
            // The first lookup row whose tablename matches the entity's Table ignoring case
            // supplies the internal name. When HWT.SK reports true for internaltablename
            // afterwards, the fallback below uses f of the entity's own table name.
            for (int i = 0; i < results.e(); i++)
            {
                HMl table = (HMl)results.A(i);
                if (table.B("tablename").ToLower().Equals(entity.NM("Table").ToLower()))
                {
                    r.SetAttr("internaltablename", this.f(table.B("internaltablename")));
                    r.SetAttr("query:table", this.f(table.B("internaltablename")));
                    break;
                }
            }

            if (HWT.SK(r.GetAttr("internaltablename")))
            {
                r.SetAttr("internaltablename", this.f(entity.NM("table")));
                r.SetAttr("query:table", this.f(entity.NM("table")));
            }
            
            if (entity.NM("table").ToLower().Equals("listmember"))
                throw HNW.R("ExecuteMergeException", "The ListMember table does not support the update operation");
            if (entity.NM("table").ToLower().Equals("campaignitem"))
                throw HNW.R("ExecuteMergeException", "The CampaignItem table does not support the update operation.");

            // Reset so primarykey only holds a value from this call's column list; if several
            // columns are flagged IsKey, the last one sets both primarykey and id.
            r.SetAttr("primarykey", "");
            results.Clear();
            entity.it(new JA(), r, this);
            int propertyIndex = 0;
            for (int i = 0; i < results.e(); i++)
            {
                HMl column = (HMl)results.A(i);
                if (column.B("IsKey").ToLower().Equals("true"))
                {
                    r.SetAttr("primarykey", column.B("originalname"));
                    if (!HWT.SK(r.GetAttr(column.B("columnname"))))
                    {
                        r.SetAttr("id", r.GetAttr(column.B("columnname")));
                    }
                    else
                    {
                        throw HNW.R("ExecuteMergeException", "The {0} column must be specified to update an entity in Dynamics CRM.", column.B("columnname"));
                    }
                }
                else
                {
                    // With usedisplaynames, the column name goes through HWT.SC before
                    // lowercasing. Input names are lowercased as well, so the match ignores case.
                    string columnName = useDisplayNames ? HWT.SC(column.B("columnname")).ToLower() : column.B("columnname").ToLower();
                    bool found = false;
                    // The loop does not stop at the first match, so two inputs whose names differ
                    // only in case each add a property entry for the same column.
                    for (int j = 0; j < columnNames.e(); j++)
                    {
                        string inputName = columnNames.A(j).ToString().ToLower();
                        if (inputName.Equals(columnName))
                        {
                            // propertytype and propertyname are written before the read-only
                            // check, so the exception leaves these entries in r.
                            r.SetAttr("propertytype", column.B("DataSourceDataType"), propertyIndex);
                            r.SetAttr("propertyname", column.B("OriginalName"), propertyIndex);
                            if (column.B("isreadonly").ToLower().Equals("true"))
                            {
                                throw HNW.R("ExecuteMergeException", "Could not update the read-only column {0}.", columnName);
                            }
                            string strColumnName = column.B("internalcolumnname").ToLower();
                            bool bUseName = HWT.rS(connection.GetAttr("UseNameForPickListValue"), true);
                            // Values go through HCD.c only when the column has Values, HWT.rS
                            // reports true for UseNameForPickListValue with true as fallback, and
                            // the internal name is neither statuscode nor statecode. Otherwise the
                            // input text is sent as given.
                            if (!strColumnName.Equals("statuscode") && !strColumnName.Equals("statecode") &&
                                     !HWT.SK(column.B("values")) && bUseName)
                            {
                                r.SetAttr("propertyvalue", HCD.c(column.B("OriginalName"), column.B("DataSourceDataType"), columnValues.A(j).ToString(), column.B("Values"), null), propertyIndex);
                            }
                            else
                            {
                                r.SetAttr("propertyvalue", columnValues.A(j).ToString(), propertyIndex);
                            }
                            // propertyIndex advances only when an entry is added, so indices stay
                            // dense: three matched columns use 0, 1 and 2.
                            propertyIndex++;
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        // if it is a null update then we need to add the column to the null tag as well
                        if (System.Array.Exists(nullUpdates.Split(','), n => n.Trim().Equals(columnName)))
                        {
                            r.SetAttr("propertytype", column.B("DataSourceDataType"), propertyIndex);
                            r.SetAttr("propertyname", column.B("OriginalName"), propertyIndex);
                            r.SetAttr("propertyvalue", "", propertyIndex);
                            r.SetAttr("null:" + columnName, "true");
                            propertyIndex++;
                        }
                    }
                }
            }

            // Sorts the built properties: statecode and statuscode values are copied to StateCode
            // and StatusCode and set bStateCodepresent, while any other name sets
            // bOtherColumnsPresetn. A mix of both kinds is rejected below.
            bool bStateCodepresent = false;
            bool bOtherColumnsPresetn = false;
            for (int i = 0; i < r.GetAttrCount("propertyname"); i++)
            {
                string propName = r.GetAttr("propertyname", i).ToLower();
                if (propName.Equals("statecode"))
                {
                    r.SetAttr("StateCode", r.GetAttr("propertyvalue", i));
                    bStateCodepresent = true;
                }
                else
                {
                    if (propName.Equals("statuscode"))
                    {
                        r.SetAttr("StatusCode", r.GetAttr("propertyvalue", i));
                        bStateCodepresent = true;
                    }
                    else
                    {
                        bOtherColumnsPresetn = true;
                    }
                }
            }
            if (!HWT.SK(r.GetAttr("internaltablename")))
            {
                r.SetAttr("table", r.GetAttr("internaltablename"));
            }
            if (bStateCodepresent && bOtherColumnsPresetn)
            {
                throw HNW.R("ExecuteMergeException", "You cannot include any other fields when updating StateCode and StatusCode.");
            }

            results.Clear();
            // Without state or status properties, the Nv request is sent and each result row also
            // gets the Id value from r. Otherwise the HUb request is sent and no Id is added.
            if (!bStateCodepresent)
            {
                entity.it(operations.Nv(), r, this);
                for (int i = 0; i < results.e(); i++)
                {
                    HMl result = (HMl)results.A(i);
                    HMl row = ((HIW)entity.FK()).P();
                    row.w(result.s());
                    row.hS("Id", r.GetAttr("Id"));
                    entity.Fa();
                }
            }
            else
            {
                entity.it(new HUb(), r, this);
                for (int i = 0; i < results.e(); i++)
                {
                    HMl result = (HMl)results.A(i);
                    HMl row = ((HIW)entity.FK()).P();
                    row.w(result.s());
                    entity.Fa();
                }
            }
        }

        /// <summary>
        /// Only code here that adds to results.
        /// </summary>
        public void Ma(HIT record)
        {
            HMl row = ((HIW)record).P();
            results.Add(row);
        }
    }
}
