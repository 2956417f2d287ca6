/*
 * Writes one output row per Salesforce picklist value of a table, with table and column names,
 * active and default flags, label, value and a column|value id. Run reads TableName and
 * RecordTypeId from the query definition. On one branch it runs DescribeObjectOperation with this
 * object as handler, and AddColumnMetadata expands each described field into value rows. On the
 * other it calls the UI API picklist-values endpoint for that record type and parses the JSON, and
 * SavePicklistValue emits a row per parsed value. Run stores tableName for SavePicklistValue,
 * while AddColumnMetadata uses originalTableName.
 */
namespace SalesforceConnector
{
    /// <summary>
    /// Describes Salesforce picklist values
    /// </summary>
    ///
    internal class PicklistFieldSync : TableColumnMapper, IRecordHandler
    {
        /// <summary>
        /// The name of the table whose picklist values are returned
        /// </summary>
        private string tableName;

        /// <summary>
        /// Returns the picklist values of a table, limited to a record type when one is given.
        /// </summary>
        ///
        /// <param name="cmd">The command to execute.</param>
        public override void Run(IStatementContext cmd)
        {
            Initialize(cmd);
            tableName = QueryMetadata.uB(queryDefinition.s().hc(), "TableName");
            var recordTypeId = QueryMetadata.uB(queryDefinition.s().hc(), "RecordTypeId");
            if (DataUtils.sg(recordTypeId))
            {
                cmd.wS(new DescribeObjectOperation(), base.requestSettings, this);
            }
            else
            {
                var apiVersion = ConnectionConfigurator.GetSoapUrlSuffix(cmd);
                // Fp combines ServerUrl, the pattern /services/.* and the UI API path. For table
                // Account and record type R1 the path ends in
                // /services/data/v{apiVersion}/ui-api/object-info/Account/picklist-values/R1.
                var url = DataUtils.Fp(
                    base.requestSettings.RP("ServerUrl"), "/services/.*", "/services/data/v" + apiVersion + "/ui-api/object-info/" + tableName
                    + "/picklist-values/" + recordTypeId);
                var request = new HttpRequestBuilder(base.requestSettings, QueryMetadata.AO(cmd));
                request.ce(url); request.Oq("Bearer " + base.requestSettings.RP("SessionId")); request.ON("application/json"); request.e("application/json");
                request.hL(connectionSettings);
                var parser = new RecordParser(cmd);
                // Rows are read at each field under picklistFieldValues and at each entry of its
                // values array. The map below puts the field's own key, the % segment, into
                // column_name, which SavePicklistValue reads.
                var paths = new ObjectList<string>(); paths.Add("/json/picklistFieldValues/*");
                paths.Add("/json/picklistFieldValues/*/values"); parser.gv(paths);
                var columnMap = new PropertyCollection(); columnMap.B("/json/picklistFieldValues/%", "column_name");
                parser.r(columnMap);
                parser.H(this);
                var writer = SoapRequestBase.CreateWriter(request, parser, cmd);
                writer.SendGet();
            }
        }

        /// <summary>
        /// Execute callback for each Row of results
        /// </summary>
        /// <param name="row">The current row of data.</param>
        public override void AddColumnMetadata(IResultRow row)
        {
            int valueCount = row.Ra("picklistvalues_value");
            AddColumnName(row, row.RP("name"));
            // columnName is read back from the output row after AddColumnName, so that call must
            // come first. Every value row of this field reuses it.
            string columnName = serviceContext.xo().RP("columnname");
            int index = 0;
            while (index < valueCount)
            {
                serviceContext.Fj("tablename", originalTableName);
                serviceContext.Fj("columnname", columnName);
                // The index-th item of each picklistvalues_ field describes the same value, so
                // these fields are read as parallel lists.
                serviceContext.Fj("picklist_isactive", row.Fb("picklistvalues_active", index));
                serviceContext.Fj("picklist_isdefault", row.Fb("picklistvalues_defaultvalue", index));
                serviceContext.Fj("picklist_label", row.Fb("picklistvalues_label", index));
                serviceContext.Fj("picklist_value", row.Fb("picklistvalues_value", index));
                // id joins the column and the value with '|', e.g. Status and Open give
                // Status|Open.
                serviceContext.Fj("id", columnName + "|" + serviceContext.xo().RP("picklist_value"));
                serviceContext.xI();
                index++;
            }
        }


        /// <summary>
        /// Used when RecordTypeId is not null or empty
        /// </summary>
        /// 
        public void SavePicklistValue(IStatementContext cmd)
        {
            var row = cmd.xo();
            // A value is the default when DataUtils.AM matches it with defaultValue.value.
            // picklist_isactive is written as true for every value on this path.
            var isDefault = DataUtils.AM(row.RP("defaultValue.value"), row.RP("value"));
            cmd.Fj("tablename", tableName);
            cmd.Fj("columnname", row.RP("column_name"));
            cmd.Fj("picklist_isactive", "true");
            cmd.Fj("picklist_isdefault", (isDefault ? "true" : "false"));
            cmd.Fj("picklist_label", row.RP("label"));
            cmd.Fj("picklist_value", row.RP("value"));
            cmd.Fj("id", row.RP("column_name") + "|" + row.RP("value"));
            cmd.xI();
        }
    }
}
