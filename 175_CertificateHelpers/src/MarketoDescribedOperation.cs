/*
 * Runs one operation named by the SOAPOperation input: it merges the context's inputs, fetches the
 * column metadata of the queried table, turns the query or update held by the language service
 * into request attributes, and passes the work, together with itself, to a connector chosen by
 * operation name through Context.CU. Paging state is kept in MaxItems and PageOffset: Execute
 * restores it from a "rows@next" token, and AdvancePage counts each row it is given, writes the
 * next token and calls Context.pm(). Execute must run before the private helpers and AdvancePage,
 * because it sets Context and Columns, which they read.
 */
namespace CertificateHelpers
{
    using System;

    internal class MarketoDescribedOperation : ConnectorBase, IOperation
    {
        protected internal RequestContext Context;
        protected internal string Operation;
        protected internal AttributeBag[] Columns;

        public string GetDescription()
        {
            TextBuilder builder = new TextBuilder();
            builder.mN("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
            builder.mN("<input name='*'              desc='Inputs may vary for various operations.' />");
            builder.mN("<output name='id'            desc='Id of the returned entity.' />");
            builder.mN("<output name='*'             desc='Entities may be returned with many values.' />");
            builder.mN("</rsb:info>");
            return builder.ToString();
        }

        public void Execute(RequestContext context)
        {
            AttributeBag input;
            StringMap<string, string> columnNames;
            int index;
            string[] campaignColumns;
            AttributeBag columnQuery;
            ILanguageService language;
            AttributeBag query;
            AttributeBag update;
            // Context is stored first because every later step, including AdvancePage, reads it.
            this.Context = context;
            input = this.Context.pp();
            input.CopyFrom(this.Context.pS());
            // A "rows@next" token resumes paging: its first part becomes PageOffset and its second
            // the Offset input. AdvancePage writes such tokens as PageOffset + "|" + nextpage, so
            // "200|ABC" restores PageOffset 200 and sets Offset to "ABC".
            if (!ValueHelper.xD(input.GetAttr("rows@next")))
            {
                string[] nextParts = ValueHelper.Fd(input.GetAttr("rows@next"), "|");
                this.PageOffset = ValueHelper.O(nextParts[0], 0);
                input.SetAttr("Offset", nextParts[1]);
            }
            ConnectionHelper.CopyConnectionAttributes(this.Context, input);
            // A second bag asks for the column list of the table named by the query's Table
            // attribute, over the same connectionobject as the main request.
            columnQuery = this.Context.pp();
            language = (ILanguageService)this.Context.pl("language.service");
            query = language.pp("_query");
            update = language.pp("_update");
            columnQuery.SetAttr("query:table", ValueHelper.G(query.GetAttr("Table"), ""));
            columnQuery.SetAttr("connectionobject", ValueHelper.G(input.GetAttr("connectionobject"), ""));
            this.Columns = this.Context.SE(new ColumnListRequest(), columnQuery);
            // The column mappings are added before the operation is chosen, so every connector
            // below receives them in input.
            this.ApplyColumnMappings(input);
            this.Operation = ValueHelper.G(input.GetAttr("SOAPOperation"), "");
            // Each recognised operation copies its query options, sets MaxItems where needed,
            // hands off to a connector and returns; the names are compared case-sensitively, and
            // an unrecognised one does nothing.
            if (this.Operation.Equals("GetMultipleLeads"))
            {
                AttributeCopier.CopyAttributes(query, input, new string[] {"SOAPWhere", "SOAPIncludeAttributes", "Limit"});
                // MaxOutputItems can come from the query's Limit through CopyAttributes or from
                // the caller's own input.
                if (!ValueHelper.xD(input.GetAttr("MaxOutputItems")))
                {
                    this.MaxItems = ValueHelper.O(input.GetAttr("MaxOutputItems"), -1);
                    // BatchSize asks only for the rows still missing: with MaxOutputItems 500 and
                    // PageOffset 200 it becomes 300. Once the offset reaches the limit the
                    // difference is zero or negative and BatchSize is left as it was.
                    if ((this.MaxItems - this.PageOffset) > 0)
                    {
                        input.SetAttr("BatchSize", ValueHelper.xR(this.MaxItems - this.PageOffset));
                    }
                }
                // When ValueHelper.e returns true for GetLeadIdsForRest (false is its default
                // argument), soapincludeattributes is set to "Id" after the copy above.
                if (ValueHelper.e(input.GetAttr("GetLeadIdsForRest"), false))
                {
                    input.SetAttr("soapincludeattributes", "Id");
                }
                this.Context.CU(new MarketoLeadsConnector(), input, this);
                return;
            }
            // Sync operations carry no query options; BuildUpdateRequest first turns the update's
            // values into xmlRequestAttrName#/xmlRequestAttrValue# pairs.
            if (this.Operation.Equals("SyncMultipleLeads"))
            {
                this.BuildUpdateRequest(update, input);
                this.Context.CU(new MarketoLeadsConnector(), input, this);
                return;
            }
            if (this.Operation.Equals("GetMObjects"))
            {
                AttributeCopier.CopyAttributes(query, input, new string[] {"SOAPWhere", "Limit"});
                if (!ValueHelper.xD(input.GetAttr("MaxOutputItems")))
                {
                    this.MaxItems = ValueHelper.O(input.GetAttr("MaxOutputItems"), -1);
                }
                this.Context.CU(new MObjectsOperation(), input, this);
                return;
            }
            if (this.Operation.Equals("SyncMObjects"))
            {
                this.BuildUpdateRequest(update, input);
                this.Context.CU(new MObjectsOperation(), input, this);
                return;
            }
            if (this.Operation.Equals("GetTags"))
            {
                AttributeCopier.CopyAttributes(query, input, new string[] {"SOAPWhere", "Limit"});
                if (!ValueHelper.xD(input.GetAttr("MaxOutputItems")))
                {
                    this.MaxItems = ValueHelper.O(input.GetAttr("MaxOutputItems"), -1);
                }
                this.Context.CU(new MarketoTagReader(), input, this);
                return;
            }
            if (this.Operation.Equals("GetChannels"))
            {
                AttributeCopier.CopyAttributes(query, input, new string[] {"SOAPWhere", "Limit"});
                if (!ValueHelper.xD(input.GetAttr("MaxOutputItems")))
                {
                    this.MaxItems = ValueHelper.O(input.GetAttr("MaxOutputItems"), -1);
                }
                this.Context.CU(new MarketoChannelsSelect(), input, this);
                return;
            }
            // Like GetMultipleLeads, GetLeadChanges reduces BatchSize to the number of rows left
            // before the limit.
            if (this.Operation.Equals("GetLeadChanges"))
            {
                AttributeCopier.CopyAttributes(query, input, new string[] {"SOAPWhere", "Limit"});
                if (!ValueHelper.xD(input.GetAttr("MaxOutputItems")))
                {
                    this.MaxItems = ValueHelper.O(input.GetAttr("MaxOutputItems"), -1);
                    if ((this.MaxItems - this.PageOffset) > 0)
                    {
                        input.SetAttr("BatchSize", ValueHelper.xR(this.MaxItems - this.PageOffset));
                    }
                }
                this.Context.CU(new MarketoActivitiesSelect(), input, this);
                return;
            }
            if (this.Operation.Equals("GetCampaignsForSource"))
            {
                AttributeCopier.CopyAttributes(query, input, new string[] {"SOAPWhere", "Limit"});
                if (!ValueHelper.xD(input.GetAttr("MaxOutputItems")))
                {
                    this.MaxItems = ValueHelper.O(input.GetAttr("MaxOutputItems"), -1);
                }
                this.Context.CU(new MarketoCampaignsSelect(), input, this);
                return;
            }
            // RequestCampaign builds SOAPWhere itself from the WHERE values. The map is keyed by
            // lower-cased column name and yields the stored spelling; the three campaign columns
            // are added even if the table metadata lacks them.
            if (this.Operation.Equals("RequestCampaign"))
            {
                columnNames = new StringMap<string, string>();
                index = 0;
                while (index < this.Columns.Length)
                {
                    columnNames.H(this.Columns[index].GetAttr("columnName").ToLower(), this.Columns[index].GetAttr("columnName"));
                    index++;
                }
                campaignColumns = new string[] {"CampaignSource", "CampaignId", "CampaignName"};
                for (index = 0; index < campaignColumns.Length; index++)
                {
                    columnNames.H(campaignColumns[index].ToLower(), campaignColumns[index]);
                }
                AttributeBag where = language.pp("_where");
                string[] whereNames = language.pp("_where").ListAttrs();
                TextBuilder soapWhere = new TextBuilder();
                // Conditions are written as Name<EQ>value and joined with ";", e.g. where values
                // campaignid=5 and campaignname=X give "CampaignId<EQ>5;CampaignName<EQ>X".
                for (index = 0; index < whereNames.Length; index++)
                {
                    if (index > 0)
                    {
                        soapWhere.mN(";");
                    }
                    // The where name is looked up as it is, so it finds a column only when it is
                    // already lower case.
                    if (columnNames.ContainsKey(whereNames[index]))
                    {
                        soapWhere.mN(columnNames.G(whereNames[index])).mN("<EQ>").mN(where.GetAttr(whereNames[index]));
                    }
                }
                input.SetAttr("SOAPWhere", soapWhere.ToString());
                this.Context.CU(new MarketoCampaignsSelect(), input, this);
            }
        }

        /// <summary>
        /// For each column, a value in other:apiname produces a colAPIName#/colName# pair;
        /// otherwise a value in other:xpath produces an XMLResponsePath#/XMLResponseAttrName# pair.
        /// The two attributes of a pair are always written together for the same column.
        /// </summary>
        private void ApplyColumnMappings(AttributeBag input)
        {
            AttributeBag[] columns = this.Columns;
            for (int index = 0; index < columns.Length; index++)
            {
                AttributeBag column = columns[index];
                if (ValueHelper.xD(column.GetAttr("other:apiname")))
                {
                    if (!ValueHelper.xD(column.GetAttr("other:xpath")))
                    {
                        input.SetAttr("XMLResponsePath#", column.GetAttr("other:xpath"));
                        input.SetAttr("XMLResponseAttrName#", column.GetAttr("columnName"));
                    }
                }
                else
                {
                    input.SetAttr("colAPIName#", column.GetAttr("other:apiname"));
                    input.SetAttr("colName#", column.GetAttr("columnName"));
                }
            }
        }

        /// <summary>
        /// Returns the columnName of the first column whose isKey value ValueHelper.e reports as
        /// true, or an empty string if no column qualifies.
        /// </summary>
        private string GetKeyColumnName()
        {
            AttributeBag[] columns = Columns;
            for (int index = 0; index < columns.Length; index++)
            {
                AttributeBag column = columns[index];
                if (ValueHelper.e(column.GetAttr("isKey"), false))
                {
                    return column.GetAttr("columnName");
                }
            }
            return "";
        }

        private void BuildUpdateRequest(AttributeBag update, AttributeBag input)
        {
            // Column indexes are keyed by lower-cased name so that update names are found
            // regardless of case.
            StringMap<string, int> columnIndexes = new StringMap<string, int>();
            for (int columnIndex = 0; columnIndex < Columns.Length; columnIndex++)
            {
                columnIndexes.H(Columns[columnIndex].GetAttr("columnName").ToLower(), columnIndex);
            }
            // If input holds a non-empty value for the key column, that column and value are
            // written as the first name/value pair.
            KeyColumn = this.GetKeyColumnName();
            KeyValue = ValueHelper.G(input.GetAttr(KeyColumn), "");
            if (KeyValue.Length > 0)
            {
                input.SetAttr("xmlRequestAttrName#", KeyColumn);
                input.SetAttr("xmlRequestAttrValue#", KeyValue);
            }
            string[] names = update.ListAttrs();
            for (int nameIndex = 0; nameIndex < names.Length; ++nameIndex)
            {
                string name = names[nameIndex];
                // A name holding several values is rejected; separate line items must use numbered
                // names such as "LineItem_Description#1".
                if (update.GetAttrCount(name) > 1)
                {
                    throw new MarketoException2("MarketoADO", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
                }
                string columnName = name;
                int itemNumber = 0;
                // A "#" suffix is split off: "LineItem_Description#2" looks up column
                // LineItem_Description with item number 2. ValueHelper.O is given 0 as its
                // default, and a number of 0 or below sends the bare column name.
                int hashIndex = columnName.IndexOf("#");
                if (hashIndex >= 0)
                {
                    itemNumber = ValueHelper.O(StringHelper.j(columnName, hashIndex + 1), 0);
                    columnName = StringHelper.w(columnName, 0, hashIndex);
                }
                // Names that match no column are skipped, and so are columns whose isreadonly
                // value ValueHelper.e reports as true.
                if (columnIndexes.ContainsKey(columnName.ToLower()))
                {
                    int columnIndex = columnIndexes.G(columnName.ToLower());
                    string dataType = Columns[columnIndex].GetAttr("datatype");
                    string readOnly = Columns[columnIndex].GetAttr("isreadonly");
                    if (ValueHelper.e(readOnly, false))
                    {
                        continue;
                    }
                    if (itemNumber > 0)
                    {
                        input.SetAttr("xmlRequestAttrName#", columnName + "#" + itemNumber);
                    }
                    else
                    {
                        input.SetAttr("xmlRequestAttrName#", columnName);
                    }
                    // When StringHelper.M matches the datatype with "boolean", the value is sent
                    // lower-cased, so "True" becomes "true"; other values go through
                    // ValueHelper.xT.
                    if (StringHelper.M(dataType, "boolean"))
                    {
                        input.SetAttr("xmlRequestAttrValue#", update.GetAttr(name).ToLower());
                    }
                    else
                    {
                        input.SetAttr("xmlRequestAttrValue#", ValueHelper.xT(update.GetAttr(name)));
                    }
                }
            }
        }

        /// <summary>
        /// Counts a row while the limit allows; a negative MaxItems means no limit. With MaxItems
        /// 3, the first three calls raise PageOffset to 3 and call Context.pm(), only the first two
        /// can add rows@next, and later calls do nothing.
        /// </summary>
        public void AdvancePage(AttributeBag row)
        {
            if ((this.MaxItems < 0) || (PageOffset < this.MaxItems))
            {
                PageOffset++;
                // The continuation token is attached only when the row carries a nextpage value
                // and more rows may still be taken.
                if (!ValueHelper.xD(row.GetAttr("nextpage")) && ((PageOffset < this.MaxItems) || (this.MaxItems < 0)))
                {
                    row.SetAttr("rows@next", PageOffset + "|" + row.GetAttr("nextpage"));
                }
                Context.pm();
            }
        }

        protected internal string KeyColumn = "";
        protected internal string KeyValue = "";
        /// <summary>
        /// -1 means no limit; Execute replaces it with MaxOutputItems when that is present.
        /// </summary>
        protected internal int MaxItems = -1;
        /// <summary>
        /// Rows counted so far: restored from rows@next by Execute and raised by AdvancePage.
        /// </summary>
        protected internal int PageOffset = 0;
    }
}
