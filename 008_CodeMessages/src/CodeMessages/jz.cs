/*
 * Three IProcedure classes built on ElasticConnector each send one HTTP request through
 * ConnectionManager and turn the JSON reply into records on the ExecutionContext. ValueParser
 * holds static parsers that throw CacheException on bad text. ElasticSearchQuery builds a URL from
 * its inputs, sets up a JsonRowParser with itself as the result handler, and takes rows in
 * HandleResponse; in passthrough mode it buffers them until FlushRows runs.
 * ElasticSearchColumnsList and ElasticSearchSchemasList read a _mapping reply through OnStart,
 * OnValue and OnEnd, keeping depth counters and, for columns, a path stack. Each Execute stores
 * its context in Request first, because the later handlers read it.
 */
using CodeMessages;
using System;
namespace CodeMessages
{
    /// <summary>
    /// Runs a free-form request. Rows reach HandleResponse, and in passthrough mode (the Aggregated
    /// flag) the first RowScanDepth rows are held back so column types can be judged before the
    /// schema columns and the rows are handed on.
    /// </summary>
    internal class ElasticSearchQuery : ElasticConnector, IProcedure, IResultHandler2
    {
        /// <summary>
        /// Column types gathered while rows are buffered. It is created on the first buffered row
        /// and handed to AddSchemaColumns by FlushRows, and it stays null if no passthrough row
        /// arrives before FlushRows runs.
        /// </summary>
        protected internal DataTypeCache Results = default(DataTypeCache);
        /// <summary>
        /// Returns the rsb:info text for the inputs and the searchtotal output. Inputs whose names
        /// end in '#' are the indexed collections that Execute reads by name and position, and each
        /// must have the same count as its partner.
        /// </summary>
        public string Describe()
        {
            TextBuilder info = new TextBuilder();
            info.Ic("<rsb:info                                desc='Lists all the tables for the specified Dataset.' >");
            info.Ic(ElasticConnector.NamespaceDeclaration);
            info.Ic(ElasticConnector.HostInputsXml);
            info.Ic("<input name='schema'                     desc='The schema (the Elastic Search index) to retrieve table columns for.' />");
            info.Ic("<input name='tablename'                  desc='The table (the Elastic Search document type) to retrieve table columns for.' />");
            info.Ic("<input name='docid'                      desc='The id of the document to retrieve.' />");
            info.Ic("<input name='apicommand'                 desc='The api command to execute.  This gets appended to the end of the URL.  Example values: _search, _count, or an index value.' />");
            info.Ic("<input name='requestdata'                desc='The data to send in the body of the request.' />");
            info.Ic("<input name='usescrollapi'               desc='Specifies whether to use the Scroll API.' default='false' />");
            info.Ic("<input name='querypassthrough'           desc='Specifies whether the query is a passthrough query.' default='false' />");
            info.Ic("<input name='rowscandepth'               desc='The row scan depth to use when retrieving table metadata on query passthrough queries.' />");
            info.Ic("<input name='QueryParamName#'            desc='Collection of Query Parameter Names to be appended to the URL. Each path must have an QueryParamValue matching it.' />");
            info.Ic("<input name='QueryParamValue#'           desc='Collection of Query Parameter Values to be appended to the URL. Each path must have an QueryParamName matching it.' />");
            info.Ic("<input name='RepeatElement#'             desc='The JSON RepeatElement Paths.' />");
            info.Ic("<input name='JSONResponsePath#'          desc='Collection of JSON Paths to be renamed, each path must have an JSONResponseAttrName matching it.' />");
            info.Ic("<input name='JSONResponseAttrName#'      desc='Collection of JSON Path attribute names (the attribute name the JSONResponsePath will be output as), each attr name must have an JSONResponsePath matching it.' />");
            info.Ic("<input name='JSONResponseAggPath#'       desc='Collection of JSON Aggregate Paths to be renamed, each path must have an JSONResponseAggAttrName matching it.' />");
            info.Ic("<input name='JSONResponseAggAttrName#'   desc='Collection of JSON Aggregate Path attribute names (the attribute name the JSONResponseAggPath will be output as), each attr name must have an JSONResponseAggPath matching it.' />");
            info.Ic("<Output name='searchtotal'               desc='The total number of results available for the search.' />");
            info.Ic("</rsb:info>");
            return info.ToString();
        }
        /// <summary>
        /// Order matters here. Request is set before anything reads it, and the URL and all
        /// mappings are fixed before the request runs. PendingError and the passthrough flush are
        /// checked only after the request's try/finally block.
        /// </summary>
        public void Execute(ExecutionContext context)
        {
            Request = context;
            string schema = StringUtil.CR(Request.Lk("schema"), "");
            string tableName = StringUtil.CR(Request.Lk("tablename"), "");
            string docId = StringUtil.CR(Request.Lk("docid"), "");
            string apiCommand = StringUtil.CR(Request.Lk("apicommand"), "");
            bool useScrollApi = StringUtil.Cx(Request.Lk("usescrollapi"), false);
            // querypassthrough sets Aggregated, which switches HandleResponse into buffering mode;
            // rowscandepth is read with 100 as the second argument.
            Aggregated = StringUtil.Cx(Request.Lk("querypassthrough"), false);
            RowScanDepth = StringUtil.H(Request.Lk("rowscandepth"), 100);
            ConnectionManager connection = new ConnectionManager(Request.Ik(), ConnectionIdFromRequest(Request));
            connection.F(this);
            TextBuilder url = new TextBuilder(BuildBaseUrl(Request.Ik()));
            // With the Scroll API the only path piece is '_search/scroll', so schema, tablename,
            // docid and apicommand are left out of the URL.
            if (useScrollApi)
            {
                url.Ic("_search/scroll");
            }
            else
            {
                // Otherwise the pieces come in a fixed order: schema and '/', then tablename and
                // '/', then docid, with apicommand used only when no docid is given. For schema
                // 'logs', tablename 'doc', apicommand '_count' and no docid, the pieces after the
                // base URL are logs, /, doc, /, _count.
                if (StringUtil.SB(schema) == false)
                {
                    url.Ic(schema).Ic("/");
                }
                if (StringUtil.SB(tableName) == false)
                {
                    url.Ic(tableName).Ic("/");
                }
                if (StringUtil.SB(docId) == false)
                {
                    url.Ic(docId);
                }
                else
                {
                    if (StringUtil.SB(apiCommand) == false)
                    {
                        url.Ic(apiCommand);
                    }
                }
            }
            // The two collections are paired by position, so their counts must match before the
            // loop indexes both; two names with one value throw here.
            if (context.LJ("QueryParamName") != context.LJ("QueryParamValue"))
            {
                throw new CacheException("ElasticSearchReceiveData", "You must specify an QueryParamName for each QueryParamValue, and vice versa.");
            }
            // The first pair is preceded by '?' and every later pair by '&', so pairs a=1 and b=2
            // give the pieces ?, a, =, 1, &, b, =, 2. Names and values are passed as they are,
            // with no encoding step in this method.
            for (int i = 0; i < context.LJ("QueryParamName"); i++)
            {
                if (i == 0)
                {
                    url.Ic("?");
                }
                else
                {
                    url.Ic("&");
                }
                url.Ic(context.bI("QueryParamName", i)).Ic("=").Ic(context.bI("QueryParamValue", i));
            }
            connection.O(url.ToString());
            // ResultWriter is created and given this object as its handler before the mapping
            // calls below, which all go to it.
            ResultWriter = new JsonRowParser(Request);
            ResultWriter.SetResultHandler(this);
            // Same pairing rule as the query parameters: each JSONResponsePath is registered with
            // the attribute name at the same position.
            if (context.LJ("JSONResponsePath") != context.LJ("JSONResponseAttrName"))
            {
                throw new CacheException("ElasticSearchReceiveData", "You must specify an JSONResponsePath for each JSONResponseAttrName, and vice versa.");
            }
            for (int i = 0; i < context.LJ("JSONResponsePath"); i++)
            {
                PathMappings.F(context.bI("JSONResponsePath", i), context.bI("JSONResponseAttrName", i));
            }
            // These three fixed mappings are added after the caller's pairs; HandleResponse reads
            // the status value to detect a failed request.
            PathMappings.F("/json/status", "ErrorStatus");
            PathMappings.F("/json/_scroll_id", "ScrollId");
            PathMappings.F("/json/hits/total", "SearchTotal");
            // Aggregate mappings go into a separate store that is handed to SetAggregateMap, not
            // into PathMappings.
            KeyValueStore aggregateMap = new KeyValueStore();
            if (context.LJ("JSONResponseAggPath") != context.LJ("JSONResponseAggAttrName"))
            {
                throw new CacheException("ElasticSearchReceiveData", "You must specify an JSONResponseAggPath for each JSONResponseAggAttrName, and vice versa.");
            }
            for (int i = 0; i < context.LJ("JSONResponseAggPath"); i++)
            {
                aggregateMap.F(context.bI("JSONResponseAggPath", i), context.bI("JSONResponseAggAttrName", i));
            }
            // '/json/error' is always a repeat element, so an error body can come through as a
            // row. One branch then adds more: '/json' for the exact apicommand '_count' or when a
            // docid is given, '/json/hits/hits/' when there are no repeatelement inputs, and
            // otherwise every repeatelement input in order.
            ItemList<string> repeatElements = new ItemList<string>();
            repeatElements.Add("/json/error");
            if (apiCommand.Equals("_count"))
            {
                repeatElements.Add("/json");
            }
            else if (StringUtil.SB(docId) == false)
            {
                repeatElements.Add("/json");
            }
            else if (Request.LJ("repeatelement") == 0)
            {
                repeatElements.Add("/json/hits/hits/");
            }
            else
            {
                for (int i = 0; i < Request.LJ("repeatelement"); i++)
                {
                    repeatElements.Add(Request.bI("repeatelement", i));
                }
            }
            ResultWriter.SetAggregateMap(aggregateMap);
            // Aggregated is passed into the mapping setup as well as steering HandleResponse.
            ResultWriter.ConfigureMappings(PathMappings, repeatElements, Aggregated);
            try
            {
                // A requestdata value selects the connection.g overload that takes the body,
                // followed by connection.E; without one, the parameterless connection.g is called.
                if (StringUtil.SB(Request.Lk("requestdata")) == false)
                {
                    connection.g(StringUtil.CR(Request.Lk("requestdata"), ""));
                    connection.E();
                }
                else
                {
                    connection.g();
                }
            }
            catch (CacheException ex)
            {
                // Only CacheException is handled here. Connected is set before the error body is
                // parsed, so HandleResponse stores the parsed row in ResponseRow instead of
                // treating it as data or as an errorstatus row.
                Connected = true;
                JsonRowParser errorParser = new JsonRowParser(context);
                errorParser.SetResultHandler(this);
                KeyValueStore errorMap = new KeyValueStore();
                // The error parser maps only the root_cause type and reason under '/json/error'.
                errorMap.F("/json/error/root_cause/type", "root_cause_type");
                errorMap.F("/json/error/root_cause/reason", "root_cause_reason");
                errorParser.ConfigureMapping(errorMap, "/json/error", true);
                errorParser.ParseText(connection.P());
                errorParser.Finish();
                // There are three outcomes. With no parsed row, the base message and StringUtil.SP
                // of the reply are thrown. With a root_cause_reason, 'type: reason' is thrown.
                // Otherwise the message is the same as in the first case.
                if (ResponseRow == null)
                {
                    throw new CacheException("ElasticSearchReceiveData", ex.GetBaseMessage() + ": " + StringUtil.SP(connection.P()));
                }
                if (StringUtil.SB(ResponseRow.LT("root_cause_reason")) == false)
                {
                    throw new CacheException("ElasticSearchReceiveData", ResponseRow.LT("root_cause_type") + ": " + ResponseRow.LT("root_cause_reason"));
                }
                throw new CacheException("ElasticSearchReceiveData", ex.GetBaseMessage() + ": " + StringUtil.SP(connection.P()));
            }
            finally
            {
                if (connection.H() == false)
                {
                    connection.N();
                }
            }
            if (!StringUtil.SB(Request.Lk("")))
            {
                ResultWriter.Finish();
            }
            // A failed-status row seen in HandleResponse is stored rather than thrown, so it
            // surfaces here once parsing ends. HandleResponse ignored later rows, except that a
            // later errorstatus row replaces the stored error.
            if (PendingError != null)
            {
                throw PendingError;
            }
            // In passthrough mode this handles whatever is still buffered when fewer rows arrived
            // than the scan depth. If HandleResponse already flushed, FlushRows returns at once
            // because PendingFlush is false.
            if (Aggregated)
            {
                this.FlushRows(Rows);
            }
        }
        /// <summary>
        /// Handles one row taken from context.Im(). The checks run in order: error-body capture,
        /// errorstatus, an already stored error, plain forwarding outside passthrough, and then
        /// passthrough buffering or direct output.
        /// </summary>
        public void HandleResponse(ExecutionContext context)
        {
            if (Connected)
            {
                ResponseRow = context.Im();
                return;
            }
            IRecord row = context.Im();
            // A row that carries an errorstatus value becomes PendingError, with the status, type
            // and reason in the message, and the row itself is not passed on.
            if (StringUtil.SB(row.LT("errorstatus")) == false)
            {
                this.PendingError = new CacheException("ElasticSearchReceiveData", "Elastic Search Request Failed - " + row.LT("errorstatus") + " (" + StringUtil.CR(row.LT("type"), "") + "): " + StringUtil.CR(row.LT("reason"), ""));
                return;
            }
            if (PendingError != null)
            {
                return;
            }
            // Outside passthrough mode each row goes straight to context.Ic(), with no buffering
            // or type detection.
            if (!Aggregated)
            {
                context.Ic();
                return;
            }
            // RowCount counts only passthrough rows and is 1 for the first one, which is what the
            // RowScanDepth comparisons below expect.
            RowCount++;
            IRecord output = context.Ip();
            output.LQ(true);
            // The column map is built once, from the first passthrough row, and reused for every
            // later row, so a column that first shows up in a later row is not added. Only keys
            // beginning with 'es:' are recorded, each under the name JsonUtil.l(key, 3) returns
            // and the position row.Iu gives.
            if (ColumnIndexes == null)
            {
                ColumnIndexes = new ColumnDictionary<string, int>();
                // This is a manual foreach: the enumerator is disposed in finally when it
                // implements IDisposable.
                System.Collections.IEnumerator keys = row.Ie().Keys.GetEnumerator();
                try
                {
                    while (keys.MoveNext())
                    {
                        string key = (string) keys.Current;
                        if (key.StartsWith("es:"))
                        {
                            ColumnIndexes.U(JsonUtil.l(key, 3), row.Iu(key));
                        }
                    }
                }
                finally
                {
                    System.IDisposable disposable = keys as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            // Each mapped column is read from the current row by its stored position.
            KeyEnumerator columns = ColumnIndexes.g();
            while (columns.vJ())
            {
                string column = (string) columns.vb();
                string value = row.LT(ColumnIndexes.H(column));
                // While PendingFlush is true the row is part of the scan. A RowScanDepth of zero
                // or less types every column as 'string'; otherwise only rows 1 through
                // RowScanDepth go to DetectType, so with depth 100 rows 1 to 100 are sampled.
                if (PendingFlush)
                {
                    if (Results == null)
                    {
                        Results = new DataTypeCache();
                    }
                    if (RowScanDepth <= 0)
                    {
                        Results.SetColumnType(column, "string");
                    }
                    else if (this.RowCount <= RowScanDepth)
                    {
                        Results.DetectType(column, value);
                    }
                }
                output.JW(column, value);
            }
            // Buffered rows wait in Rows until RowCount passes RowScanDepth. With depth 3, rows 1
            // to 3 return early, then row 4 is added and FlushRows handles all four and clears
            // PendingFlush. With depth 0 the flush happens on row 1.
            if (PendingFlush)
            {
                Rows.Add(output);
                if (this.RowCount > 0 && this.RowCount <= RowScanDepth)
                {
                    return;
                }
                this.FlushRows(Rows);
                return;
            }
            // Once the flush has run, every further row takes this path instead of going into
            // Rows.
            row.Lf("*");
            StringUtil.CC(output, row, false);
            context.Ic();
        }
        /// <summary>
        /// Runs at most once per instance. Schema columns from Results go to AddSchemaColumns
        /// before the buffered rows, and PendingFlush is cleared at the end so HandleResponse stops
        /// buffering and later calls return at once. Rows itself is left as it is.
        /// </summary>
        private void FlushRows(ItemList<IRecord> rows)
        {
            if (!PendingFlush)
            {
                return;
            }
            AddSchemaColumns(Request, Results);
            // Each buffered row is paired with a fresh Request.Im() record, in the order the rows
            // arrived.
            if (rows.a() > 0)
            {
                for (int i = 0; i < rows.a(); i++)
                {
                    IRecord output = Request.Im();
                    output.LQ(true);
                    StringUtil.CC(rows.pr(i), output, false);
                    Request.Ic();
                }
            }
            PendingFlush = false;
        }
        /// <summary>
        /// Holds the JSONResponsePath pairs and the three fixed mappings. It is created with the
        /// instance and is not cleared by Execute.
        /// </summary>
        private KeyValueStore PathMappings = new KeyValueStore();
        /// <summary>
        /// Set from the querypassthrough input; true makes HandleResponse buffer and type the rows.
        /// </summary>
        internal bool Aggregated = false;
        /// <summary>
        /// Passthrough rows held until FlushRows runs.
        /// </summary>
        internal ItemList<IRecord> Rows = new ItemList<IRecord>();
        protected internal ColumnDictionary<string, int> ColumnIndexes = null;
        /// <summary>
        /// Number of passthrough rows seen so far, compared with RowScanDepth.
        /// </summary>
        internal int RowCount = 0;
        /// <summary>
        /// Comes from rowscandepth. Zero or less means no sampling: every column is typed 'string'
        /// and the flush happens after the first row.
        /// </summary>
        internal int RowScanDepth = 0;
        /// <summary>
        /// True until FlushRows has run once. Nothing sets it back to true, so a second Execute on
        /// the same instance does no buffering.
        /// </summary>
        internal bool PendingFlush = true;
    }
    /// <summary>
    /// Lists the columns of one schema and table from a _mapping reply. OnStart, OnValue and OnEnd
    /// build one IRecord per field into Columns, keyed by column name, and Execute then writes _id,
    /// _score and those columns.
    /// </summary>
    internal class ElasticSearchColumnsList : ElasticConnector, IProcedure, ResultSet, JsonHandlerBase
    {
        /// <summary>
        /// SchemaName and TableName are matched against element names in OnStart and OnEnd to pass
        /// over the wrapper objects above 'properties'.
        /// </summary>
        internal string SchemaName = null;
        internal string TableName = null;
        /// <summary>
        /// Collected field records keyed by column name; OnEnd and ExpandArrayColumnsAt fill it,
        /// and Execute reads it after the request.
        /// </summary>
        internal ColumnDictionary<string, IRecord> Columns = default(ColumnDictionary<string, IRecord>);
        /// <summary>
        /// Record being filled for the field that is currently open; it is replaced with a fresh
        /// Request.Ip() record after each field is recorded.
        /// </summary>
        internal IRecord CurrentColumn = default(IRecord);
        public string Describe()
        {
            TextBuilder info = new TextBuilder();
            info.Ic("<rsb:info                      desc='Lists all the tables for the specified Dataset.' >");
            info.Ic(ElasticConnector.NamespaceDeclaration);
            info.Ic(ElasticConnector.HostInputsXml);
            info.Ic(ElasticConnector.PageSizeInputXml);
            info.Ic(ElasticConnector.PageTokenInputXml);
            info.Ic("<input name='schema'           desc='The schema (the Elastic Search index) to retrieve table columns for.' required='true' />");
            info.Ic("<input name='tablename'        desc='The table (the Elastic Search document type) to retrieve table columns for.' required='true' />");
            info.Ic("<Output name='name'            desc='The name of the table.' />");
            info.Ic("</rsb:info>");
            return info.ToString();
        }
        /// <summary>
        /// The _mapping URL is plain concatenation, so schema 'logs' and table 'doc' give the base
        /// URL followed by 'logs/_mapping/doc'. Columns is created before the request because the
        /// handlers fill it while the request runs.
        /// </summary>
        public void Execute(ExecutionContext context)
        {
            Request = context;
            SchemaName = StringUtil.CR(Request.Lk("schema"), "");
            TableName = StringUtil.CR(Request.Lk("tablename"), "");
            // flattenobjects is read with true and flattenarrays with 0 as the second argument;
            // together they decide how objects and nested arrays become columns.
            FlattenObjects = StringUtil.Cx(Request.Lk("flattenobjects"), true);
            FlattenArrays = StringUtil.H(Request.Lk("flattenarrays"), 0);
            ConnectionManager connection = new ConnectionManager(Request.Ik(), ConnectionIdFromRequest(Request));
            connection.O(BuildBaseUrl(Request.Ik()) + SchemaName + "/_mapping/" + TableName);
            connection.F(this);
            base.JsonWriter = new CommandRunner(this);
            base.JsonWriter.B(false);
            base.JsonWriter.a("CacheContent=False");
            Columns = new ColumnDictionary<string, IRecord>();
            try
            {
                connection.g();
            }
            catch (System.Exception ex)
            {
                throw new CacheException("ElasticSearchTablesList", StringUtil.Th(ex));
            }
            finally
            {
                if (connection.H() == false)
                {
                    connection.N();
                }
            }
            // Two generated entries come before any mapped column: _id, the only entry with IsKey
            // 'true', and _score as a double. Both carry other:isdocmetadata 'true'.
            context.Im().Lf("*");
            context.bv("ColumnName", "_id");
            context.bv("TableName", context.Lk("TableName"));
            context.bv("SystemDataType", "string");
            context.bv("IsKey", "true");
            context.bv("Required", "false");
            context.bv("IsReadOnly", "false");
            context.bv("Description", "This is a generated column, no description is available.");
            context.bv("other:xpath", "_id");
            context.bv("other:isdocmetadata", "true");
            context.bv("@isschema", "true");
            context.Ic();
            context.Im().Lf("*");
            context.bv("ColumnName", "_score");
            context.bv("TableName", context.Lk("TableName"));
            context.bv("SystemDataType", "double");
            context.bv("IsKey", "false");
            context.bv("Required", "false");
            context.bv("IsReadOnly", "false");
            context.bv("Description", "This is a generated column, no description is available.");
            context.bv("other:xpath", "_score");
            context.bv("other:isdocmetadata", "true");
            context.bv("@isschema", "true");
            context.Ic();
            // Column names are gathered into an array sized from Columns.a() and passed through
            // StringUtil.TG, and that result sets the output order.
            string[] names = new string[Columns.a()];
            int count = 0;
            KeyEnumerator keys = Columns.g();
            while (keys.vJ())
            {
                string name = (string) keys.vb();
                names[count] = name;
                count++;
            }
            names = StringUtil.TG(names);
            string[] sortedNames = names;
            for (int i = 0; i < sortedNames.Length; i++)
            {
                string columnKey = sortedNames[i];
                IRecord column = Columns.H(columnKey);
                context.Im().Lf("*");
                context.bv("ColumnName", column.LT("column"));
                context.bv("TableName", context.Lk("TableName"));
                // Type translation: 'text' or a blank type becomes 'string', 'date' becomes
                // 'datetime', and any other value, such as 'long', is kept as given.
                string dataType = StringUtil.CR(column.LT("type"), "");
                if (JsonUtil.E(dataType, "text") || StringUtil.SB(dataType))
                {
                    dataType = "string";
                }
                else if (JsonUtil.E(dataType, "date"))
                {
                    dataType = "datetime";
                }
                context.bv("SystemDataType", dataType);
                context.bv("IsKey", "false");
                context.bv("Required", "false");
                context.bv("IsReadOnly", "false");
                context.bv("Description", "This is a generated column, no description is available.");
                // Each of the four other: attributes is included only when StringUtil.SB returns
                // false for its value.
                if (StringUtil.SB(column.LT("other:xpath")) == false)
                {
                    context.bv("other:xpath", column.LT("other:xpath"));
                }
                if (StringUtil.SB(column.LT("other:valueformat")) == false)
                {
                    context.bv("other:valueformat", column.LT("other:valueformat"));
                }
                if (StringUtil.SB(column.LT("other:sourcefield")) == false)
                {
                    context.bv("other:sourcefield", column.LT("other:sourcefield"));
                }
                if (StringUtil.SB(column.LT("other:analyzed")) == false)
                {
                    context.bv("other:analyzed", column.LT("other:analyzed"));
                }
                context.bv("@isschema", "true");
                context.Ic();
            }
        }
        /// <summary>
        /// Only values one level below the open field's path are used, meaning the field's own
        /// attributes such as type, format and index; deeper values and values outside any field
        /// are ignored. For properties, title, type 'text', Depth is 2 and PathStack holds one
        /// name, so the value is recorded. StringUtil.j is applied with '"' and '' before any
        /// comparison.
        /// </summary>
        public void OnValue(string value)
        {
            if (this.Depth == PathStack.a() + 1)
            {
                value = StringUtil.j(value, "\"", "");
                if (this.CurrentKey.Equals("type"))
                {
                    // A 'nested' type is handled in one of two ways. With FlattenArrays at zero or
                    // less, the field is marked SkipNested and typed 'string', so its children are
                    // not pushed and it becomes one aggregate column. Otherwise the current
                    // PathStack count is pushed onto ArrayDepths, so OnEnd can add index
                    // placeholders at that level.
                    if (JsonUtil.E(value, "nested"))
                    {
                        if (this.FlattenArrays <= 0)
                        {
                            SkipNested = true;
                            try
                            {
                                CurrentColumn.JL("type", "string");
                                return;
                            }
                            catch (System.Exception)
                            {
                                return;
                            }
                        }
                        ArrayDepths.Add(PathStack.a());
                        return;
                    }
                    // Any exception while recording an attribute is swallowed and the method just
                    // returns.
                    try
                    {
                        CurrentColumn.JL("type", value);
                        return;
                    }
                    catch (System.Exception)
                    {
                        return;
                    }
                }
                if (this.CurrentKey.Equals("format"))
                {
                    try
                    {
                        CurrentColumn.JL("format", value);
                        return;
                    }
                    catch (System.Exception)
                    {
                        return;
                    }
                }
                // Only the value 'not_analyzed' is recorded, as other:analyzed 'false'; any other
                // index value leaves the attribute unset.
                if (this.CurrentKey.Equals("index"))
                {
                    if (JsonUtil.E(value, "not_analyzed"))
                    {
                        try
                        {
                            CurrentColumn.JL("other:analyzed", "false");
                            return;
                        }
                        catch (System.Exception)
                        {
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Closes an element. When Depth equals the stack size, the element is the current path
        /// entry, and it yields a column only if the stack is as long as at the last push
        /// (PathLength) and the name matches the top entry. Parent objects therefore yield nothing:
        /// with the stack [author, '.', name], closing name records a column, while closing author
        /// later finds the stack shorter than PathLength.
        /// </summary>
        public void OnEnd(string name)
        {
            if (InArray)
            {
                return;
            }
            int pathCount = PathStack.a();
            if (pathCount > 0 && this.Depth == pathCount)
            {
                if (pathCount == PathLength && PathStack.pr(pathCount - 1).Equals(name))
                {
                    try
                    {
                        TextBuilder columnName = new TextBuilder();
                        TextBuilder xpath = new TextBuilder();
                        TextBuilder sourceField = new TextBuilder();
                        int i = 0;
                        while (i < pathCount)
                        {
                            columnName.Ic(PathStack.pr(i));
                            sourceField.Ic(PathStack.pr(i));
                            // An xpath is built only for paths longer than one entry or for
                            // SkipNested fields. It starts with '_source/' and uses '/' for each
                            // '.' entry, so [author, '.', name] gives the pieces _source/, author,
                            // /, name, and a plain top-level field gets no xpath pieces.
                            if (pathCount > 1 || SkipNested)
                            {
                                if (xpath.E() == 0)
                                {
                                    xpath.Ic("_source/");
                                }
                                if (PathStack.pr(i).Equals("."))
                                {
                                    xpath.Ic("/");
                                }
                                else
                                {
                                    xpath.Ic(PathStack.pr(i));
                                }
                            }
                            // For each ArrayDepths entry j that equals position i+1, the
                            // placeholders '.{%j}' and '[{%j}]' follow that entry. A nested
                            // 'comments' at position 1 with a child 'text' gives the name pieces
                            // comments, .{%0}, ., text and the xpath pieces _source/, comments,
                            // [{%0}], /, text.
                            if (!SkipNested && this.FlattenArrays > 0 && ArrayDepths.a() > 0)
                            {
                                for (int j = 0; j < ArrayDepths.a(); j++)
                                {
                                    if (ArrayDepths.pr(j) == i + 1)
                                    {
                                        columnName.Ic(".{%" + j + "}");
                                        xpath.Ic("[{%" + j + "}]");
                                    }
                                }
                            }
                            i++;
                        }
                        // other:sourcefield holds the path without placeholders, for example the
                        // pieces comments, ., text.
                        CurrentColumn.JW("other:sourcefield", sourceField.ToString());
                        // Fields under a flattened nested array are expanded into indexed copies
                        // instead of being recorded once. Otherwise the column is stored under its
                        // built name, and SkipNested fields are marked with other:valueformat
                        // 'aggregate'.
                        if (!SkipNested && this.FlattenArrays > 0 && ArrayDepths.a() > 0)
                        {
                            this.ExpandArrayColumns(CurrentColumn, columnName.ToString(), xpath.ToString());
                        }
                        else
                        {
                            CurrentColumn.JW("column", columnName.ToString());
                            CurrentColumn.JW("other:xpath", xpath.ToString());
                            if (SkipNested)
                            {
                                CurrentColumn.JW("other:valueformat", "aggregate");
                            }
                            Columns.U(columnName.ToString(), CurrentColumn);
                        }
                        // A fresh record and a cleared SkipNested get ready for the next field. An
                        // exception anywhere in this block is swallowed, and that also skips this
                        // reset.
                        CurrentColumn = Request.Ip();
                        CurrentColumn.Lf("*");
                        SkipNested = false;
                    }
                    catch (System.Exception)
                    {
                    }
                }
                // An ArrayDepths entry is popped when the element at that stack size closes, so
                // its placeholders apply only to fields inside that nested field.
                if (ArrayDepths.a() > 0 && ArrayDepths.pr(ArrayDepths.a() - 1) == pathCount)
                {
                    ArrayDepths.RemoveAt(ArrayDepths.a() - 1);
                }
                PathStack.RemoveAt(pathCount - 1);
                // Setting CurrentKey to 'properties' lets OnStart push the next sibling name,
                // because that branch requires it after a '.' entry.
                this.CurrentKey = "properties";
            }
            else
            {
                this.CurrentKey = "";
            }
            // Once an element named TableName ends at Depth 0, InArray is set and every later
            // OnStart and OnEnd returns at once. Depth never drops below -1.
            if (this.Depth == 0 && name.Equals(TableName))
            {
                InArray = true;
            }
            if (this.Depth >= 0)
            {
                this.Depth--;
            }
        }
        public void OnStartArray(string name)
        {
        }
        public void OnEndArray(string name)
        {
        }
        /// <summary>
        /// Before field tracking begins (Depth -1), names are skipped until a 'properties' that is
        /// not also the json, schema, mappings or table name. That one resets PathStack and
        /// PathLength and sets Depth to 0.
        /// </summary>
        public void OnStart(string name)
        {
            if (InArray)
            {
                return;
            }
            if (this.Depth < 0)
            {
                if (!name.Equals("json") && !name.Equals(SchemaName) && !name.Equals("mappings") && !name.Equals(TableName))
                {
                    if (name.Equals("properties"))
                    {
                        PathStack = new ItemList<string>();
                        PathLength = 0;
                        this.Depth++;
                        return;
                    }
                }
            }
            else
            {
                // An empty stack means this name is a top-level field: a new CurrentColumn is
                // taken from Request.Ip() and the name becomes the only path entry.
                if (PathStack.a() == 0)
                {
                    CurrentColumn = Request.Ip();
                    try
                    {
                        CurrentColumn.Lf("*");
                    }
                    catch (System.Exception)
                    {
                    }
                    PathStack.Add(name);
                    PathLength = PathStack.a();
                    this.Depth++;
                    return;
                }
                // When the top entry is a field name, a 'properties' child marks a sub-object.
                // With FlattenObjects a '.' entry is pushed unless SkipNested is set; without it
                // the field becomes SkipNested and is kept as one aggregate column. When the top
                // entry is '.', a name that arrives while CurrentKey is 'properties' is a child
                // field and is pushed.
                if (!PathStack.pr(PathStack.a() - 1).EndsWith("."))
                {
                    if (JsonUtil.E(name, "properties"))
                    {
                        if (this.FlattenObjects)
                        {
                            if (!SkipNested)
                            {
                                PathStack.Add(".");
                                PathLength = PathStack.a();
                            }
                        }
                        else
                        {
                            SkipNested = true;
                        }
                    }
                }
                else if (JsonUtil.E(this.CurrentKey, "properties"))
                {
                    PathStack.Add(name);
                    PathLength = PathStack.a();
                }
                // Depth and CurrentKey change for every name that reaches here, including
                // attribute keys such as 'type', which OnValue then reads.
                this.Depth++;
                this.CurrentKey = name;
                return;
            }
        }
        /// <summary>
        /// Starts the recursion at placeholder level 0.
        /// </summary>
        private void ExpandArrayColumns(IRecord column, string columnName, string xpath)
        {
            this.ExpandArrayColumnsAt(column, columnName, xpath, 0);
        }
        /// <summary>
        /// Each level loops FlattenArrays times, passing the '{%level}' marker and
        /// StringUtil.SE(index) to StringUtil.j for both name and xpath. Only the last level stores
        /// a copy, so FlattenArrays 3 with two nested levels gives 3 × 3 = 9 calls to Columns.U.
        /// </summary>
        private void ExpandArrayColumnsAt(IRecord column, string columnName, string xpath, int level)
        {
            for (int index = 0; index < this.FlattenArrays; index++)
            {
                string expandedName = StringUtil.j(columnName, "{%" + level + "}", StringUtil.SE(index));
                string expandedXpath = StringUtil.j(xpath, "{%" + level + "}", StringUtil.SE(index));
                if (level == ArrayDepths.a() - 1)
                {
                    // Each copy is made from the template column with RecordFactory.R and
                    // StringUtil.CC before its own column name and xpath are set.
                    IRecord copy = RecordFactory.R(Request, column, column.Id());
                    StringUtil.CC(column, copy, false);
                    copy.JW("column", expandedName);
                    copy.JW("other:xpath", expandedXpath);
                    Columns.U(expandedName, copy);
                }
                else
                {
                    this.ExpandArrayColumnsAt(column, expandedName, expandedXpath, level + 1);
                }
            }
        }
        /// <summary>
        /// Comes from the flattenobjects input; when false, any sub-object is kept whole as one
        /// aggregate column.
        /// </summary>
        internal bool FlattenObjects = true;
        /// <summary>
        /// Comes from flattenarrays; it is also the number of indexes generated for each nested
        /// level, and zero or less keeps nested fields whole.
        /// </summary>
        internal int FlattenArrays = 0;
        /// <summary>
        /// -1 until the first qualifying 'properties'; from 0 on it counts the open elements inside
        /// it.
        /// </summary>
        internal int Depth = -1;
        /// <summary>
        /// Set once the TableName element closes at Depth 0; after that the handlers ignore all
        /// further input.
        /// </summary>
        internal bool InArray = false;
        /// <summary>
        /// Last name opened inside field tracking, read by OnValue; it is set to 'properties' after
        /// a field closes.
        /// </summary>
        internal string CurrentKey = "";
        /// <summary>
        /// Path entries of the open field: field names plus '.' entries that mark sub-object
        /// boundaries.
        /// </summary>
        internal ItemList<string> PathStack = new ItemList<string>();
        /// <summary>
        /// Stack size right after the most recent push; only a close at this size records a column.
        /// </summary>
        internal int PathLength = 0;
        /// <summary>
        /// True while the open field is kept whole, either nested without flattening or an object
        /// with FlattenObjects off; it is reset after the field is recorded.
        /// </summary>
        internal bool SkipNested = false;
        /// <summary>
        /// Stack sizes at which 'nested' types were seen, one per enclosing nested level; index j
        /// matches the placeholder '{%j}'.
        /// </summary>
        internal ItemList<int> ArrayDepths = new ItemList<int>();
    }
    /// <summary>
    /// Lists schema and table pairs from a _mapping reply. Each index name is held in
    /// CurrentSchema, and each name directly under its 'mappings' object yields a schemaname and
    /// tablename row.
    /// </summary>
    internal class ElasticSearchSchemasList : ElasticConnector, IProcedure, ResultSet, JsonHandlerBase
    {
        public string Describe()
        {
            TextBuilder info = new TextBuilder();
            info.Ic("<rsb:info                      desc='Lists all the tables for the specified Dataset.' >");
            info.Ic(ElasticConnector.NamespaceDeclaration);
            info.Ic(ElasticConnector.HostInputsXml);
            info.Ic(ElasticConnector.PageSizeInputXml);
            info.Ic(ElasticConnector.PageTokenInputXml);
            info.Ic("<input name='schemas'          desc='A comma separated list of schemas (the Elastic Search indexes) to retrieve table listings for.' />");
            info.Ic("<Output name='name'            desc='The name of the table.' />");
            info.Ic("</rsb:info>");
            return info.ToString();
        }
        public void Execute(ExecutionContext context)
        {
            Request = context;
            string[] schemas = null;
            // Without a schemas input the URL ends in '_mapping' alone. Otherwise the array from
            // StringUtil.P is rejoined with commas, so ['a', 'b'] gives the base URL followed by
            // 'a,b/_mapping'.
            if (StringUtil.SB(Request.Lk("schemas")) == false)
            {
                schemas = StringUtil.P(Request.Lk("schemas"), true, ",");
            }
            string url = BuildBaseUrl(Request.Ik());
            if (schemas != null && schemas.Length > 0)
            {
                url = url + string.Join(",", schemas) + "/";
            }
            url += "_mapping";
            ConnectionManager connection = new ConnectionManager(Request.Ik(), ConnectionIdFromRequest(Request));
            connection.O(url);
            connection.F(this);
            this.JsonWriter = new CommandRunner(this);
            this.JsonWriter.B(false);
            this.JsonWriter.a("CacheContent=False");
            try
            {
                connection.g();
            }
            catch (System.Exception ex)
            {
                // The message is rewritten to name the schema only when a single schema was
                // requested and the failure text is exactly 'HTTP protocol error. 404 Not Found.';
                // every other failure is rewrapped with its own text.
                if (schemas != null && schemas.Length == 1 && StringUtil.Th(ex).Equals("HTTP protocol error. 404 Not Found."))
                {
                    throw new CacheException("ElasticSearchTablesList", "The '" + schemas[0] + "' schema does not exist. (" + StringUtil.Th(ex) + ")");
                }
                throw new CacheException("ElasticSearchTablesList", StringUtil.Th(ex));
            }
            finally
            {
                if (connection.H() == false)
                {
                    connection.N();
                }
            }
        }
        public void OnValue(string value)
        {
        }
        /// <summary>
        /// Any close while SchemaDepth is negative clears CurrentSchema, so the next name outside a
        /// 'mappings' object is taken as the next schema. Inside, each close counts down, and
        /// closing 'mappings' itself returns SchemaDepth to -1.
        /// </summary>
        public void OnEnd(string name)
        {
            if (SchemaDepth < 0)
            {
                CurrentSchema = "";
                return;
            }
            SchemaDepth--;
        }
        public void OnStartArray(string name)
        {
        }
        public void OnEndArray(string name)
        {
        }
        /// <summary>
        /// Outside mappings, 'json' is skipped, the first name seen with no current schema becomes
        /// CurrentSchema, 'mappings' sets SchemaDepth to 0, and any other name is ignored. The
        /// sequence json, logs, mappings, doc, properties leaves CurrentSchema as 'logs' and writes
        /// one row for 'doc'.
        /// </summary>
        public void OnStart(string name)
        {
            if (SchemaDepth < 0)
            {
                if (!name.Equals("json"))
                {
                    if (StringUtil.SB(CurrentSchema))
                    {
                        CurrentSchema = name;
                        return;
                    }
                    if (name.Equals("mappings"))
                    {
                        SchemaDepth++;
                        return;
                    }
                }
            }
            else
            {
                // Only names at SchemaDepth 0 are tables, and schemas whose names start with '.'
                // produce none. Every name in here still raises SchemaDepth, matching the
                // count-down in OnEnd.
                if (SchemaDepth == 0 & !CurrentSchema.StartsWith("."))
                {
                    SchemaDepth++;
                    try
                    {
                        // A CacheException while writing the row is swallowed; SchemaDepth was
                        // raised first, so the depth count stays balanced.
                        Request.Im().Lf("*");
                        Request.Im().JW("schemaname", CurrentSchema);
                        Request.Im().JW("tablename", name);
                        Request.Ic();
                    }
                    catch (CacheException)
                    {
                    }
                }
                else
                {
                    SchemaDepth++;
                }
                return;
            }
        }
        /// <summary>
        /// Index name being read; it is cleared on each close while SchemaDepth is negative.
        /// </summary>
        internal string CurrentSchema = "";
        /// <summary>
        /// -1 outside a 'mappings' object, 0 directly inside it, and higher for deeper levels.
        /// </summary>
        internal int SchemaDepth = -1;
    }
    /// <summary>
    /// Static parsers that map null to 0 or false and turn any failure into a CacheException tagged
    /// 'rsb:StrFormat'.
    /// </summary>
    internal class ValueParser
    {
        /// <summary>
        /// Trims before int.Parse, so ' 42 ' gives 42. '', '4x' and '3000000000' (beyond the int
        /// range) throw CacheException, because every exception from int.Parse is caught and
        /// replaced.
        /// </summary>
        public static int ParseInt(string value)
        {
            if (value == null)
            {
                return 0;
            }
            try
            {
                return int.Parse(value.Trim());
            }
            catch (System.Exception)
            {
            }
            throw new CacheException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
        }
        /// <summary>
        /// Same rules as ParseInt, using long.Parse, so '3000000000' parses here.
        /// </summary>
        public static long ParseLong(string value)
        {
            if (value == null)
            {
                return 0L;
            }
            try
            {
                return long.Parse(value.Trim());
            }
            catch (System.Exception)
            {
            }
            throw new CacheException("rsb:StrFormat", "Error parsing long value [" + value + "]");
        }
        /// <summary>
        /// After trimming, case is ignored for yes, no, true and false, and '1' and '0' also count.
        /// ' TRUE ' gives true, while '', '2' or 'on' throw CacheException.
        /// </summary>
        public static bool ParseBool(string value)
        {
            if (value == null)
            {
                return false;
            }
            value = value.Trim();
            if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
            {
                return true;
            }
            if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
            {
                return false;
            }
            throw new CacheException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
        }
    }
}
