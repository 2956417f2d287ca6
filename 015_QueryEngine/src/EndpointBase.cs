/*
 * Base endpoint for the service's REST API. It creates the authentication connector, the query
 * builder and the request connector, limits which statement kinds run on which tables, and builds
 * the base URL from the connection's url setting. Execute loads the table's metadata into the
 * builder before the base run. BuildRequest dispatches the builder, turns its parameters into a
 * query string and, when asked, into a JSON body. In that body, any parameter whose value names a
 * temporary table is replaced by that table's rows, serialized as a JSON array.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace QueryEngine
{
    /// <summary>
    /// Builds the requests of the service and their Json bodies.
    /// </summary>
    internal class EndpointBase : ServiceEndpoint
    {
        #region IParseProcessor Members

        public override void InitializeServices()
        {
            AuthConnector = new BasicAuthConnector();

            Builder = new ApiQueryBuilder();
            RequestConnector = new WorkflowRequestConnector();

            // ErrorPaths is assigned through the type name, so the value is shared by every
            // ServiceEndpoint and not only by this instance.
            ServiceEndpoint.ErrorPaths = new string[]
            {
                "/json/error/errorCode", "/json/error/cause"
            };
        }

        public override bool IsSupportedState(ColumnKind kind)
        {
            bool supported;

            switch (kind)
            {
            case ColumnKind.SELECT:
            case ColumnKind.UPDATE:
            case ColumnKind.DELETE:
                supported = true;
                break;

            case ColumnKind.ATTACH:
                // Attach is allowed on every table except NotificationItems, and detach only on
                // NotificationItems.
                supported = !TextUtil.EqualsIgnoreCase(TableName, "NotificationItems");
                break;

            case ColumnKind.DETACH:
                supported = TextUtil.EqualsIgnoreCase(TableName, "NotificationItems");
                break;

            default:
                supported = false;
                break;
            }

            return supported;
        }

        #endregion

        #region IParseProcessor Members

        protected internal override void RegisterHandlers()
        {
            RequestConnector.RegisterHandler(typeof(ApiResponseHandler), HandlerRegistry.HandlerKind.Response);
            base.RegisterHandlers();
        }

        #endregion

        #region ILogicalObject Members

        public override void Configure(IDocumentNode node)
        {
            base.Configure(node);
            // For a url setting X, the base URL is X followed by /g/api/v1/.
            BaseUrl = Connection.ResolveConnection("url") + "/g/api/v1/";
        }

        #endregion

        #region ILogicalObject Members

        public override void Execute()
        {
            base.Metadata = ConnectionHelper.LoadMetadata(Document, TableName, true);

            Builder.SetOptions(base.Metadata);
            // A true argument makes LoadEntries keep columns whose value resolves to null text
            // instead of skipping them.
            Builder.SetExcludeMissing(true);

            base.Execute();
        }

        #endregion

        protected internal void BuildRequest(bool withBody)
        {
            Builder.Dispatch();

            AliasMap<string, QueryParameter> parameters = Builder.GetParameters();

            // CUDXPath holds a comma-separated list of output columns, which is passed on to the
            // query-string builder.
            string[] outputColumns = StringHelper.Split(Document.GetString("CUDXPath"), ",");

            // Internal column names replace parameter names where a column defines one (see
            // AddTriple), and remaining parameters are not appended.
            Url = BaseUrl + QueryBuilder.BuildQueryString(parameters, outputColumns, true, true, false);

            bool skipBody = !withBody;

            // Without a body only the URL is set; with one, temporary-table values are expanded
            // first and the parameters are then formatted as the JSON postdata.
            if (!skipBody)
            {
                ResolveTempTables(parameters);

                RequestProperties.Set("postdata", FormatBody(parameters, "json"));
            }
        }

        private void ResolveTempTables(AliasMap<string, QueryParameter> parameters)
        {
            IValueHolder keys = parameters.GetKeys();

            while (keys.MoveNext())
            {
                string key = (string)keys.GetCurrent();

                string value = parameters.Get(key).GetValue();

                // A value that begins with #TEMP names a temporary table, and that table's rows
                // replace the value.
                bool isTempTable = StringHelper.StartsWith(value, "#TEMP", true);

                if (isTempTable)
                {
                    QueryParameter parameter = parameters.Get(key);
                    IEntry[] rows = LoadRows(parameters, key, value);

                    parameters.Remove(key);
                    parameter.SetValue(this.SerializeRows(rows));
                    parameters.Put(key, parameter);
                }
            }
        }

        private IEntry[] LoadRows(AliasMap<string, QueryParameter> parameters, string key, string tableName)
        {
            BulkRowsTable table = Connection.GetQueryBuilder();
            IEntry[] rows = null;

            try
            {
                // Rows are resolved by table name, by the parameter's column name and by the
                // column's other:childtable attribute; any failure is rethrown wrapped.
                rows = (IEntry[])TableLoader.ResolveRows(table, tableName, parameters.Get(key).Column().GetName(), parameters.Get(key).Column().GetAttribute("other:childtable"), true, true);
            }
            catch (Exception ex)
            {
                throw new WrappedException(ex);
            }

            return rows;
        }

        private string SerializeRows(IEntry[] rows)
        {
            JsonBuilder builder = new JsonBuilder();
            int index = 0;

            // Each row becomes one array element. Two rows with columns Id and Name set
            // /json[0]/Id, /json[0]/Name, /json[1]/Id and /json[1]/Name, with the value type
            // picked automatically.
            for (int r = 0; r < rows.Length; r++)
            {
                IEntry row = rows[r];
                string[] columns = row.GetColumnNames();

                for (int s = 0; s < columns.Length; s++)
                {
                    string column = columns[s];

                    builder.Set("/json[" + index + "]/" + column, row.GetValue(column), ValueHint<JsonNode>.Auto);
                }

                index++;
            }

            string json = builder.ToString();

            return json;
        }
    }
}
