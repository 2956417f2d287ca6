/*
 * Turns query criteria into XML filter elements and builds XML request bodies for the select,
 * insert, update, report, OAuth and test-connection commands. Each IActivity command follows the
 * same order: Execute stores the request, prepares the shared connection record, writes the body,
 * then calls request.ka with itself as handler, so HandleResponse runs for each returned record
 * and calls request.OQ to emit output. FreshBooksFilterBuilder feeds FreshBooksSelectCommand
 * through the FBQuery and FBMethod query values. FreshBooksProcedureRegistry maps procedure names
 * to command types and fixes connection settings once, in its static constructor.
 */
using System;
using System.Security;

namespace Records
{
    /// <summary>
    /// Adds two computed keys, FBQuery and FBMethod, to the base filter keys. Any name this class
    /// resolves to an empty string falls back to the base implementation.
    /// </summary>
    internal class FreshBooksFilterBuilder : QueryFilterBase
    {
        /// <summary>
        /// Set while FBQuery is resolved if any compared column is a key column, and read when
        /// FBMethod is resolved. FBQuery must therefore be resolved first on the same instance, or
        /// FBMethod answers for the previous query ("list" on a fresh instance).
        /// </summary>
        private bool keyFilterUsed = false;
        private static string QueryKey = "FBQuery";
        private static string MethodKey = "FBMethod";

        /// <summary>
        /// Keeps the base key names and appends the two computed keys, so callers enumerating
        /// filter names also request FBQuery and FBMethod.
        /// </summary>
        public override ItemList<string> GetKeyNames()
        {
            ItemList<string> keys = base.GetKeyNames();
            keys.Add(QueryKey);
            keys.Add(MethodKey);
            return keys;
        }

        /// <summary>
        /// A null or empty resolved value counts as not found. This covers FBQuery with no criteria
        /// and every name other than the two keys; the base value is used in those cases.
        /// </summary>
        public override string GetFilterValue(string name, RequestContext context)
        {
            string value = ResolveValue(name, context);
            bool found = value != null && value.Length > 0;
            if (!found)
            {
                value = base.GetFilterValue(name, context);
            }
            return value;
        }

        private string ResolveValue(string name, RequestContext context)
        {
            // Branch taken when StringHelper.i accepts name against QueryKey. The filter text is
            // rebuilt from scratch on every call.
            if (StringHelper.i(name, QueryKey))
            {
                TextBuilder filter = new TextBuilder();
                // Cleared before walking the criteria so a key column from an earlier query cannot
                // turn this query's method into "get".
                keyFilterUsed = false;
                // Every link of the chain is null-checked, so a context without criteria produces
                // an empty filter and the base value is used instead.
                bool hasCriteria = context.Q != null && context.Q.Y() != null && context.Q.Y().bit != null;
                if (hasCriteria)
                {
                    AppendFilter(context.Q.Y().bit, filter, context.l, context.q, context.Q.Y().bir);
                }
                return filter.ToString();
            }
            else if (StringHelper.i(name, MethodKey))
            {
                // A key column in the criteria selects the single-item "get" method. Without one,
                // the "list" method is used.
                if (keyFilterUsed)
                {
                    return "get";
                }
                else
                {
                    return "list";
                }
            }
            else
                return "";
        }

