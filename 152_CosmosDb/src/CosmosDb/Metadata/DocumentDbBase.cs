/*
 * Builds, signs and sends Cosmos DB REST requests. It also turns query results into column
 * metadata, aggregate values and per-row status fields. InitializeFromContext has to run first: it
 * copies connection properties into RequestHeaders, fixes RequestDate and AccountEndpoint, and,
 * for select, insert, update and delete statements, loads TableSchema and ResultReader, which the
 * query and aggregate methods then read. Each request copies the shared RequestHeaders, adds a
 * token from BuildAuthorizationToken and is passed to RequestContext. Column metadata is written
 * one row at a time to RequestContext, from either detected types or collected names.
 * DocumentDbWriter reuses the same setup to POST one document and report Success.
 */
using System;
using System.Data;
using System.Security.Cryptography;
namespace CosmosDb.Metadata
{
    #pragma warning disable 1591
    internal class DocumentDbBase
    {
        /// <summary>
        /// JSON paths handed to ConnectionStringUtil.d in InitializeFromContext; set once in the
        /// static constructor to /json/message.
        /// </summary>
        private static string[] errorMessagePaths;
        /// <summary>
        /// Error code path for the same call, set to /json/code.
        /// </summary>
        private static string[] errorCodePaths;
        /// <summary>
        /// Path read for retry decisions, the same /json/code path as the error code.
        /// </summary>
        private static string[] retryCodePaths;
        /// <summary>
        /// The only code listed for retry is 429.
        /// </summary>
        private static string[] retryCodes;
        /// <summary>
        /// Columns that WriteColumnDetails marks IsReadOnly: the system fields _etag, _rid,
        /// _attachments, _self and _ts.
        /// </summary>
        private static string[] readOnlyColumns;
        public static string InternalNamePrefix;
        /// <summary>
        /// Static, so every InitializeFromContext call replaces it for all instances with the first
        /// character of SeparatorCharacter; it starts as '.'. NormalizeResourcePath,
        /// BuildJsonPathExpression and WriteColumnDetails all depend on it.
        /// </summary>
        public static char PathSeparator;
        protected internal HttpRequestContext OperationSettings;
        protected internal SqlRequestBuilder ResultReader;
        protected internal SchemaCatalog TableSchema;
        /// <summary>
        /// Set from the parsed query in InitializeFromContext; QueryDocuments checks it for Update
        /// to add extra element mappings.
        /// </summary>
        protected internal OperationKind StatementType;
        protected internal bool DetectTypes;
        protected internal bool SetPartitionKeyAsPk;
        protected internal int RowScanDepth;
        /// <summary>
        /// Taken from the parsed query before LoadTableSchema runs; its B() value feeds
        /// ResolveTableName and its i() value picks the schema.
        /// </summary>
        protected internal PartitionKeyRef QueryPlan;
        protected internal RequestContext RequestContext;
        protected internal ConnectionProperties RequestHeaders;
        protected internal ConnectionHandle Connection;
        protected internal QueryParser Query;
        protected internal string ConsistencyLevel;
        /// <summary>
        /// Source for partitionKeyColumn in WriteColumnMetadata and published as
        /// OTHER:PARTITIONPATH on the _rid column row.
        /// </summary>
        protected internal string PartitionKeyPath;
        protected internal string DatabaseResourceId;
        protected internal string DatabaseId;
        protected internal string CollectionId;
        protected internal string CollectionResourceId;
        protected internal string RequestDate;
        protected internal string AccountEndpoint;
        protected internal string PrimaryKeyName;
        /// <summary>
        /// Derived from PartitionKeyPath in WriteColumnMetadata and compared in WriteColumnDetails
        /// when SetPartitionKeyAsPk decides IsKey.
        /// </summary>
        private string partitionKeyColumn;
        /// <summary>
        /// Name of the row column that carries the per-row count used by AccumulateAggregate;
        /// SetColumnNameKey must set it before FillRowValues or FillRowFromRequest runs.
        /// </summary>
        private string columnNameKey;
        /// <summary>
        /// Returns a new map on each call, keyed by lowercase SQL function name, with the category
        /// labels mathematical, type_checking, string and arrays. The entry "document" is filed
        /// under string.
        /// </summary>
        public static Dictionary<string, string> BuildFunctionCategories()
        {
            Dictionary<string, string> categories = new Dictionary<string, string>();
            categories.s("abs", "mathematical");
            categories.s("ceiling", "mathematical");
            categories.s("floor", "mathematical");
            categories.s("exp", "mathematical");
            categories.s("log", "mathematical");
            categories.s("log10", "mathematical");
            categories.s("round", "mathematical");
            categories.s("trunc", "mathematical");
            categories.s("sqrt", "mathematical");
            categories.s("square", "mathematical");
            categories.s("power", "mathematical");
            categories.s("sign", "mathematical");
            categories.s("acos", "mathematical");
            categories.s("asin", "mathematical");
            categories.s("atan", "mathematical");
            categories.s("atn2", "mathematical");
            categories.s("cos", "mathematical");
            categories.s("cot", "mathematical");
            categories.s("degrees", "mathematical");
            categories.s("pi", "mathematical");
            categories.s("radians", "mathematical");
            categories.s("sin", "mathematical");
            categories.s("tan", "mathematical");
            categories.s("is_array", "type_checking");
            categories.s("is_bool", "type_checking");
            categories.s("is_null", "type_checking");
            categories.s("is_number", "type_checking");
            categories.s("is_object", "type_checking");
            categories.s("is_string", "type_checking");
            categories.s("is_defined", "type_checking");
            categories.s("is_primitive", "type_checking");
            categories.s("length", "string");
            categories.s("concat", "string");
            categories.s("substring", "string");
            categories.s("startswith", "string");
            categories.s("endswith", "string");
            categories.s("contains", "string");
            categories.s("index_of", "string");
            categories.s("left", "string");
            categories.s("right", "string");
            categories.s("ltrim", "string");
            categories.s("rtrim", "string");
            categories.s("lower", "string");
            categories.s("upper", "string");
            categories.s("replace", "string");
            categories.s("replicate", "string");
            categories.s("reverse", "string");
            categories.s("array_length", "arrays");
            categories.s("array_contains", "arrays");
            categories.s("array_concat", "arrays");
            categories.s("array_slice", "arrays");
            categories.s("document", "string");
            return categories;
        }
        /// <summary>
        /// A null path gives the empty string. Any other path goes through PathHelper.u with 1,
        /// then through Xv with "/" and the current static PathSeparator, so the result depends on
        /// the separator last set by InitializeFromContext.
        /// </summary>
        public static string NormalizeResourcePath(string path)
        {
            return path != null ? ConnectionStringUtil.Xv(PathHelper.u(path, 1), "/", PathSeparator.ToString()) : "";
        }
        /// <summary>
        /// Builds a JSON path expression from path parts separated by PathSeparator. A part that
        /// passes Pv is written as [part]. A part that passes the XC test with a space is written
        /// as ["part"]. Any other part is written after the given separator, but only once the
        /// accumulator's H() is nonzero, so the first plain part gets no leading separator.
        /// QueryDocuments calls this with "/" to build an element path.
        /// </summary>
        public static string BuildJsonPathExpression(string path, string separator)
        {
            StringAccumulator expression = new StringAccumulator();
            string[] parts = ConnectionStringUtil.wx(path, PathSeparator);
            foreach (string part in parts)
            {
                if (ConnectionStringUtil.Pv(part))
                {
                    expression.ep("[").ep(part).ep("]");
                }
                else if (ConnectionStringUtil.XC(part, " ", false))
                {
                    expression.ep("[\"").ep(part).ep("\"]");
                }
                else
                {
                    if (expression.H() != 0)
                    {
                        expression.ep(separator);
                    }

                    expression.ep(part);
                }
            }

            return expression.ToString();
        }
        /// <summary>
        /// The format passed to DateParser.m in InitializeFromContext uses the same quoted 'T' form
        /// that this produces through Xv.
        /// </summary>
        public static string EscapeDateTimeFormat(string format)
        {
            return ConnectionStringUtil.Xv(format, "T", "'T'");
        }
        /// <summary>
        /// Must run before any other instance method. It fills Connection, Query (only if not
        /// already set), RequestHeaders and OperationSettings, and for select, insert, update or
        /// delete it loads TableSchema and ResultReader. Query is optional: without one, or when
        /// Query.V() holds, only the connection-level fields are set. Execute statements skip
        /// schema loading, and any other kind besides the four supported ones throws.
        /// </summary>
        public void InitializeFromContext(RequestContext context)
        {
            RequestContext = context;
            Connection = (ConnectionHandle)context.rN("connection");
            if (Query == null)
            {
                Query = (QueryParser)context.rN("query");
            }

            // RequestHeaders is a fresh property set that the following calls fill from the
            // context and the connection; every later request copies it rather than building its
            // own headers.
            RequestHeaders = context.et();
            InitializeOperationSettings(context);
            sDC.T = "result";
            ConnectionStringUtil.CX(context.eF(), RequestHeaders, false);
            ConnectionConfigurator.ApplyConnectionSettings(Connection, RequestHeaders);
            // One branch, chosen by the HTTPTestFile connection value, pins RequestDate to
            // 1970-01-01T00:00:00, so tokens signed with it do not change from run to run. The
            // other branch takes the date from DateParser.c().
            RequestDate = ConnectionStringUtil.cI(Connection.dv("HTTPTestFile")) ? DateParser.c().x() : DateParser.m("1970-01-01T00:00:00", "yyyy-MM-dd'T'HH:mm:ss", true).x();
            ConnectionStringUtil.d(RequestHeaders, errorMessagePaths, errorCodePaths, retryCodePaths, retryCodes, "EQUALS", null, null, "json");
            AccountEndpoint = RequestHeaders.rw("AccountEndpoint");
            // One trailing slash is dropped so later concatenations such as AccountEndpoint +
            // "/dbs" produce a single slash.
            if (AccountEndpoint.EndsWith("/"))
            {
                AccountEndpoint = PathHelper.P(AccountEndpoint, 0, AccountEndpoint.Length - 1);
            }

            if (ConnectionStringUtil.cI(Connection.dv("scope")) && !ConnectionStringUtil.jA("AccountKey", Connection.dv("")))
            {
                // The scope value is built from the endpoint plus "/.default offline_access" and
                // is only written when the two connection tests above pass.
                RequestHeaders.UN("scope", AccountEndpoint + "/.default offline_access");
            }

            DetectTypes = !ConnectionStringUtil.jA(RequestHeaders.rw("typeDetectionScheme"), "None");
            // Defaults to 100 when jP yields no value for rowScanDepth.
            RowScanDepth = ConnectionStringUtil.jP(RequestHeaders.rw("rowScanDepth"), 100);
            CalculateAggregates = ConnectionStringUtil.jx(RequestHeaders.rw("calculateAggregates"), true);
            ConsistencyLevel = ConnectionStringUtil.ji(RequestHeaders.rw("consistencyLevel"), "");
            // Only the first character of SeparatorCharacter is used; this overwrites the static
            // PathSeparator shared by all instances.
            PathSeparator = RequestHeaders.rw("SeparatorCharacter")[0];
            SetPartitionKeyAsPk = ConnectionStringUtil.jx(RequestHeaders.rw("SetPartitionKeyAsPK"), true);
            UseRidAsPrimaryKey = ConnectionStringUtil.jx(RequestHeaders.rw("UseRidAsPK"), true);
            // Chooses which system field acts as the primary key: _rid by default, id when
            // UseRidAsPK is turned off.
            PrimaryKeyName = UseRidAsPrimaryKey ? "_rid" : "id";
            if (Query != null && !Query.V())
            {
                StatementType = Query.A();
                if (StatementType != OperationKind.Execute)
                {
                    // Throws when the FlattenObjects setting and IsSimpleValueList both hold for
                    // the select list, meaning a function column or a comma-containing column text
                    // was found.
                    if (Connection.QS("FlattenObjects", true) && IsSimpleValueList(Query.f().Cb()))
                    {
                        throw ErrorMessageFactory.CreateException("500", "Cannot flatten JSON expressions or array creation. Set FlattenObjects property to 'true' in order to execute this query.", new object[0]);
                    }

                    // QueryPlan must be assigned before LoadTableSchema, because that method reads
                    // its table and schema values.
                    QueryPlan = Query.f().CM();
                    if (IsSupportedStatement(StatementType))
                    {
                        LoadTableSchema();
                    }
                    else
                    {
                        throw new ConnectorException("500", "Not a valid statement type.");
                    }
                }
            }
        }
        /// <summary>
        /// Returns the _schemaRid connection value directly when one is set. Otherwise it asks the
        /// service through LookupSchemaResourceId, which costs a network round trip each call.
        /// </summary>
        public string GetSchemaResourceId(string schema)
        {
            string resourceId;
            if (ConnectionStringUtil.cI(Connection.dv("_schemaRid")))
            {
                resourceId = LookupSchemaResourceId(schema);
            }
            else
            {
                resourceId = Connection.dv("_schemaRid");
            }

            return resourceId;
        }
        /// <summary>
        /// Sends a signed GET to AccountEndpoint + "/dbs", with an empty resource id and resource
        /// type dbs in the token. It then scans the returned databases in order and returns the
        /// _rid of the first whose id matches schema through jA. An empty response and a missing
        /// match raise different errors.
        /// </summary>
        private string LookupSchemaResourceId(string schema)
        {
            ConnectionProperties request = RequestContext.et();
            ConnectionStringUtil.CX(RequestHeaders, request, false);
            // The token is built from RequestDate, so the x-ms-date header must carry that same
            // value or the signature would not match.
            request.UN("token", CreateAuthToken("GET", "", "dbs"));
            request.UN("x-ms-date", RequestDate);
            request.UN("repeatelementxpath", "/json/Databases");
            request.UN("requesttype", "GET");
            request.UN("url", AccountEndpoint + "/dbs");
            ConnectionProperties[] databases = RequestContext.Xw(new QueryRequest(), request);
            if (databases.Length == 0)
            {
                throw ErrorMessageFactory.CreateException("500", "The requested document, does not exist.", new object[0]);
            }

            foreach (ConnectionProperties database in databases)
            {
                string id = database.rw("id");
                if (ConnectionStringUtil.jA(id, schema))
                {
                    return database.rw("_rid");
                }
            }

            throw ErrorMessageFactory.CreateException("500", "Schema '{0}' does not exist.", new object[] { schema });
        }
        /// <summary>
        /// A name without a dot is returned unchanged. A dotted name is first looked up with
        /// ConnectionHelper.m; if that throws a ConnectorException or returns null, the name is
        /// treated as qualified. HasQualifiedTableName is then set and the result is PathHelper.P
        /// over the name from 0 to the first dot's index.
        /// </summary>
        public string ResolveTableName(string tableName)
        {
            if (tableName.Contains("."))
            {
                TableInfo table = null;
                try
                {
                    table = ConnectionHelper.m(Connection, tableName, false);
                }
                catch (ConnectorException)
                {
                }

                if (table == null)
                {
                    HasQualifiedTableName = true;
                    return PathHelper.P(tableName, 0, tableName.IndexOf("."));
                }
            }

            return tableName;
        }
        public string CreateAuthToken(string verb, string resourceId, string resourceType)
        {
            return BuildAuthorizationToken(RequestHeaders, verb, resourceId, resourceType, RequestDate);
        }
        /// <summary>
        /// Picks one of three token forms. In the first branch, tokenType resource returns the
        /// stored AccountKey value as the token, and any other tokenType signs the request with
        /// ComputeMasterSignature. In that case an empty verb is replaced through ji by the
        /// requesttype property. In the other branch an OAuth access token is required and is
        /// wrapped as type=aad&amp;ver=1.0&amp;sig=&lt;token&gt; before cZ.
        /// </summary>
        public static string BuildAuthorizationToken(ConnectionProperties properties, string verb, string resourceId, string resourceType, string date)
        {
            string token;
            if (ConnectionStringUtil.jA(properties.rw(""), "AccountKey"))
            {
                if (ConnectionStringUtil.jA(properties.rw("tokenType"), "resource"))
                {
                    token = properties.rw("AccountKey");
                }
                else
                {
                    try
                    {
                        token = ComputeMasterSignature(ConnectionStringUtil.ji(verb, properties.rw("requesttype")), resourceId, resourceType, properties.rw("AccountKey"), date);
                    }
                    catch (System.Exception ex)
                    {
                        // Any failure while signing, such as a key that cannot be decoded, is
                        // rethrown as a connector error with a 500 code.
                        throw ErrorMessageFactory.CreateException("500", ConnectionStringUtil.PY(ex), new object[0]);
                    }
                }
            }
            else
            {
                string accessToken = properties.rw("oauthaccesstoken");
                if (ConnectionStringUtil.cI(accessToken))
                {
                    throw ErrorMessageFactory.CreateException("500", "You must either provide the OAuthAccessToken or set InitiateOAuth to GETANDREFRESH to get one.", new object[0]);
                }

                token = ConnectionStringUtil.cZ(ConnectionStringUtil.wf("type={0}&ver={1}&sig={2}", new string[] { "aad", "1.0", accessToken }));
            }

            return token;
        }
        /// <summary>
        /// Signs a newline-joined payload with the decoded account key. The payload is the verb,
        /// resource type, resource id, date and an empty string, each followed by a newline. Verb,
        /// type and date are lowercased but the resource id is not, which is why callers lowercase
        /// ids themselves. Example: GET on dbs with an empty id and date D gives "get\ndbs\n\n" +
        /// lowercase(D) + "\n\n". The signature is placed into
        /// type=master&amp;ver=1.0&amp;sig=&lt;sig&gt; and passed through cZ.
        /// </summary>
        public static string ComputeMasterSignature(string verb, string resourceId, string resourceType, string key, string date)
        {
            WJR hmac = new WJR();
            hmac.P(false);
            hmac.m(13);
            hmac.q(KzD.x(ConnectionStringUtil.PH(key)));
            string payload = ConnectionStringUtil.wf("{0}\n{1}\n{2}\n{3}\n{4}\n", new string[] { verb.ToLower(), resourceType.ToLower(), resourceId, date.ToLower(), "" });
            hmac.x(ConnectionStringUtil.PH(payload));
            hmac.D();
            string signature = ConnectionStringUtil.FE(hmac.n());
            return ConnectionStringUtil.cZ(ConnectionStringUtil.wf("type={0}&ver={1}&sig={2}", new string[] { "master", "1.0", signature }));
        }
        /// <summary>
        /// Writes one metadata row into the context: each aggregate column's E() name paired with
        /// its value, where a value that passes cI is written as null. Then context.ey() is called
        /// once after all pairs.
        /// </summary>
        public void WriteColumnAttributes(RequestContext context, Dictionary<ColumnKey, string> values)
        {
            KeyCursor cursor = values.l();
            while (cursor.oI())
            {
                ColumnKey column = (ColumnKey)cursor.oo();
                string name = column.E();
                string value = values.B(column);
                context.XJ(name, ConnectionStringUtil.cI(value) ? null : value);
            }

            context.ey();
        }
        /// <summary>
        /// Feeds one raw result row into the running aggregates. For each select-list entry it
        /// looks up that entry's key in index to find the row position, reads the string there and
        /// passes it with the row's count value to AccumulateAggregate. The count comes from the
        /// position of columnNameKey, so SetColumnNameKey must have been called.
        /// </summary>
        public void FillRowValues(Dictionary<ColumnKey, string> aggregates, KeyIndex index, RowBuffer row)
        {
            ValueList<SqlRequestBuilder.ExpressionEntry> entries = ResultReader.GetSelectList();
            string rowCount = (string)row.O((int)index.q(columnNameKey));
            for (int position = 0; position < entries.u(); position++)
            {
                SqlRequestBuilder.ExpressionEntry entry = entries.R(position);
                string key = entry.GetKey();
                ColumnNode column = entry.GetRecord();
                int valueIndex = (int)index.q(key);
                string value = (string)row.O(valueIndex);
                AccumulateAggregate(aggregates, column, value, rowCount);
            }
        }
        /// <summary>
        /// Same accumulation as FillRowValues, but values and the count are read by name from a
        /// property row instead of by position.
        /// </summary>
        public void FillRowFromRequest(Dictionary<ColumnKey, string> aggregates, ConnectionProperties row)
        {
            ValueList<SqlRequestBuilder.ExpressionEntry> entries = ResultReader.GetSelectList();
            for (int position = 0; position < entries.u(); position++)
            {
                SqlRequestBuilder.ExpressionEntry entry = entries.R(position);
                string key = entry.GetKey();
                ColumnNode column = entry.GetRecord();
                string value = row.rw(key);
                AccumulateAggregate(aggregates, column, value, row.rw(columnNameKey));
            }
        }
        /// <summary>
        /// Merges one value into the running result for an aggregate column, keyed by the column.
        /// Non-aggregate columns return at once. The argument's data type comes from TableSchema,
        /// or is fixed at 16 for * or a non-identifier argument. COUNT adds the two values as
        /// longs, so "3" then "2" gives "5". MAX and MIN compare as int for type 11, as double for
        /// type 8, and through wj otherwise. A null current always takes the incoming value.
        /// </summary>
        private void AccumulateAggregate(Dictionary<ColumnKey, string> aggregates, ColumnNode node, string value, string rowCount)
        {
            ColumnKey column = node as ColumnKey;
            if (column == null)
            {
                return;
            }

            string columnName = null;
            ExpressionNode argument = column.W().x(0);
            if (argument is IdentifierNode)
            {
                columnName = ((IdentifierNode)argument).R();
            }

            int dataType;
            if (columnName == null || ConnectionStringUtil.jA(columnName, "*"))
            {
                dataType = 16;
            }
            else
            {
                dataType = TableSchema.Y(columnName);
            }

            string function = column.R();
            string current = aggregates.B(column);
            // A null value is turned into "" through ji, so the comparisons and sums below work on
            // strings.
            value = ConnectionStringUtil.ji(value, "");
            // A row whose count reads as 0 contributes "" instead of its value, so an empty group
            // does not add a number.
            if (ConnectionStringUtil.jP(rowCount, -1) == 0)
            {
                value = "";
            }

            if (ConnectionStringUtil.jA(function, "COUNT"))
            {
                long count = ConnectionStringUtil.jj(current, 0L) + ConnectionStringUtil.jj(value, 0L);
                aggregates.s(column, count.ToString());
            }
            else if (ConnectionStringUtil.jA(function, "MAX"))
            {
                if (dataType == 11)
                {
                    if (current == null || ConnectionStringUtil.jP(value, 0) > ConnectionStringUtil.jP(current, 0))
                    {
                        aggregates.s(column, value);
                    }
                }
                else if (dataType == 8)
                {
                    if (current == null || ConnectionStringUtil.f(value, 0d) > ConnectionStringUtil.f(current, 0d))
                    {
                        aggregates.s(column, value);
                    }
                }
                else
                {
                    if (current == null || ConnectionStringUtil.wj(value, current) > 0)
                    {
                        aggregates.s(column, value);
                    }
                }
            }
            else if (ConnectionStringUtil.jA(function, "MIN"))
            {
                if (dataType == 11)
                {
                    if (current == null || ConnectionStringUtil.jP(value, 0) < ConnectionStringUtil.jP(current, 0))
                    {
                        aggregates.s(column, value);
                    }
                }
                else if (dataType == 8)
                {
                    if (current == null || ConnectionStringUtil.f(value, 0d) < ConnectionStringUtil.f(current, 0d))
                    {
                        aggregates.s(column, value);
                    }
                }
                else
                {
                    if (current == null || ConnectionStringUtil.wj(value, current) < 0)
                    {
                        aggregates.s(column, value);
                    }
                }
            }
            else if (ConnectionStringUtil.jA(function, "SUM"))
            {
                // SUM stays "" while both the stored result and the incoming value are empty, so a
                // SUM over only empty input reports empty rather than 0.
                if ((current == null || ConnectionStringUtil.jA(current, "")) && ConnectionStringUtil.jA(value, ""))
                {
                    aggregates.s(column, "");
                }
                else if (dataType == 8)
                {
                    // Type 8 sums as double, so "1.5" then "2" gives "3.5"; every other type sums
                    // through jj as long.
                    double sum = ConnectionStringUtil.f(current, 0d) + ConnectionStringUtil.f(value, 0d);
                    aggregates.s(column, sum.ToString());
                }
                else
                {
                    long sum = ConnectionStringUtil.jj(current, 0L) + ConnectionStringUtil.jj(value, 0L);
                    aggregates.s(column, sum.ToString());
                }
            }
        }
        /// <summary>
        /// Called only from InitializeFromContext after QueryPlan is set. It resolves the table
        /// name, fetches TableSchema, and flags the table through ConnectionHelper.W when its
        /// JsonData column carries OTHER:IsRawJsonDoc as true. It then builds ResultReader over the
        /// parsed statement and tells it which primary key field is in use.
        /// </summary>
        private void LoadTableSchema()
        {
            TableSchema = ConnectionHelper.T(RequestContext, Connection.Gh(), QueryPlan.i(), ResolveTableName(QueryPlan.B()));
            if (TableSchema.n("JsonData") && ConnectionStringUtil.jx(TableSchema.Qb("JsonData", "OTHER:IsRawJsonDoc"), false))
            {
                ConnectionHelper.W(RequestContext, QueryPlan.B(), true);
            }

            ResultReader = new SqlRequestBuilder(Query.f(), Query.A(), TableSchema);
            ResultReader.SetUseRid(UseRidAsPrimaryKey);
        }
        /// <summary>
        /// Returns true as soon as one column is a FunctionColumn or its R() text contains a comma,
        /// and false for an empty list. The enumerator is disposed in finally, whichever way the
        /// loop ends.
        /// </summary>
        protected internal bool IsSimpleValueList(RBH<ColumnNode> columns)
        {
            RBA<ColumnNode> enumerator = columns.x();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnNode column = enumerator.Current;
                    if (column is FunctionColumn || column.R().Contains(","))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }

            return false;
        }
        /// <summary>
        /// Both branches lock on SyncRoot and walk its names, so SyncRoot must be assigned first;
        /// its default is null, and locking on null throws. With copyValues, each name whose
        /// position lies within row.W() gets a string value. A string is used as is, a nested
        /// RowBuffer is joined with commas, and anything else becomes "". The value is replaced by
        /// wP's result unless cH holds for that result.
        /// </summary>
        public void CopyRowValues(RowBuffer row, KeyIndex columns, bool copyValues)
        {
            if (copyValues)
            {
                lock (SyncRoot)
                {
                    KeyCursor cursor = RowReaderFactory.WL(SyncRoot);
                    while (cursor.oI())
                    {
                        string name = (string)cursor.oo();
                        int position = (int)SyncRoot.q(name);
                        if (position < row.W())
                        {
                            object raw = row.O(position);
                            string value = "";
                            if (raw is string)
                            {
                                value = (string)raw;
                            }
                            else if (raw is RowBuffer)
                            {
                                value = JoinValues((RowBuffer)raw);
                            }

                            string formatted = ConnectionStringUtil.wP(value, true);
                            if (!ConnectionStringUtil.cH(formatted))
                            {
                                value = formatted;
                            }

                            TypeMap.V(name, value);
                            // The column's type name is recorded once and the column is then
                            // removed from columns, so a later row does not overwrite it.
                            if (columns != null && columns.ContainsKey(name))
                            {
                                TypeMap.f(name, GetTypeName(((ColumnInfo)columns.q(name)).j()));
                                columns.Remove(name);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without copyValues only the names are gathered into columnNames, with empty
                // values; WriteColumnMetadata uses them when DetectTypes is off.
                lock (SyncRoot)
                {
                    KeyCursor cursor = RowReaderFactory.WL(SyncRoot);
                    while (cursor.oI())
                    {
                        string name = (string)cursor.oo();
                        columnNames.s(name, "");
                    }
                }
            }
        }
        /// <summary>
        /// Maps the type codes used in TableSchema to type names; any code not listed, such as 16,
        /// becomes string.
        /// </summary>
        private string GetTypeName(int dataType)
        {
            switch (dataType)
            {
                case 11:
                    return "integer";
                case 8:
                    return "double";
                case 6:
                    return "datetime";
                case 5:
                    return "date";
                case 17:
                    return "time";
                case 3:
                    return "boolean";
                case 12:
                    return "long";
                default:
                    return "string";
            }
        }
        /// <summary>
        /// Writes one metadata row per column. With DetectTypes the names and types come from
        /// TypeMap.n(); otherwise they come from columnNames and all are typed string. An empty
        /// source is first seeded with _rid and id, so a table always reports at least those two.
        /// Names are sorted with SortColumnNames before writing.
        /// </summary>
        public void WriteColumnMetadata(string tableName, string schemaName, bool isSchema)
        {
            Dictionary<string, uA> detected = DetectTypes ? TypeMap.n() : null;
            if (!ConnectionStringUtil.cI(PartitionKeyPath))
            {
                partitionKeyColumn = PartitionKeyPath;
                partitionKeyColumn = PathHelper.u(partitionKeyColumn, 1);
            }

            if (detected != null)
            {
                if (detected.E() == 0)
                {
                    detected.s("_rid", new uA("_rid"));
                    detected.s("id", new uA("id"));
                }

                ValueList<string> names = SortColumnNames(detected.l());
                foreach (string name in names)
                {
                    uA column = detected.B(name);
                    // A detected column whose B() value passes cI is written under the name _rid.
                    string columnName = ConnectionStringUtil.cI(column.B()) ? "_rid" : column.B();
                    WriteColumn(tableName, schemaName, columnName, column.u(), isSchema);
                }
            }
            else
            {
                if (columnNames.E() == 0)
                {
                    columnNames.s("_rid", "");
                    columnNames.s("id", "");
                }

                KeyCursor cursor = columnNames.l();
                ValueList<string> names = SortColumnNames(cursor);
                foreach (string name in names)
                {
                    WriteColumn(tableName, schemaName, name, "string", isSchema);
                }
            }
        }
        /// <summary>
        /// Joins the non-null items of a nested value with commas and skips nulls without leaving a
        /// gap, so [a, null, b] gives "a,b".
        /// </summary>
        private string JoinValues(RowBuffer values)
        {
            StringAccumulator joined = new StringAccumulator();
            foreach (object value in values)
            {
                if (value != null)
                {
                    if (joined.H() == 0)
                    {
                        joined.ep(value);
                    }
                    else
                    {
                        joined.ep(",").ep(value);
                    }
                }
            }

            return joined.ToString();
        }
        /// <summary>
        /// Collects every name from the cursor and sorts them with NameComparer. Then, when names.i
        /// reports "id", names.g is called with index 0 and "id".
        /// </summary>
        private ValueList<string> SortColumnNames(KeyCursor cursor)
        {
            ValueList<string> names = new ValueList<string>();
            while (cursor.oI())
            {
                names.Add((string)cursor.oo());
            }

            names.Sort(new NameComparer());
            if (names.i("id"))
            {
                names.g(0, "id");
            }

            return names;
        }
        /// <summary>
        /// Sends a signed GET for one resource. OperationSettings are rebuilt first, and the
        /// partition key header from ResultReader's target filter is set on the shared
        /// RequestHeaders before they are copied, so the header stays for later requests too. No
        /// results throws. Unless rawResult is set, the first result is replaced by a copy that
        /// also carries RequestCharge from the query.
        /// </summary>
        public ConnectionProperties[] GetDocumentById(string url, string resourceId, string resourceType, string elementPath, bool rawResult)
        {
            InitializeOperationSettings(RequestContext);
            ConnectionProperties request = RequestContext.et();
            SetPartitionKeyHeader(ResultReader.GetTargetFilter(), RequestHeaders);
            ConnectionStringUtil.CX(RequestHeaders, request, false);
            request.UN("token", CreateAuthToken("GET", resourceId, resourceType));
            request.UN("x-ms-date", RequestDate);
            request.UN("repeatelementxpath", elementPath);
            request.UN("requesttype", "GET");
            if (!rawResult)
            {
                OperationSettings.n(sDu.Read);
            }

            request.UN("url", url);
            QueryRequest query = new QueryRequest();
            ConnectionProperties[] results = RequestContext.Xw(query, request);
            if (results.Length == 0)
            {
                throw ErrorMessageFactory.CreateException("500", "The requested document, does not exist.", new object[0]);
            }

            if (!rawResult)
            {
                ConnectionProperties first = RequestContext.et();
                first.rI(true);
                first.ro(results[0]);
                first.UN("RequestCharge", query.GetRequestCharge());
                results[0] = first;
            }

            return results;
        }
        /// <summary>
        /// Runs a SQL query as a POST to the url up to its last slash. The token is signed over the
        /// collection's lowercased OTHER:COLLRID value, which WriteColumnDetails publishes on the
        /// _rid column. One item per page is requested. Element mappings always include _rid, plus
        /// the result root and, if given, the column path on updates. Cross-partition mode is
        /// enabled only when a column path is given and ResultReader has no target filter. The
        /// select text comes from SelectQueryBuilder. Results are handled as in GetDocumentById.
        /// </summary>
        public ConnectionProperties[] QueryDocuments(string url, string resourceType, string columnPath, string elementPath)
        {
            InitializeOperationSettings(RequestContext);
            ConnectionProperties request = RequestContext.et();
            ConnectionStringUtil.CX(RequestHeaders, request, false);
            request.UN("repeatelementxpath", elementPath);
            request.UN("url", PathHelper.P(url, 0, url.LastIndexOf('/')));
            request.UN("token", CreateAuthToken("POST", TableSchema.Qb("_rid", "OTHER:COLLRID").ToLower(), resourceType));
            request.UN("requesttype", "POST");
            request.UN("x-ms-max-item-count", "1");
            request.UN("x-ms-date", RequestDate);
            request.UN("contenttype", "application/query+json");
            request.UN("x-ms-documentdb-isquery", "true");
            if (StatementType == OperationKind.Update)
            {
                if (!ConnectionStringUtil.cI(columnPath))
                {
                    request.UN("elementname#", columnPath);
                    request.UN("elementpath#", elementPath + "/" + BuildJsonPathExpression(columnPath, "/"));
                }

                request.UN("elementname#", "result");
                request.UN("elementpath#", elementPath);
            }
            else
            {
                OperationSettings.n(sDu.None);
            }

            request.UN("elementname#", "_rid");
            request.UN("elementpath#", elementPath + "/_rid");
            OperationSettings.n(sDu.Query);
            SqlRequestBuilder.TargetEntry target = ResultReader.GetTargetFilter();
            if (!ConnectionStringUtil.cI(columnPath) && target == null)
            {
                request.UN("enablecrosspartition", "true");
            }

            SelectQueryBuilder builder = new SelectQueryBuilder(TableSchema, ResultReader, QueryPlan, null);
            request.UN("postdata", builder.BuildSelectStatement());
            QueryRequest query = new QueryRequest();
            ConnectionProperties[] results = RequestContext.Xw(query, request);
            if (results.Length == 0)
            {
                throw ErrorMessageFactory.CreateException("500", "The requested document, does not exist.", new object[0]);
            }

            ConnectionProperties first = RequestContext.et();
            first.rI(true);
            first.ro(results[0]);
            first.UN("RequestCharge", query.GetRequestCharge());
            results[0] = first;
            return results;
        }
        /// <summary>
        /// Does nothing without a target. Otherwise it writes one of three partition key forms:
        /// "[{}]" when the target has no path, a quoted ["value"] when there is no filter or the
        /// filter's type is 16, and a bare [value] for other types. For example, path abc with type
        /// 16 gives ["abc"], and path 42 with another type gives [42].
        /// </summary>
        protected internal void SetPartitionKeyHeader(SqlRequestBuilder.TargetEntry target, ConnectionProperties properties)
        {
            if (target != null)
            {
                string partitionKey;
                if (target.GetPath() == null)
                {
                    partitionKey = "[{}]";
                }
                else if (target.GetFilter() == null || target.GetFilter().j() == 16)
                {
                    partitionKey = "[\"" + target.GetPath() + "\"]";
                }
                else
                {
                    partitionKey = "[" + target.GetPath() + "]";
                }

                properties.UN("partitionkey", partitionKey);
            }
        }
        protected internal void WriteColumn(string tableName, string schemaName, string columnName, string dataType, bool isSchema)
        {
            WriteColumnDetails(tableName, schemaName, columnName, dataType, isSchema, null);
        }
        /// <summary>
        /// Writes one column metadata row into RequestContext. The column is a key when it equals
        /// the primary key name (_rid or id). With SetPartitionKeyAsPk, it is also a key when it
        /// matches partitionKeyColumn after Xv with "/" and PathSeparator. The _rid row also
        /// carries the database and collection identifiers that QueryDocuments later reads back.
        /// Extra attributes and the isschema flag are added before RequestContext.ey() is called.
        /// </summary>
        protected internal void WriteColumnDetails(string tableName, string schemaName, string columnName, string dataType, bool isSchema, Dictionary<string, string> attributes)
        {
            string keyName = UseRidAsPrimaryKey ? "_rid" : "id";
            bool isKey = columnName.Equals(keyName) || SetPartitionKeyAsPk && ConnectionStringUtil.jA(ConnectionStringUtil.Xv(partitionKeyColumn, "/", PathSeparator.ToString()), columnName);
            if (ConnectionStringUtil.jA(columnName, "_rid"))
            {
                RequestContext.XJ("OTHER:PARTITIONPATH", PartitionKeyPath);
                RequestContext.XJ("OTHER:DBRID", DatabaseResourceId);
                RequestContext.XJ("OTHER:DBID", DatabaseId);
                RequestContext.XJ("OTHER:COLLRID", CollectionResourceId);
                RequestContext.XJ("OTHER:COLLID", CollectionId);
            }

            RequestContext.XJ("ColumnName", columnName);
            RequestContext.XJ("DataTypeName", dataType);
            RequestContext.XJ("TableName", tableName);
            RequestContext.XJ("IsKey", ConnectionStringUtil.cm(isKey));
            RequestContext.XJ("BaseCatalogName", Connection.Gh());
            RequestContext.XJ("BaseSchemaName", schemaName);
            if (ConnectionStringUtil.jo(readOnlyColumns, columnName) > -1)
            {
                RequestContext.XJ("IsReadOnly", "true");
            }

            if (attributes != null && attributes.E() > 0)
            {
                KeyCursor cursor = attributes.l();
                while (cursor.oI())
                {
                    string name = (string)cursor.oo();
                    RequestContext.XJ(name, attributes.B(name));
                }
            }

            if (isSchema)
            {
                RequestContext.XJ("@isschema", "true");
            }

            RequestContext.ey();
        }
        /// <summary>
        /// Rewrites the status columns of a result row in place. Success means no error and a row
        /// that has an _rid or an id under the cI test. AffectedRows becomes "1" or "0" from that,
        /// and Success gets the same flag through cm. The error columns are only overwritten when
        /// an error is present. Every other listed column is written back with its own value.
        /// </summary>
        public static void CopyStatusFields(ConnectionProperties row, ConnectorException error, ResultList<ColumnInfo> columns)
        {
            bool failed = error != null;
            bool succeeded = (!ConnectionStringUtil.cI(row.rw("_rid")) || !ConnectionStringUtil.cI(row.rw("id"))) && !failed;
            PathEnumerator<ColumnInfo> enumerator = columns.i();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnInfo column = enumerator.Current;
                    string name = column.W();
                    string value = row.rw(name);
                    if (ConnectionStringUtil.jA(name, "AffectedRows"))
                    {
                        value = succeeded ? "1" : "0";
                    }
                    else if (ConnectionStringUtil.jA(name, "Success"))
                    {
                        value = ConnectionStringUtil.cm(succeeded);
                    }
                    else if (failed && ConnectionStringUtil.jA(name, "ErrorStatusCode"))
                    {
                        value = error.i();
                    }
                    else if (failed && (ConnectionStringUtil.jA(name, "ErrorDescription") || ConnectionStringUtil.jA(name, "ErrorMessage")))
                    {
                        value = error.E();
                    }

                    row.UN(name, value);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
        }
        /// <summary>
        /// Reads a single value from JSON text by mapping "/json" + path to name. It returns that
        /// name's value from the reader's first row, or null when the reader reports no rows.
        /// </summary>
        public static string QueryJsonValue(string name, string path, string json)
        {
            sH reader = new sH(new sCQ().Y());
            KeyIndex paths = new KeyIndex();
            paths.l("/json" + path, name);
            reader.k(json, paths, "/json", false);
            return reader.P().Ce() > 0 ? reader.P().UI(0).rw(name) : null;
        }
        /// <summary>
        /// Only these four statement kinds get schema loading in InitializeFromContext; any other
        /// kind except Execute is rejected there.
        /// </summary>
        private bool IsSupportedStatement(OperationKind kind)
        {
            return kind == OperationKind.Select || kind == OperationKind.Delete || kind == OperationKind.Update || kind == OperationKind.Insert;
        }
        public void SetColumnNameKey(string key)
        {
            columnNameKey = key;
        }
        /// <summary>
        /// Collects detected column types while rows are copied; WriteColumnMetadata reads it when
        /// DetectTypes is on.
        /// </summary>
        protected internal uH TypeMap = new uH();
        protected internal bool HasQualifiedTableName = false;
        protected internal bool UseRidAsPrimaryKey = true;
        /// <summary>
        /// Lock object and name-to-position map for CopyRowValues; it starts null and has to be
        /// assigned before that method is called.
        /// </summary>
        protected internal KeyIndex SyncRoot = null;
        protected internal bool CalculateAggregates = true;
        protected internal int ResultLimit = 0;
        /// <summary>
        /// Column names gathered by CopyRowValues when values are not copied; WriteColumnMetadata
        /// falls back to them when type detection is off.
        /// </summary>
        private Dictionary<string, string> columnNames = new Dictionary<string, string>();
        public DocumentDbBase()
        {
        }
        /// <summary>
        /// Replaces OperationSettings with a fresh object in its default mode and stores it in the
        /// context under opSettings. Each request method calls this first so modes set by an
        /// earlier request do not carry over.
        /// </summary>
        protected internal virtual void InitializeOperationSettings(RequestContext context)
        {
            OperationSettings = new HttpRequestContext(context);
            OperationSettings.n(sDu.Default);
            RequestContext.Xv("opSettings", OperationSettings);
        }
        static DocumentDbBase()
        {
            errorMessagePaths = new string[] { "/json/message" };
            errorCodePaths = new string[] { "/json/code" };
            retryCodePaths = new string[] { "/json/code" };
            retryCodes = new string[] { "429" };
            readOnlyColumns = new string[] { "_etag", "_rid", "_attachments", "_self", "_ts" };
            InternalNamePrefix = "other:internalname";
            PathSeparator = '.';
        }
        /// <summary>
        /// Builds an absolute resource URL one level at a time. Each level is added only when the
        /// one before it is present, and is encoded through cW when encode is set. For example,
        /// endpoint E, database d1, collection c1 and document x give E/dbs/d1/colls/c1/docs/x.
        /// Without a database id the result is E/dbs, and without a collection id it is
        /// E/dbs/d1/colls.
        /// </summary>
        public static string BuildResourcePath(string endpoint, string databaseId, string collectionId, string documentId, bool encode)
        {
            StringAccumulator path = new StringAccumulator();
            string separator = "/";
            path.ep(endpoint).ep(separator).ep("dbs");
            if (!ConnectionStringUtil.cI(databaseId))
            {
                path.ep(separator).ep(encode ? ConnectionStringUtil.cW(databaseId) : databaseId).ep(separator).ep("colls");
                if (!ConnectionStringUtil.cI(collectionId))
                {
                    path.ep(separator).ep(encode ? ConnectionStringUtil.cW(collectionId) : collectionId).ep(separator).ep("docs");
                    if (!ConnectionStringUtil.cI(documentId))
                    {
                        path.ep(separator).ep(encode ? ConnectionStringUtil.cW(documentId) : documentId);
                    }
                }
            }

            return path.ToString();
        }
        /// <summary>
        /// Builds the relative link with no leading slash, such as dbs/d1/colls/c1/docs/x. It
        /// returns an empty string when no database id is given and stops at the first missing
        /// level.
        /// </summary>
        public static string BuildResourceLink(string databaseId, string collectionId, string documentId)
        {
            StringAccumulator link = new StringAccumulator();
            if (!ConnectionStringUtil.cI(databaseId))
            {
                link.ep("dbs").ep("/").ep(databaseId);
                if (!ConnectionStringUtil.cI(collectionId))
                {
                    link.ep("/").ep("colls").ep("/").ep(collectionId);
                    if (!ConnectionStringUtil.cI(documentId))
                    {
                        link.ep("/").ep("docs").ep("/").ep(documentId);
                    }
                }
            }

            return link.ToString();
        }
        /// <summary>
        /// Adapts the wj string ordering to the non-generic IComparer that SortColumnNames passes
        /// to Sort; both arguments are cast to string.
        /// </summary>
        internal sealed class NameComparer : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                return ConnectionStringUtil.wj((string)x, (string)y);
            }
            public NameComparer()
            {
            }
        }
        /// <summary>
        /// Holds a column-name-to-position map together with the row values it indexes, so the two
        /// are passed around as one unit.
        /// </summary>
        public sealed class RowContext
        {
            private KeyIndex columnMap;
            private RowBuffer values;
            public RowContext(KeyIndex columnMap, RowBuffer values)
            {
                this.columnMap = columnMap;
                this.values = values;
            }
            public KeyIndex GetColumnMap()
            {
                return columnMap;
            }
            public RowBuffer GetValues()
            {
                return values;
            }
        }
    }
    /// <summary>
    /// Inserts one JSON document and reports whether the service returned an id for it.
    /// </summary>
    internal class DocumentDbWriter : DocumentDbBase, IAuthStep, eR
    {
        /// <summary>
        /// Runs the shared initialization, then resolves the target table to get its collection and
        /// database identifiers. It signs a POST over the collection id lowercased, since
        /// ComputeMasterSignature does not lowercase resource ids. The partition key is written as
        /// a quoted JSON array after escaping. The request is sent with a plain-text UTF-8 body and
        /// this object as the final argument to GQ.
        /// </summary>
        public void InsertDocument(RequestContext context)
        {
            InitializeFromContext(context);
            TableInfo table = ConnectionHelper.K(Connection, "EVDEFEN", context.rS("database"), context.rS("table"), true, true);
            RequestHeaders.UN("requesttype", "POST");
            RequestHeaders.UN("x-ms-date", RequestDate);
            RequestHeaders.UN("token", CreateAuthToken("POST", table.JM("id").ToLower(), "docs"));
            RequestHeaders.UN("partitionkey", "[\"" + EscapeJsonString(context.rS("partitionkey")) + "\"]");
            RequestHeaders.UN("url", AccountEndpoint + "/dbs/" + table.JM("dbrid") + "/colls/" + table.JM("id") + "/docs");
            RequestHeaders.UN("postdata", context.rS("document"));
            OperationSettings.pA("text/plain; charset=UTF-8");
            context.GQ(new DocumentRequestBase(), RequestHeaders, this);
        }
        /// <summary>
        /// Writes a single Success row: "False" when the returned id passes cI, otherwise "True".
        /// </summary>
        public void ApplyInsertResult(ConnectionProperties result)
        {
            string success = "True";
            if (ConnectionStringUtil.cI(result.rw("id")))
            {
                success = "False";
            }

            RequestContext.XJ("Success", success);
            RequestContext.ey();
        }
        public string GetNullValue()
        {
            return null;
        }
        /// <summary>
        /// Backslashes are doubled before quotes are escaped; the other order would double the
        /// backslash added for each quote. Example: a"b\c becomes a\"b\\c. Null is returned as is.
        /// </summary>
        private static string EscapeJsonString(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
        public DocumentDbWriter()
        {
        }
    }
    #pragma warning restore 1591
}