        /// <summary>
        /// Walks the criteria tree recursively and appends one element line per comparison. And
        /// nodes visit o before D, so elements appear in the order the comparisons were written.
        /// Any non-composite node is cast to ComparisonExpression, and the cast throws if the node
        /// is some other type.
        /// </summary>
        private void AppendFilter(ExpressionBase expression, TextBuilder filter, ItemList<ColumnValue> values, ItemList<DataRecord> columns, ItemList<ColumnInfo> columnInfos)
        {
            bool check = expression is CompositeExpression;
            if (check)
            {
                CompositeExpression composite = (CompositeExpression)expression;
                LogicalOperator logicalOperator = composite.Y;
                // Operators other than And and Or match no case and add nothing for that subtree.
                switch (logicalOperator)
                {
                    case LogicalOperator.And:
                        {
                            AppendFilter(composite.o, filter, values, columns, columnInfos);
                            AppendFilter(composite.D, filter, values, columns, columnInfos);
                            break;
                        }
                    // Filter elements are only concatenated, so this output has no way to express
                    // alternatives. Any Or anywhere in the tree aborts the whole query.
                    case LogicalOperator.Or:
                        {
                            throw new ActivityException("FreshBooksQueryItem", "The Or operator is not supported for FreshBooks.");
                        }
                }
            }
            else
            {
                ComparisonExpression comparison = (ComparisonExpression)expression;
                string columnName = comparison.s.O;
                string comparisonType = comparison.J.ToLower();
                // These stay at their defaults when no column record matches. In that case the
                // value is written as a plain element named after the column exactly as it appears
                // in the query.
                string dataType = null;
                bool searchable = false;
                bool isKey = false;
                // The first column record that kC matches supplies the data type, key and
                // searchable flags and the internal element name. The loop then stops.
                foreach (DataRecord column in columns)
                {
                    check = column.Im("columnName") == null || !CertificateUtilities.kC(column.Im("ColumnName"), columnName);
                    if (!check)
                    {
                        dataType = column.Im("datatype");
                        isKey = StringSplitter.Y(column.Im("IsKey"), false);
                        searchable = StringSplitter.Y(column.Im("other:searchable"), false);
                        check = !isKey;
                        if (!check)
                        {
                            // Records key use for the later FBMethod lookup.
                            keyFilterUsed = true;
                        }
                        columnName = column.Im("other:internalname");
                        // Key columns are always filterable. Other columns must carry
                        // other:searchable, or the query is rejected.
                        check = isKey || searchable;
                        if (!check)
                        {
                            throw new ActivityException("FreshBooksQueryItem", column.Im("columnName") + " is not searchable.");
                        }
                        break;
                    }
                }
                // Starts from the comparison's literal. When bjb.r() holds and parameter values
                // exist, the value is replaced by the matching ColumnValue's F as text. If the
                // lookup finds nothing, the literal is kept.
                object value = comparison.bjb.O;
                check = comparison.bjb.r() && values != null;
                if (check)
                {
                    ColumnValue columnValue = RowLookup.s(values, comparison.bjb.O);
                    check = columnValue != null && columnValue.F != null;
                    if (check)
                    {
                        value = columnValue.F.ToString();
                    }
                }
                // Datetime columns cannot take equality. < and <= become a _to element and > and
                // >= become a _from element, and any other operator throws. Example: internal name
                // "date" with ">=" gives "<date_from>…</date_from>".
                check = !StringHelper.i(dataType, "datetime");
                if (!check)
                {
                    string suffix = "";
                    check = !comparisonType.Equals("<") && !comparisonType.Equals("<=");
                    if (!check)
                    {
                        suffix = "to";
                    }
                    else
                    {
                        check = !comparisonType.Equals(">") && !comparisonType.Equals(">=");
                        if (!check)
                        {
                            suffix = "from";
                        }
                        else
                        {
                            throw new ActivityException("FreshBooksQueryItem", "Unsupported operator for a date-and-time value.");
                        }
                    }
                    filter.QQ("<" + columnName + "_" + suffix + ">");
                    // The value is cast to string and reformatted with the given pattern through
                    // StringSplitter.ce. A non-string value makes the cast throw.
                    filter.QQ(StringSplitter.ce((string)value, "yyyy-MM-dd HH:mm:ss"));
                    filter.QQ("</" + columnName + "_" + suffix + ">\r\n");
                    return;
                }
                filter.QQ("<" + columnName + ">");
                // Escaping keeps characters such as < and & in user values from breaking the
                // request XML.
                filter.QQ(SecurityElement.Escape((string)value));
                filter.QQ("</" + columnName + ">\r\n");
            }
        }
    }

    /// <summary>
    /// Supplies a ForwardingSettingsProvider as the connector configuration.
    /// </summary>
    internal sealed class FreshBooksConfigFactory : ConfigFactoryBase
    {
        public override ConnectorConfig CreateConfig()
        {
            ConnectorConfig config = new ForwardingSettingsProvider();
            return config;
        }
    }
    internal class FreshBooksReportCommand : FreshBooksCommandBase, ICommand, IActivity
    {
        /// <summary>
        /// limit and hasLimit cap the number of emitted rows. columnMap maps each response XPath to
        /// its column name. groupByDate is derived from the table name. rowCount counts the records
        /// handled so far.
        /// </summary>
        private ConnectorRequest request;
        private int limit = 0;
        private bool hasLimit = false;
        private KeyValueMap<string, string> columnMap = new KeyValueMap<string, string>();
        private bool groupByDate = false;
        private int rowCount = 0;
        /// <summary>
        /// Returns an empty string, like the other commands in this file except the XML end
        /// command.
        /// </summary>
        public string GetCommandText()
        {
            string text = "";
            return text;
        }

        /// <summary>
        /// The order matters: columnMap is filled before any response arrives, and groupByDate is
        /// set before BuildReportRequest reads it.
        /// </summary>
        public void Execute(ConnectorRequest request)
        {
            this.request = request;
            this.Initialize(request);

            DataRecord query = base.languageService.OQ("_query");
            string table = query.Im("Table");

            DataRecord[] columns = base.rows;

            // Columns for which bg flags the other:internalxpath value are left out of the map, so
            // their response fields are never copied.
            foreach (DataRecord column in columns)
            {
                bool skip = StringSplitter.bg(column.Im("other:internalxpath"));
                if (!skip)
                {
                    columnMap.P(column.Im("other:internalxpath"), column.Im("columnname"));
                }
            }

            string groupBySuffix = "groupbydate";
            // The suffix test is case-insensitive because the table name is lower-cased first.
            // Example: "ProfitGroupByDate" sets groupByDate, and the report name becomes "Profit",
            // so the request method is "report.getProfit".
            groupByDate = table.ToLower().EndsWith(groupBySuffix);
            bool noGrouping = !groupByDate;
            if (!noGrouping)
            {
                table = StringHelper.P(table, 0, table.Length - groupBySuffix.Length);
            }

            BuildReportRequest(table);
            // A missing or non-numeric limit falls back to 0. Zero or a negative value means no
            // cap.
            limit = StringSplitter.d(query.Im("limit"), 0);
            bool noLimit = limit <= 0;
            if (!noLimit)
            {
                hasLimit = true;
            }
            // Passes the prepared connection record and this object as the response handler.
            request.ka(new DeleteCompletion(), connection, this);
        }

        /// <summary>
        /// Writes the whole XML request into the connection's "data" entry, then registers numbered
        /// path/name pairs that name the response fields.
        /// </summary>
        private void BuildReportRequest(string reportName)
        {
            string service = "report";
            string dateTo = request.OW("date_to");
            string dateFrom = request.OW("date_from");
            string clientId = request.OW("client_id");
            string status = request.OW("status");

            TextBuilder body = new TextBuilder();
            body.QQ("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            body.QQ("<request method=\"");
            body.QQ(service);
            body.QQ(".");
            body.QQ("get" + reportName);
            body.QQ("\">");

            TextBuilder parameters = new TextBuilder();
            // Each optional input is added only when given. Dates are reformatted with the same
            // pattern the filter builder uses, and text values are escaped.
            parameters.QQ(!StringSplitter.bg(dateTo) ? "<date_to>" + StringSplitter.ce(dateTo, "yyyy-MM-dd HH:mm:ss") + "</date_to>" : "");
            parameters.QQ(!StringSplitter.bg(dateFrom) ? "<date_from>" + StringSplitter.ce(dateFrom, "yyyy-MM-dd HH:mm:ss") + "</date_from>" : "");
            parameters.QQ(!StringSplitter.bg(clientId) ? "<client_id>" + SecurityElement.Escape(clientId) + "</client_id>" : "");
            parameters.QQ(!StringSplitter.bg(status) ? "<status>" + SecurityElement.Escape(status) + "</status>" : "");
            body.QQ(parameters.ToString());

            // A rows@next value on the connection asks for that page; without it no page element
            // is sent.
            bool skip = connection.Im("rows@next") == null;
            if (!skip)
            {
                body.QQ("<page>");
                body.QQ(connection.Im("rows@next") ?? "");
                body.QQ("</page>");
            }

            skip = !groupByDate;
            if (!skip)
            {
                body.QQ("<group_by>date</group_by>");
            }

            body.QQ("</request>");
            connection.RR("data", body.ToString());

            connection.RR("elementmappath#1", "/response/reports@pages");
            connection.RR("elementmapname#1", "response@pages");
            connection.RR("elementmappath#2", "/response/reports@page");
            connection.RR("elementmapname#2", "response@page");
            connection.RR("elementmappath#3", "/response/reports@per_page");
            connection.RR("elementmapname#3", "response@per_page");
            connection.RR("elementmappath#4", "/response/reports@total");
            connection.RR("elementmapname#4", "response@total");

            connection.RR("elementmappath#4", "/response@status");
            connection.RR("elementmapname#4", "response@status");

            // The fifth pair names the /response/error element error_message, which HandleResponse
            // checks before anything else.
            connection.RR("elementmapname#5", "error_message");
            connection.RR("elementmappath#5", "/response/error");
            connection.RR("repeatelement#", "/response/error");
        }

        /// <summary>
        /// Throws on any error message. Otherwise it copies every record field found in columnMap
        /// to its column name, then decides whether to emit the row.
        /// </summary>
        public void HandleResponse(DataRecord record)
        {
            bool skip = StringSplitter.bg(record.Im("error_message"));
            if (!skip)
            {
                throw new ActivityException("Freshbooks exception", "Server Error: " + record.Im("error_message"));
            }
            string[] names = record.Iz("*");
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                skip = !columnMap.ContainsKey(name);
                if (!skip)
                {
                    record.RR(columnMap.r(name).ToString(), record.Im(name));
                }
            }
            // hasLimit is tested first, so rowCount only grows when a limit is set. Example with
            // limit 2: records one and two are emitted, and the third gives 3 > 2 and returns
            // without request.OQ.
            if (hasLimit && ++rowCount > limit)
            {
                return;
            }
            request.OQ();
        }
    }
    /// <summary>
    /// Builds a create request from the input values.
    /// </summary>
    internal class FreshBooksInsertCommand : FreshBooksCommandBase, ICommand, IActivity
    {
        private ConnectorRequest request;
        public string GetCommandText()
        {
            string text = "";
            return text;
        }

        public void Execute(ConnectorRequest request)
        {
            this.request = request;
            this.Initialize(request);

            DataRecord input = languageService.OQ("_input");

            TextBuilder body = new TextBuilder();
            // itemName becomes the wrapper element. Example: "client" with one supplied column
            // whose internal name is "first_name" gives
            // <client><first_name>…</first_name></client>.
            string itemName = request.OW("itemName");

            body.QQ("<");
            body.QQ(itemName);
            body.QQ(">");

            // One pass per column metadata record. Columns whose input is null are omitted from
            // the body entirely.
            foreach (DataRecord columnMetadata in rows)
            {
                string internalName = columnMetadata.Im("other:internalName");
                string columnName = columnMetadata.Im("ColumnName");
                bool isReadOnly = StringSplitter.Y(columnMetadata.Im("IsReadOnly"), false);
                bool hasValue = false;

                bool skip = input.Im(columnName) == null;
                if (!skip)
                {
                    hasValue = true;
                }

                // Supplying a value for any read-only column aborts the insert before any request
                // is sent.
                skip = !hasValue || !isReadOnly;
                if (!skip)
                {
                    throw new ActivityException("Insert", "Column " + columnName + " is read-only.");
                }

                skip = !hasValue;
                if (!skip)
                {
                    body.QQ("<" + internalName + ">");
                    body.QQ(EncodeColumnValue(columnName, input.Im(columnName)));
                    body.QQ("</" + internalName + ">");
                }
            }

            body.QQ("</");
            body.QQ(itemName);
            body.QQ(">");

            // The "create" operation name and the assembled item XML go to BuildRequest.
            BuildRequest("create", body.ToString());
            connection.RR("RepeatElement", "/response/");

            request.ka(new DeleteCompletion(), connection, this);
        }

        /// <summary>
        /// Column names ending in "Aggregate", after underscores are removed, carry nested XML such
        /// as the select command's BuildNestedXml output, so they are written unescaped to stay
        /// markup. Example: "Line_Aggregate" is passed raw and "Name" is escaped. The test is
        /// ordinal, so "lineaggregate" is escaped.
        /// </summary>
        private static string EncodeColumnValue(string columnName, string value)
        {
            bool isAggregate = columnName != null && columnName.Replace("_", "").EndsWith("Aggregate", StringComparison.Ordinal);
            return isAggregate ? value : SecurityElement.Escape(value);
        }

        /// <summary>
        /// Throws on an error. Otherwise it returns the new id under itemname plus "id", read from
        /// itemname plus "_id". Example: itemname "client" reads client_id and outputs clientid.
        /// </summary>
        public void HandleResponse(DataRecord record)
        {
            bool skip = StringSplitter.bg(record.Im("error"));
            if (!skip)
            {
                throw new ActivityException("Insert", record.Im("error"));
            }
            request.SO(record.Im("itemname") + "id", record.Im(record.Im("itemname") + "_id"));
            request.OQ();
        }
    }
    /// <summary>
    /// Runs the two OAuth steps, getting an authorization URL and getting an access token, and maps
    /// their results to output names.
    /// </summary>
    internal class FreshBooksOAuthCommand : FreshBooksCommandBase, ICommand, IActivity
    {
        private ConnectorRequest request;
        private DataRecord connectionInfo;
        private string operation;
        public string GetCommandText()
        {
            string text = "";
            return text;
        }

        /// <summary>
        /// Unlike the other commands it does not call Initialize. It fills connection itself from
        /// request.OI and request.OR before applying the connection settings.
        /// </summary>
        public void Execute(ConnectorRequest request)
        {
            this.request = request;
            connection = request.OI();
            StringSplitter.DD(request.OR(), connection, false);

            ILanguageService service = (ILanguageService)request.Oz("language.service");
            connectionInfo = service.OQ("_connection");

            ConnectionConfigurator.ApplyConnectionSettings(request, connection);

            // All three OAuth endpoints are built on a host derived from the company_name
            // connection value.
            connection.RR("access_token_url", "https://" + connection.Im("company_name") + ".freshbooks.com/oauth/oauth_access.php");
            connection.RR("authorize_url", "https://" + connection.Im("company_name") + ".freshbooks.com/oauth/oauth_authorize.php");
            connection.RR("request_token_url", "https://" + connection.Im("company_name") + ".freshbooks.com/oauth/oauth_request.php");

            // Each optional input is copied to the connection only when bg does not flag it.
            // authtoken and authkey are renamed to token and token_secret.
            bool skip = StringSplitter.bg(request.OW("callbackurl"));
            if (!skip)
            {
                connection.RR("callback_url", request.OW("callbackurl"));
            }

            skip = StringSplitter.bg(request.OW("authmode"));
            if (!skip)
            {
                connection.RR("authmode", request.OW("authmode"));
            }

            skip = StringSplitter.bg(request.OW("authtoken"));
            if (!skip)
            {
                connection.RR("token", request.OW("authtoken"));
            }

            skip = StringSplitter.bg(request.OW("authkey"));
            if (!skip)
            {
                connection.RR("token_secret", request.OW("authkey"));
            }

            skip = StringSplitter.bg(request.OW("verifier"));
            if (!skip)
            {
                connection.RR("verifier", request.OW("verifier"));
            }

            // Check the current operation and execute the correct operation
            operation = request.OW("Operation");
            // The operation field chosen here is read again in HandleResponse. An operation other
            // than these two starts no request.
            skip = !operation.Equals("oauthGetAccessToken");
            if (!skip)
            {
                request.ka(new aoC(), connection, this);
            }
            else
            {
                skip = !operation.Equals("oauthGetUserAuthorizationURL");
                if (!skip)
                {
                    request.ka(new aoo(), connection, this);
                }
            }
        }

        /// <summary>
        /// Output is added only when the expected oauth field is present. Either way request.OQ
        /// emits the record, so a missing token still produces a row.
        /// </summary>
        public void HandleResponse(DataRecord record)
        {
            bool skip = !operation.Equals("oauthGetAccessToken");
            if (!skip)
            {
                skip = StringSplitter.bg(record.Im("oauth:token"));
                if (!skip)
                {
                    record.RR("oauthaccesstoken", record.Im("oauth:token"));
                    record.RR("oauthaccesstokensecret", record.Im("oauth:token_secret"));
                    record.RR("expiresin", "31536000");
                }
            }
            else
            {
                skip = !operation.Equals("oauthGetUserAuthorizationURL");
                if (!skip)
                {
                    skip = StringSplitter.bg(record.Im("oauth:url"));
                    if (!skip)
                    {
                        record.RR("URL", record.Im("oauth:url"));
                        record.RR("AuthToken", record.Im("oauth:token"));
                        record.RR("AuthKey", record.Im("oauth:token_secret"));
                    }
                }
            }
            request.OQ();
        }

    }
    /// <summary>
    /// Holds static connector wiring read by code outside this class: the procedure-name-to-command
    /// map and the default connection settings.
    /// </summary>
    internal class FreshBooksProcedureRegistry
    {
        public static bool usesOAuth;
        public static bool schemaLoaded;
        /// <summary>
        /// Runs once, before the first use of the type, so the settings strings and the factory
        /// registration happen exactly once per process.
        /// </summary>
        static FreshBooksProcedureRegistry()
        {
            usesOAuth = false;
            schemaLoaded = false;
            reservedNames = null;
            pageColumns = null;
            procedureTypes = new KeyValueMap<string, Type>();
            schemaTypes = null;
            connectionSettings = new ConnectionSettings();
            connectionSettings.H("UseOAuth=*");
            connectionSettings.H("XAuthProperties=Token");
            connectionSettings.H("UseOAuthForSchemaQuery=false");
            ConnectorRegistry.j(new FreshBooksConfigFactory());
            // Procedure names are upper-case keys. Each maps to the command type that handles it,
            // for example GETREPORT to FreshBooksReportCommand.
            procedureTypes.P("MELMETRO.FRESHBOOKSADOOPS.SELECT", typeof(FreshBooksSelectCommand));
            procedureTypes.P("MELMETRO.FRESHBOOKSADOOPS.INSERT", typeof(FreshBooksInsertCommand));
            procedureTypes.P("MELMETRO.FRESHBOOKSADOOPS.UPDATE", typeof(FreshBooksUpdateCommand));
            procedureTypes.P("MELMETRO.FRESHBOOKSADOOPS.DELETE", typeof(DeleteCommand));
            procedureTypes.P("MELMETRO.FRESHBOOKSADOOPS.OAUTH", typeof(FreshBooksOAuthCommand));
            procedureTypes.P("MELMETRO.FRESHBOOKSADOOPS.TESTCONNECTION", typeof(FreshBooksTestConnectionCommand));
            procedureTypes.P("MELMETRO.FRESHBOOKSADOOPS.GETREPORT", typeof(FreshBooksReportCommand));
        }

        public static string[] reservedNames;
        public static string[] pageColumns;
        public static KeyValueMap<string, Type> procedureTypes;
        public static KeyValueMap<string, Type> schemaTypes;
        public static ConnectionSettings connectionSettings;
    }
    /// <summary>
    /// Runs a get or list request built by the filter builder and turns each response record into
    /// output. It pages through results and applies an optional row limit.
    /// </summary>
    internal class FreshBooksSelectCommand : FreshBooksCommandBase, ICommand, IActivity
    {
        private ConnectorRequest request;
        /// <summary>
        /// Each nested collection has a field list, a table prefix used to build record keys, and
        /// an element name. All three feed BuildNestedXml.
        /// </summary>
        public static string[] ContactFields;
        public static string ContactsTable;
        public static string ContactElement;
        public static string[] CreditFields;
        public static string CreditsTable;

        public static string CreditElement;
        public static string[] ProjectFields;
        public static string ProjectsTable;
        public static string ProjectElement;
        public static string[] EstimateContactFields;

        public static string EstimateContactsTable;
        public static string EstimateContactElement;
        public static string[] LineFields;
        public static string LinesTable;
        public static string LineElement;

        public static string[] InvoiceContactFields;
        public static string InvoiceContactsTable;
        public static string InvoiceContactElement;
        public static string[] InvoiceLineFields;
        public static string InvoiceLinesTable;

        public static string InvoiceLineElement;
        public static string[] TaskFields;
        public static string TasksTable;
        public static string TaskElement;
        public static string[] StaffFields;

        public static string StaffTable;
        public static string StaffElement;
        public static string[] RecurringContactFields;
        public static string RecurringContactsTable;
        public static string RecurringContactElement;

        public static string[] RecurringLineFields;
        public static string RecurringLinesTable;
        public static string RecurringLineElement;
        /// <summary>
        /// Tables whose repeats are written as flat value elements instead of wrapped records. Only
        /// the credits table is listed.
        /// </summary>
        public static string[] AggregateTableNames;

        private int limit = 0;
        private bool hasLimit = false;

        static FreshBooksSelectCommand()
        {
            ContactFields = new string[] { "contact_id", "username", "first_name", "last_name", "email", "phone1", "phone2" };
            ContactsTable = "contacts_contact";
            ContactElement = "contact";
            CreditFields = new string[] { "credit", "currency" };
            CreditsTable = "credits";
            CreditElement = "credit";
            ProjectFields = new string[] { "project_id" };
            ProjectsTable = "projects_project";
            ProjectElement = "project";
            EstimateContactFields = new string[] { "contact_id" };
            EstimateContactsTable = "contacts_contact";
            EstimateContactElement = "contact";
            LineFields = new string[] { "name", "description", "unit_cost", "quantity", "amount", "tax1_name", "tax2_name", "tax1_percent", "tax2_percent", "type" };
            LinesTable = "lines_line";
            LineElement = "line";
            InvoiceContactFields = new string[] { "contact_id" };
            InvoiceContactsTable = "contacts_contact";
            InvoiceContactElement = "contact";
            InvoiceLineFields = new string[] { "line_id", "amount", "name", "description", "unit_cost", "quantity", "tax1_name", "tax2_name", "tax1_percent", "tax2_percent", "type" };
            InvoiceLinesTable = "lines_line";
            InvoiceLineElement = "line";
            TaskFields = new string[] { "task_id" };
            TasksTable = "tasks_task";
            TaskElement = "task";
            StaffFields = new string[] { "staff_id" };
            StaffTable = "staff_staff";
            StaffElement = "staff";
            RecurringContactFields = new string[] { "contact_id" };
            RecurringContactsTable = "contacts_contact";
            RecurringContactElement = "contact";
            RecurringLineFields = new string[] { "line_id", "name", "description", "unit_cost", "quantity", "amount", "tax1_name", "tax2_name", "tax1_percent", "tax2_percent", "type" };
            RecurringLinesTable = "lines_line";
            RecurringLineElement = "line";
            AggregateTableNames = new string[] { CreditsTable };
        }

        public string GetCommandText()
        {
            string text = "";
            return text;
        }

        /// <summary>
        /// FBQuery and FBMethod arrive as query values produced by FreshBooksFilterBuilder, so the
        /// method is "get" or "list" and the filter may be empty.
        /// </summary>
        public void Execute(ConnectorRequest request)
        {
            this.request = request;
            this.Initialize(request);

            DataRecord query = base.languageService.OQ("_query");
            string filter = query.Im("FBQuery");

            BuildRequest(query.Im("FBMethod"), filter);

            limit = StringSplitter.d(query.Im("limit"), 0);
            bool noLimit = limit <= 0;
            if (!noLimit)
            {
                hasLimit = true;
            }

            request.ka(new DeleteCompletion(), connection, this);
        }

        /// <summary>
        /// Joins the numbered entries name#1 through name#count with commas. Example: count 3 with
        /// values a, b, c gives "a,b,c"; count 0 gives an empty string.
        /// </summary>
        private string JoinValues(DataRecord record, string name)
        {
            string text = "";
            int count = record.IN(name);
            int position = 1;
            while (position <= count)
            {
                bool needsSeparator = position > 1;
                if (needsSeparator)
                {
                    text += ",";
                }
                text += record.Im(name + "#" + position);
                position++;
            }
            return text;
        }

        /// <summary>
        /// Rebuilds a nested collection as XML from flattened record keys. It continues while IN
        /// reports entries for the first field under the current suffix.
        /// </summary>
        public string BuildNestedXml(DataRecord record, string elementName, string tableName, string[] fields)
        {
            int index = 0;
            string suffix = "";
            TextBuilder builder = new TextBuilder();
            // The suffix runs "", "_1", "_2" and so on. Example for the contacts table:
            // contacts_contact_contact_id, then contacts_contact_1_contact_id, stopping at the
            // first suffix with nothing for fields[0].
            while (record.IN(tableName + suffix + "_" + fields[0]) > 0)
            {
                index++;
                bool isAggregate = false;
                string[] aggregateNames = AggregateTableNames;
                for (int i = 0; i < aggregateNames.Length; i++)
                {
                    string aggregateName = aggregateNames[i];
                    bool matches = tableName == aggregateName;
                    if (matches)
                    {
                        isAggregate = true;
                    }
                }
                if (isAggregate)
                {
                    int count = record.IN(tableName + suffix + "_" + fields[0]);
                    int position = 1;
                    while (position <= count)
                    {
                        ItemList<string> attributes = new ItemList<string>();
                        for (int i = 0; i < fields.Length; i++)
                        {
                            // Fields containing "@" are written as attributes named after the text
                            // after "@". Their record key is formatted with "" for the first value
                            // and "_1", "_2" for later ones.
                            bool isAttribute = fields[i].Contains("@");
                            if (isAttribute)
                            {
                                attributes.Add(fields[i]);
                            }
                        }
                        builder.QQ("<" + fields[0] + " ");

                        foreach (string attribute in attributes)
                        {
                            builder.QQ(StringHelper.o(attribute, attribute.IndexOf("@") + 1) + "=\"" + record.Im(tableName + suffix + "_" + string.Format(attribute, position == 1 ? "" : "_" + (position - 1))) + "\"");
                        }
                        // Aggregate values come from fields[0]#position and are not escaped,
                        // unlike the wrapped-record branch below.
                        builder.QQ(">" + record.Im(tableName + suffix + "_" + fields[0] + "#" + position) + "</" + fields[0] + ">");
                        position++;
                    }
                }
                else
                {
                    // Example for a contact: <contact><contact_id>…</contact_id></contact>, with
                    // each field value escaped.
                    builder.QQ("<" + elementName + ">");
                    for (int i = 0; i < fields.Length; i++)
                    {
                        builder.QQ("<" + fields[i] + ">" + SecurityElement.Escape(record.Im(tableName + suffix + "_" + fields[i])) + "</" + fields[i] + ">");
                    }
                    builder.QQ("</" + elementName + ">");
                }
                suffix = "_" + index;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Silently drops records whose status is "fail". When no status is present, it drops
        /// records whose total is "0". It then works out paging and the limit, writes each column,
        /// and emits the row.
        /// </summary>
        public void HandleResponse(DataRecord record)
        {
            bool skip = StringSplitter.bg(record.Im("error"));
            if (!skip)
            {
                throw new ActivityException("Select", record.Im("error"));
            }
            skip = StringSplitter.bg(record.Im("response@status"));
            if (!skip)
            {
                skip = !record.Im("response@status").ToLower().Equals("fail");
                if (!skip)
                {
                    return;
                }
            }
            else
            {
                skip = StringSplitter.bg(record.Im("response@total"));
                if (!skip)
                {
                    skip = !record.Im("response@total").Equals("0");
                    if (!skip)
                    {
                        return;
                    }
                }
            }
            // Missing or non-numeric paging values become 0. rows@next is set whenever page is
            // below pages.
            int page = StringSplitter.d(record.Im("response@page"), 0);
            int pages = StringSplitter.d(record.Im("response@pages"), 0);
            skip = pages <= page;
            if (!skip)
            {
                record.RR("rows@next", string.Concat(new object[]
				{
					page + 1
				}));
            }
            int perPage = StringSplitter.d(record.Im("response@per_page"), 0);
            int index = StringSplitter.d(record.Im("_index"), 0) + 1;
            // One-based position across all pages. Example: page 2, per_page 25 and _index 24 give
            // index 25 and position 25 + 25 = 50.
            int position = (page - 1) * perPage + index;
            bool morePages = false;
            skip = page >= pages;
            if (!skip)
            {
                morePages = true;
            }
            bool pageFull = false;
            skip = index < perPage;
            if (!skip)
            {
                pageFull = true;
            }
            bool pastLimit = false;
            // pastLimit means position > limit and limitReached means position >= limit. Both stay
            // false when no limit is set.
            skip = position <= limit || !hasLimit;
            if (!skip)
            {
                pastLimit = true;
            }
            bool limitReached = false;
            skip = position < limit || !hasLimit;
            if (!skip)
            {
                limitReached = true;
            }
            // Acts only on the last row of a full page when more pages exist. Without a limit the
            // next page is always requested. With one, only while position < limit. Example: limit
            // 60 and per_page 25; at position 50 page 3 is requested, and at position 60 no
            // further page is requested.
            skip = !morePages || !pageFull;
            if (!skip)
            {
                skip = hasLimit;
                if (!skip)
                {
                    record.RR("rows@next", string.Concat(new object[]
					{
						page + 1
					}));
                }
                else
                {
                    skip = limitReached;
                    if (!skip)
                    {
                        record.RR("rows@next", string.Concat(new object[]
						{
							page + 1
						}));
                    }
                }
            }
            // With no column metadata nothing is written or emitted for this record.
            skip = rows == null;
            if (!skip)
            {
                foreach (DataRecord columnMetadata in this.rows)
                {
                    string internalName = columnMetadata.Im("other:internalname");
                    // Underscores are removed before the comparisons below, so "Contact_Aggregate"
                    // matches "ContactAggregate". The output column name is also written without
                    // underscores.
                    string columnName = columnMetadata.Im("ColumnName").Replace("_", "");
                    string value = "";
                    // Each table name and aggregate column pair selects its nested collection. Any
                    // other column is joined with JoinValues under its internal name, or under the
                    // stripped column name when bg flags the internal name.
                    skip = !record.Im("tableName").Equals("clients") || !columnName.Equals("ContactAggregate");
                    if (!skip)
                    {
                        value = this.BuildNestedXml(record, ContactElement, ContactsTable, ContactFields);
                    }
                    else
                    {
                        skip = !record.Im("tableName").Equals("clients") || !columnName.Equals("CreditAggregate");
                        if (!skip)
                        {
                            value = this.BuildNestedXml(record, CreditElement, CreditsTable, CreditFields);
                        }
                        else
                        {
                            skip = !record.Im("tableName").Equals("contractors") || !columnName.Equals("ProjectAggregate");
                            if (!skip)
                            {
                                value = this.BuildNestedXml(record, ProjectElement, ProjectsTable, ProjectFields);
                            }
                            else
                            {
                                skip = !record.Im("tableName").Equals("estimates") || !columnName.Equals("ContactAggregate");
                                if (!skip)
                                {
                                    value = this.BuildNestedXml(record, EstimateContactElement, EstimateContactsTable, EstimateContactFields);
                                }
                                else
                                {
                                    skip = !record.Im("tableName").Equals("estimates") || !columnName.Equals("LineAggregate");
                                    if (!skip)
                                    {
                                        value = this.BuildNestedXml(record, LineElement, LinesTable, LineFields);
                                    }
                                    else
                                    {
                                        skip = !record.Im("tableName").Equals("invoices") || !columnName.Equals("ContactAggregate");
                                        if (!skip)
                                        {
                                            value = this.BuildNestedXml(record, InvoiceContactElement, InvoiceContactsTable, InvoiceContactFields);
                                        }
                                        else
                                        {
                                            skip = !record.Im("tableName").Equals("invoices") || !columnName.Equals("LineAggregate");
                                            if (!skip)
                                            {
                                                value = this.BuildNestedXml(record, InvoiceLineElement, InvoiceLinesTable, InvoiceLineFields);
                                            }
                                            else
                                            {
                                                skip = !record.Im("tableName").Equals("projects") || !columnName.Equals("TaskAggregate");
                                                if (!skip)
                                                {
                                                    value = this.BuildNestedXml(record, TaskElement, TasksTable, TaskFields);
                                                }
                                                else
                                                {
                                                    skip = !record.Im("tableName").Equals("projects") || !columnName.Equals("StaffAggregate");
                                                    if (!skip)
                                                    {
                                                        value = this.BuildNestedXml(record, StaffElement, StaffTable, StaffFields);
                                                    }
                                                    else
                                                    {
                                                        skip = !record.Im("tableName").Equals("recurrings") || !columnName.Equals("ContactAggregate");
                                                        if (!skip)
                                                        {
                                                            value = this.BuildNestedXml(record, RecurringContactElement, RecurringContactsTable, RecurringContactFields);
                                                        }
                                                        else
                                                        {
                                                            skip = !record.Im("tableName").Equals("recurrings") || !columnName.Equals("LineAggregate");
                                                            if (!skip)
                                                            {
                                                                value = this.BuildNestedXml(record, RecurringLineElement, RecurringLinesTable, RecurringLineFields);
                                                            }
                                                            else
                                                            {
                                                                skip = StringSplitter.bg(internalName);
                                                                if (!skip)
                                                                {
                                                                    value = this.JoinValues(record, internalName);
                                                                }
                                                                else
                                                                {
                                                                    value = this.JoinValues(record, columnName);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    this.request.SO(columnName, value);
                }
                // Rows beyond the limit still have their columns set but are never emitted.
                skip = pastLimit;
                if (!skip)
                {
                    this.request.OQ();
                }
            }
        }

    }
    /// <summary>
    /// Sends a fixed client.list request for page 1 with 10 items per page by POST. It goes through
    /// request.SQ instead of ka and has no response handler.
    /// </summary>
    internal class FreshBooksTestConnectionCommand : FreshBooksCommandBase, ICommand
    {
        private DataRecord connectionInfo;
        public string GetCommandText()
        {
            string text = "";
            return text;
        }

        public void Execute(ConnectorRequest request)
        {
            ILanguageService service = (ILanguageService)request.Oz("language.service");
            this.connectionInfo = service.OQ("_connection");
            // The inherited context field is set here because this command does not call
            // Initialize.
            this.context = request;
            DataRecord settings = request.OI();
            settings.RR("contenttype", "application/xml");
            settings.RR("method", "POST");
            ConnectionConfigurator.ApplyConnectionSettings(request, settings);
            settings.RR("data", "<?xml version=\"1.0\" encoding=\"utf-8\"?><request method=\"client.list\"><page>1</page><per_page>10</per_page></request>");
            request.SQ(new DeleteCompletion(), settings);
        }

    }
    /// <summary>
    /// Builds an update request from the supplied input values, like the insert command.
    /// </summary>
    internal class FreshBooksUpdateCommand : FreshBooksCommandBase, ICommand, IActivity
    {
        private ConnectorRequest request;
        public string GetCommandText()
        {
            string text = "";
            return text;
        }

        public void Execute(ConnectorRequest request)
        {
            this.request = request;
            this.Initialize(request);

            DataRecord input = languageService.OQ("_input");

            TextBuilder body = new TextBuilder();
            string entityname = request.OW("itemName");

            body.QQ("<");
            body.QQ(entityname);
            body.QQ(">");

            foreach (DataRecord columnMetadata in rows)
            {
                string internalName = columnMetadata.Im("other:internalName");
                string columnName = columnMetadata.Im("ColumnName");
                bool isReadOnly = StringSplitter.Y(columnMetadata.Im("IsReadOnly"), false);
                bool isKey = StringSplitter.Y(columnMetadata.Im("IsKey"), false);
                bool hasValue = false;

                bool skip = input.Im(columnName) == null;
                if (!skip)
                {
                    hasValue = true;
                }

                // The ternary makes the throw happen only when a value is supplied for a read-only
                // column that is not a key. A read-only key column may still be sent.
                skip = !hasValue || !isReadOnly ? true : isKey;
                if (!skip)
                {
                    throw new ActivityException("Update", "Column " + columnName + " is read-only.");
                }
                skip = !hasValue;
                if (!skip)
                {
                    body.QQ("<" + internalName + ">");
                    body.QQ(EncodeColumnValue(columnName, input.Im(columnName)));
                    body.QQ("</" + internalName + ">");
                }
            }

            body.QQ("</");
            body.QQ(entityname);
            body.QQ(">");

            // The "update" operation name and the item XML go to BuildRequest.
            this.BuildRequest("update", body.ToString());

            request.ka(new DeleteCompletion(), connection, this);
        }

        /// <summary>
        /// Same rule as the insert command: names ending in "Aggregate", after underscores are
        /// removed, pass raw, and all other values are escaped.
        /// </summary>
        private static string EncodeColumnValue(string columnName, string value)
        {
            bool isAggregate = columnName != null && columnName.Replace("_", "").EndsWith("Aggregate", StringComparison.Ordinal);
            return isAggregate ? value : SecurityElement.Escape(value);
        }

        /// <summary>
        /// Only checks for an error. It never calls request.OQ, so an update emits no rows.
        /// </summary>
        public void HandleResponse(DataRecord record)
        {
            bool skip = StringSplitter.bg(record.Im("error"));
            if (!skip)
            {
                throw new ActivityException("Update", record.Im("error"));
            }
        }

    }
    /// <summary>
    /// Ends an XML read or write. GetCommandText returns its descriptor with one required input,
    /// handle, which Execute passes to XmlReaderHelper.d.
    /// </summary>
    internal class FreshBooksXmlEndCommand : ICommand
    {
        public string GetCommandText()
        {
            string text = "<rsb:info desc='End read or write an XML document. '> <input name='handle' desc='The handle of the specified XML reader.' required='true' /></rsb:info>";
            return text;
        }

        public void Execute(ConnectorRequest request)
        {
            XmlReaderHelper.d(request.OW("handle"));
        }

    }
}
