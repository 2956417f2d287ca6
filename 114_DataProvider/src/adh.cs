/*
 * Turns parsed statements into plan builders and supplies the helpers those plans use. Three
 * factories check the runtime type of a statement object, and for some types a property or command
 * name, then return a matching PlanBuilderBase, or null when nothing matches.
 * CollectionOperationFactory first rewrites a clone of the request's command text.
 * SchemaRequestOperation sends one command built from a create statement's columns and returns a
 * cursor over an empty result. ResultInfoWriter gathers per-row errors from an exchange and
 * records a success or failure row for each input row, while the remaining helpers cover name
 * matching, id generation, value conversion and a name-keyed node tree that is built from paths
 * and read back by path.
 */
namespace DataProvider
{
    using System;
    using System.Diagnostics;
    using System.Data;
    using System.Drawing;
    /// <summary>
    /// Plan builder that takes a CreateStatement as its query, sends one command built from its
    /// column names, and returns a cursor over an empty result rather than over the server reply.
    /// </summary>
    internal sealed class SchemaRequestOperation : PlanBuilderBase
    {
        /// <summary>
        /// Zero-column result wrapped by the cursor that BuildPlan returns; BuildPlan does not copy
        /// the command exchange's reply into it.
        /// </summary>
        private readonly QueryResult results = new QueryResult(new ColumnInfo[0]);
        /// <summary>
        /// Passes a new, empty QueryParameters to the base, so this operation carries no bound
        /// parameters.
        /// </summary>
        protected internal SchemaRequestOperation(IDataSource dataSource, MongoConnection2 connection, CacheScope statement) : base(dataSource, connection, statement, new QueryParameters())
        {
        }
        protected internal override IRecordCursor BuildPlan()
        {
            // Builder is set first because GetOpeningBytes and GetClosingBytes below read from it
            // after Initialize.
            Builder = new InsertCommand(Config, this.Settings, new IPropertyBag[0]);
            // The cast to DialectOptions chooses which constructor overload receives the null.
            ExpressionNode statement = new ExpressionNode((DialectOptions)null);
            Collection<ColumnDefinition> columns = new Collection<ColumnDefinition>();
            // Throws InvalidCastException if Query is not a CreateStatement.
            CreateStatement createStatement = (CreateStatement)Query;
            ColumnSpec columnSpec;
            ColumnDefinition column;
            ConnectionInfo info;
            ResponseBuilderBase responseBuilder;
            CommandExchange exchange;
            IRecordCursor cursor;
            IRecordCursor result;
            // Each declared column becomes a SourceMapping bound to a SQL null, so a create
            // statement with columns a and b gives a template with two null-valued fields. The
            // finally disposes the enumerator even if a step throws.
            Enumerator2<ColumnSpec> enumerator = createStatement.GetColumns().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    columnSpec = enumerator.Current;
                    column = new SourceMapping(columnSpec.Name, new BindingExpression(SqlValue.GetNull()));
                    columns.Add(column);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            // The columns and the target collection must be set before Builder.Initialize reads
            // the statement.
            statement.SetColumns(columns);
            statement.SetCollection(Namespace);
            Builder.Initialize(statement);
            // Request metadata: TargetName as the target, the command collection, and the SlaveOk
            // flag from this operation's settings.
            info = new ConnectionInfo(TargetName, MessageFactory.CommandCollection, this.Settings.SlaveOk);
            info.receivedCount = -1;
            // The builder's opening and closing bytes become the pending and buffered payload of
            // the exchange.
            info.pendingBytes = Builder.GetOpeningBytes();
            info.bufferedBytes = Builder.GetClosingBytes();
            // The reply is parsed as a single row using the dotted path text shown.
            responseBuilder = new SingleRowBuilder(this.Settings, PathNode.ParseDotted("ok, n", "ok, n"));
            exchange = new CommandExchange(Context, info, responseBuilder);
            // One Read consumes the reply, then Close releases the exchange before the cursor is
            // created, so the caller gets nothing left open.
            exchange.Read();
            exchange.Close();
            cursor = new IndexedColumnReader(results);
            result = cursor;
            return result;
        }
    }
    /// <summary>
    /// Static-only helper whose private constructor prevents instances. It matches an error list
    /// gathered from an exchange against the input rows to record an outcome for each row.
    /// </summary>
    internal sealed class ResultInfoWriter
    {
        private ResultInfoWriter()
        {
        }
        /// <summary>
        /// Writes one LastResultInfo row per input row, in input order. A row's error is found by
        /// matching the error's IndexKey text to the row's zero-based position, so an error with
        /// index "2" marks rows[2] as failed. Rows with no matching error get Success "true".
        /// Because the error list is scanned again for every row, the cost is rows times errors.
        /// </summary>
        public static void BuildLastResultInfo(BulkRowsTable table, IPropertyBag[] rows, ItemList<IPropertyBag> errors)
        {
            ColumnInfo idColumn;
            int index;
            IPropertyBag error;
            IPropertyBag candidate;
            string indexText;
            IPropertyBag info;
            // Creates the table with only an _id column on first use; later calls add rows to the
            // existing table.
            if (!table.TableExists("LastResultInfo"))
            {
                idColumn = new ColumnInfo("_id", 16, 2000);
                table.CreateTableWithResultColumns(new ColumnInfo[] { idColumn });
            }

            for (index = 0; index < rows.Length; index++)
            {
                error = null;
                    // A new cursor for each row makes every scan start at the first error; if two
                    // errors carry the same index, the first one wins.
                    Cursor<IPropertyBag> cursor = errors.GetCursor();
                    try
                    {
                        while (cursor.MoveNext())
                        {
                            candidate = cursor.Current;
                            indexText = candidate.Get(IndexedColumnReader.IndexKey);
                            // The position is converted to decimal text before comparing, so an
                            // error index written as "02" does not match row 2.
                            if (NameUtil.EqualsIgnoreCase(((object) index) + "", indexText))
                            {
                                error = candidate;
                                break;
                            }
                        }

                    }
                    finally
                    {
                        if (cursor != null) { cursor.Dispose(); }
                    }

                info = RowFactory.Create();
                // Failure rows copy the error's code and message; success rows set only Success
                // and _id.
                if (!(null == error))
                {
                    info.Set("Success", "false");
                    info.Set("ErrorStatusCode", error.Get(IndexedColumnReader.CodeKey));
                    info.Set("ErrorDescription", error.Get(IndexedColumnReader.ErrorMessageKey));
                }
                else
                {
                    info.Set("Success", "true");
                }
                // Copies the input row's _id, which links each result row to its source row.
                info.Set("_id", rows[index].Get("_id"));
                table.InsertRow("LastResultInfo", info);
            }

        }
        /// <summary>
        /// Reads every remaining row of the exchange, logs it and appends it to errors. Columns 0,
        /// 1 and 2 are taken as index, code and message and stored under the same keys that
        /// BuildLastResultInfo reads, so the list filled here can be passed there. Each value is
        /// cast to string, so a non-string column value throws InvalidCastException.
        /// </summary>
        public static void LogErrors(LogWriter log, CommandExchange exchange, ItemList<IPropertyBag> errors) {

            while (exchange.Read())
            {
                log.Log(Messages.Format("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", new object[] { exchange.
                    GetValue(0), exchange.
                    GetValue(1), exchange.
                    GetValue(2) }), 0);
                IPropertyBag error = RowFactory.Create();
                error.Set(IndexedColumnReader.IndexKey, (string) exchange.
                    GetValue(0));
                error.Set(IndexedColumnReader.CodeKey, (string) exchange.
                    GetValue(1));
                error.Set(IndexedColumnReader.ErrorMessageKey, (string) exchange.
                    GetValue(2));
                errors.Add(error);
            }
        }
    }
    /// <summary>
    /// Chooses a plan for a statement by its runtime type. The types are tested in a fixed order
    /// and the first match decides.
    /// </summary>
    internal sealed class OperationFactory : IDocumentSource
    {
        private readonly IDataSource
   dataSource;
        private readonly MongoConnection2
   connection;
        /// <summary>
        /// Typed as object; CreateOperation distinguishes the supported statement kinds with is
        /// tests.
        /// </summary>
        private readonly object statement;
        private readonly QueryParameters
   parameters;
        private readonly bool option;
        protected internal OperationFactory(IDataSource dataSource, MongoConnection2 connection, object statement, QueryParameters parameters, bool option)
        {
            this.dataSource = dataSource;
            this.connection = connection;
            this.statement = statement;
            this.parameters = parameters;
            this.option = option;
        }
        /// <summary>
        /// Returns null when the statement matches none of the tested types, or when it is a
        /// CommandSpec whose name is not one of the five recognised names.
        /// </summary>
        public PlanBuilderBase CreateOperation()
        {
            PlanBuilderBase plan = null;
            SourceNode2 source;
            TableRef table;
            bool hasIndex;
            ExpressionNode expression;
            QueryNode2 clause;
            CountQuery countQuery;
            CommandSpec command;
            string commandName;
            PlanBuilderBase result;
            if (statement is SourceNode2)
            {
                source = (SourceNode2) statement;
                // A column with an aggregate function name (AVG, SUM, MIN, MAX, COUNT,
                // COUNT_DISTINCT), DISTINCT, or at least one grouping sends the query to
                // SimpleDocumentOperation before any view lookup happens.
                if (SearchHelpers.MatchesAnyName(source, SearchHelpers.AggregateNames) || source.IsDistinct() || source.GetGroupings().Count() > 0)
                {
                    plan = new SimpleDocumentOperation(dataSource, connection, source, parameters);
                }
                else
                {
                    table = ((SourceNode2) statement).GetTable();
                    // Searches the table's database, or the connection's default database when the
                    // table names none, for a view named after the table. A failed view listing
                    // counts as no match.
                    hasIndex = SearchHelpers.HasIndexNamed(dataSource, SearchHelpers.ResolveCollectionName(table, connection.GetSettings()), table.GetName());
                    if (hasIndex)
                    {
                        plan = new LookupOperation(dataSource, connection, source, parameters);
                    }
                    else
                    {
                        // The cast throws if source is not also a CacheScope.
                        plan = new SelectPlanBuilder(dataSource, connection, (CacheScope) source, parameters);
                    }
                }
            }
            else
            {
                if (statement is ExpressionNode)
                {
                    expression = (ExpressionNode) statement;
                    // A condition selects the update plan; no condition selects the insert plan.
                    if (expression.GetCondition() != null)
                    {
                        plan = new UpdateCommandPlan(dataSource, connection, (CacheScope) statement);
                    }
                    else
                    {
                        plan = new InsertCommandPlan(dataSource, connection, (CacheScope) statement, parameters);
                    }
                }
                else
                {
                    if (statement is QueryNode2)
                    {
                        clause = (QueryNode2) statement;
                        // A non-null option selects the explain plan; otherwise the bulk insert
                        // plan is used.
                        if (clause.GetOption() != null)
                        {
                            plan = new ExplainCommandPlan(dataSource, connection, clause);
                        }
                        else
                        {
                            plan = new BulkInsertPlan(dataSource, connection, clause, parameters);
                        }
                    }
                    else
                    {
                        if (statement is CountQuery)
                        {
                            countQuery = (CountQuery) statement;
                            // A target selects ShowCommandPlan; otherwise SimpleCommandPlan is
                            // used.
                            if (countQuery.GetTarget() != null)
                            {
                                plan = new ShowCommandPlan(dataSource, connection, countQuery);
                            }
                            else
                            {
                                plan = new SimpleCommandPlan(dataSource, connection, countQuery, parameters);
                            }
                        }
                        else
                        {
                            if (statement is CreateStatement)
                            {
                                plan = new SchemaRequestOperation(dataSource, connection, (CreateStatement) statement);
                            }
                            else
                            {
                                if (statement is CommandSpec)
                                {
                                    command = (CommandSpec) statement;
                                    commandName = command.GetCommandName();
                                    // Command names are compared ignoring case, so "adddocument"
                                    // and "AddDocument" select the same plan.
                                    if (NameUtil.EqualsIgnoreCase("AddDocument", commandName))
                                    {
                                        plan = new AddDocumentOperation(dataSource, connection, command, parameters);
                                    }
                                    else
                                    {
                                        if (NameUtil.EqualsIgnoreCase("GetDocument", commandName))
                                        {
                                            plan = new GetDocumentOperation(dataSource, connection, command, parameters);
                                        }
                                        else
                                        {
                                            if (NameUtil.EqualsIgnoreCase("SearchDocument", commandName))
                                            {
                                                plan = new SearchDocumentOperation(dataSource, connection, command, parameters);
                                            }
                                            else
                                            {
                                                if (NameUtil.EqualsIgnoreCase("eval", commandName))
                                                {
                                                    plan = new EvalOperation(dataSource, connection, command, parameters);
                                                }
                                                else
                                                {
                                                    if (NameUtil.EqualsIgnoreCase("CreateSchema", commandName))
                                                    {
                                                        plan = new CreateSchemaOperation(dataSource, connection, command, parameters);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (statement is ArrayNode)
                                    {
                                        plan = new DropCommandPlan(dataSource, connection, (ArrayNode) statement);
                                    }
                                    else
                                    {
                                        if (statement is QueryBase)
                                        {
                                            plan = new ProjectionPlanBuilder(dataSource, connection, (QueryBase) statement);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            result = plan;
            return result;
        }
    }
    /// <summary>
    /// A smaller dispatcher that handles three statement kinds and returns null for anything else.
    /// </summary>
    internal sealed class SimpleOperationFactory : IDocumentSource
    {
        private readonly IDataSource
   dataSource;
        private readonly MongoConnection2 connection;
        private readonly object statement;
        private readonly QueryParameters parameters;
        protected internal SimpleOperationFactory(IDataSource dataSource, MongoConnection2 connection, object statement, QueryParameters parameters) {
            this.dataSource = dataSource;
            this.connection = connection;
            this.statement = statement;
            this.parameters = parameters;
        }
        /// <summary>
        /// A SourceNode2 always gives ValueLookupOperation here, with no aggregate or view check.
        /// An ExpressionNode with a condition gives a delete plan and one without a condition gives
        /// a batch plan. A QueryBase gives GroupedPlanBuilder.
        /// </summary>
        public PlanBuilderBase CreateOperation()
        {
            PlanBuilderBase plan = null;
            ExpressionNode expression;
            PlanBuilderBase result;
            if (this.statement is SourceNode2)
            {
                plan = new ValueLookupOperation(dataSource, connection, (CacheScope) this.statement, parameters);
            }
            else
            {
                if (this.statement is ExpressionNode)
                {
                    expression = (ExpressionNode) this.statement;
                    if (expression.GetCondition() != null)
                    {
                        plan = new DeleteCommandPlan(dataSource, connection, expression);
                    }
                    else
                    {
                        plan = new DocumentBatchPlan(dataSource, connection, expression, parameters);
                    }
                }
                else
                {
                    if (this.statement is QueryBase)
                    {
                        plan = new GroupedPlanBuilder(dataSource, connection, (QueryBase) this.statement);
                    }
                }
            }
            result = plan;
            return result;
        }
    }
    /// <summary>
    /// Dispatcher whose statement comes from a rewritten copy of a request's command text, not from
    /// the request itself.
    /// </summary>
    internal sealed class CollectionOperationFactory : IDocumentSource
    {
        private readonly IDataSource
   dataSource;
        private readonly MongoConnection2 connection;
        private readonly CacheScope
   statement;
        private readonly QueryParameters
   parameters;
        /// <summary>
        /// Loads the script for the resolved database and table, then rewrites a clone of the
        /// command text for the collection named in the request's "collection" option. Rewrite is
        /// called on the clone, not on the request's command text. The statement is read only after
        /// Rewrite runs, so CreateOperation sees the rewritten form.
        /// </summary>
        protected internal CollectionOperationFactory(IDataSource dataSource, MongoConnection2 connection, CommandRequest request, QueryParameters parameters) {
            this.dataSource = dataSource;
            this.connection = connection;
            this.parameters = parameters;
            // The cast throws InvalidCastException if the option holds a value that is not a
            // string.
            string collectionName = (string) request.GetOptions().Get("collection");
            TableRef table = request.GetCommandText().GetStatement().GetTable();
            string databaseName = SearchHelpers.ResolveCollectionName(table, connection.GetSettings());
            ScriptText script = BulkInserter.LoadScript(dataSource, dataSource.GetDataSourceName(), databaseName, table.GetName());
            PathRewriter rewriter = new PathRewriter(script, collectionName);
            CommandText command = (CommandText) request.GetCommandText().Clone();
            rewriter.Rewrite(command);
            statement = command.GetStatement();
        }
        public PlanBuilderBase CreateOperation()
        {
            PlanBuilderBase plan = null;
            SourceNode2 source;
            CollectionInfo collection;
            QueryNode2 clause;
            CountQuery countQuery;
            PlanBuilderBase result;
            // Because the statement field is typed CacheScope, every type test and cast goes
            // through object.
            if ((object) statement is SourceNode2)
            {
                source = (SourceNode2) (object) statement;
                // A non-null CollectionInfo for the table selects ValueLookupOperation; otherwise
                // SelectPlanBuilder is used.
                collection = CollectionInfo.TryCreate(statement.GetTable(), dataSource);
                if (!(null == collection))
                {
                    plan = new ValueLookupOperation(dataSource, connection, statement, this.parameters);
                }
                else
                {
                    plan = new SelectPlanBuilder(dataSource, connection, (CacheScope) source, this.parameters);
                }
            }
            else
            {
                // ExpressionNode and InsertStatement both go to InsertCommandPlan. Unlike
                // OperationFactory, a condition does not select an update plan here.
                if ((object) statement is ExpressionNode || (object) statement is InsertStatement)
                {
                    plan = new InsertCommandPlan(dataSource, connection, statement, this.parameters);
                }
                else
                {
                    if ((object) statement is QueryNode2)
                    {
                        clause = (QueryNode2) (object) statement;
                        if (clause.GetOption() != null)
                        {
                            plan = new ExplainCommandPlan(dataSource, connection, clause);
                        }
                        else
                        {
                            plan = new BulkInsertPlan(dataSource, connection, clause, this.parameters);
                        }
                    }
                    else
                    {
                        if ((object) statement is CountQuery)
                        {
                            countQuery = (CountQuery) (object) statement;
                            if (countQuery.GetTarget() != null)
                            {
                                plan = new ShowCommandPlan(dataSource, connection, countQuery);
                            }
                            else
                            {
                                plan = new SimpleCommandPlan(dataSource, connection, countQuery, this.parameters);
                            }
                        }
                        else
                        {
                            if ((object) statement is ArrayNode)
                            {
                                plan = new DropCommandPlan(dataSource, connection, (ArrayNode) (object) statement);
                            }
                        }
                    }
                }
            }
            result = plan;
            return result;
        }
    }
    /// <summary>
    /// Static helpers shared by the factories and by id generation. The static constructor fills
    /// the name tables and seeds the id counter.
    /// </summary>
    internal sealed class SearchHelpers
    {
        public static readonly string[] AggregateNames;
        public static readonly string[] ContentKinds;
        /// <summary>
        /// Guards counter so that concurrent GenerateObjectId calls receive distinct counter
        /// values.
        /// </summary>
        private static object counterLock;
        /// <summary>
        /// Starts at a random non-negative value and is incremented before each use.
        /// </summary>
        private static int counter;
        static SearchHelpers()
        {
            string[] names = new string[6];
            names[0] = "AVG";
            names[1] = "SUM";
            names[2] = "MIN";
            names[3] = "MAX";
            names[4] = "COUNT";
            names[5] = "COUNT_DISTINCT";
            AggregateNames = names;
            names = new string[2];
            names[0] = "DOCUMENT";
            names[1] = "TEXT";
            ContentKinds = names;
            counterLock = new object();
            counter = new System.Random().
                Next();}
        private SearchHelpers()
        {
        }
        /// <summary>
        /// Returns false as soon as any column name starts with another column's name and the
        /// separator, for example "a.b" and "a". Comparing against every other column costs
        /// O(n²). Two columns with the same name count as a conflict, and zero or one column
        /// returns true.
        /// </summary>
        public static bool HasPrefixConflict(SourceNode2 source, char separator = '.') {
            bool result = true;
            for (int outer = 0; outer < source.GetColumns().Count(); outer++)
            {
                ColumnDefinition column = source.GetColumns().Get(outer);
                bool conflict = false;
                for (int inner = 0; inner < source.GetColumns().Count(); inner++)
                {
                    ColumnDefinition other = source.GetColumns().Get(inner);
                    if (inner == outer)
                    {
                        continue;
                    }
                    string name;
                    name = column.GetName();
                    // Example with separator '.': "a.b" conflicts with "a" because it starts with
                    // "a."; "ab" does not, because "a." is required.
                    if (name == other.GetName() || name.StartsWith(other.GetName() + separator))
                    {
                        conflict = true;
                        break;
                    }
                }

                if (conflict)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }
        /// <summary>
        /// Returns true at the first ColumnExpression2 column whose name equals any entry of names,
        /// ignoring case. Plain column definitions are skipped even when their name matches. The
        /// finally also disposes the enumerator on that early return.
        /// </summary>
        public static bool MatchesAnyName(SourceNode2 source, string[] names) {
            ColumnDefinition column;
            bool found;
            int index;
            Enumerator2<ColumnDefinition> enumerator = source.GetColumns().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    column = enumerator.Current;
                    if (column is ColumnExpression2)
                    {
                        found = false;
                        for (index = 0; index < names.Length; index++)
                        {
                            if (NameUtil.EqualsIgnoreCase(names[index], column.GetName()))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (found)
                        {
                            return true;
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }

            return false;
        }
        /// <summary>
        /// Builds a 12-byte id and returns it as ASCII hex text from NameUtil.ToHex. Bytes 0-3 hold
        /// the seconds value, bytes 4-6 the first three bytes of the MD5 hash of the host name,
        /// bytes 7-8 the low two bytes of the process id, and bytes 9-11 the low three bytes of the
        /// next counter value.
        /// </summary>
        public static string GenerateObjectId() {
            long epochTicks = 621355968000000000L;
            byte[] id = new byte[12];
            DateFormatter now = DateFormatter.Now();
            // Whole seconds since the Unix epoch, masked to the low 32 bits. The ticks difference
            // is divided by the 10,000,000 ticks of a second.
            int seconds = (int) (0xFFFFFFFFL & (now.GetTicks() - epochTicks) / 10000000L);
            // The lowest byte comes first: seconds 0x5F3A1B2C gives the bytes 2C, 1B, 3A, 5F.
            id[0] = (byte) (seconds & 0xFF);
            id[1] = (byte) (seconds >> 8 & 0xFF);
            id[2] = (byte) (seconds >> 16 & 0xFF);
            id[3] = (byte) (seconds >> 24 & 0xFF);
            byte[] hostHash = ComputeMd5(GetHostName());
            id[4] = hostHash[0];
            id[5] = hostHash[1];
            id[6] = hostHash[2];
            int processId = GetProcessId();
            id[7] = (byte) (processId & 0xFF);
            id[8] = (byte) (processId >> 8 & 0xFF);
            // Only the low 24 bits of the counter are kept; 0x01020304 stores 04, 03, 02.
            int counterValue = NextCounter();
            id[9] = (byte) (counterValue & 0xFF);
            id[10] = (byte) (counterValue >> 8 & 0xFF);
            id[11] = (byte) (counterValue >> 16 & 0xFF);
            byte[] hex = NameUtil.ToHex(id, false);
            string text = System.Text.Encoding.ASCII.GetString(hex);
            return text;
        }
        /// <summary>
        /// The value returned is a database name: the table's own database, or settings.Database
        /// when the table names none.
        /// </summary>
        public static string ResolveCollectionName(TableRef table, ConnectionSettings settings) {
            string database = table.GetDatabase() != null ? table.GetDatabase() : settings.Database;
            return database;
        }
        /// <summary>
        /// Lists the views in the given schema and reports whether one has the given name, ignoring
        /// case. Any exception from GetViews is swallowed and leaves the empty array, so the result
        /// is then false.
        /// </summary>
        public static bool HasIndexNamed(IDataSource dataSource, string schema, string name) {
            bool found = false;
            TableInfo[] views = new TableInfo[0];
            try
            {
                views = dataSource.GetViews(null, schema, null);
            }
            catch (System.Exception)
            {
            }

            TableInfo view;
            bool result;
            foreach (TableInfo item in views)
            {
                view = item;
                if (NameUtil.EqualsIgnoreCase(view.GetName(), name))
                {
                    found = true;
                    break;
                }
            }

            result = found;
            return result;
        }
        /// <summary>
        /// Increments and reads under one lock, so two callers cannot receive the same value. In
        /// the default unchecked context the int wraps past int.MaxValue without an exception.
        /// </summary>
        private static int NextCounter() {
            int value;
            lock(counterLock)
            {
                counter++;
                value = counter;
            }

            return value;
        }
        private static string GetHostName() {
            string hostName = System.Net.Dns.GetHostName();
            string result = hostName;
            return result;
        }
        private static int GetProcessId() {
            int processId = 0;
            processId = System.Diagnostics.Process.GetCurrentProcess().Id;
            int result = processId;
            return result;
        }
        /// <summary>
        /// Returns an empty array if hashing throws.
        /// </summary>
        private static byte[] ComputeMd5(string text) {
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            md5.Initialize();
            byte[] hash = new byte[0];
            try
            {
                hash = md5.ComputeHash(NameUtil.GetBytes(text));
            }
            catch (System.Exception)
            {
            }

            byte[] result = hash;
            return result;
        }
        /// <summary>
        /// Converts a value between type codes, and null comes back unchanged. Source code 6
        /// returns early for targets 6 and 16 and otherwise converts its ISO date text. Sources 1
        /// and 9 always return before the converter is called. Every other source goes through
        /// converter.Convert as text.
        /// </summary>
        public static object ConvertValue(ValueConverter converter, int sourceType, int targetType, object value) {
            string text;
            byte[] bytes;
            object result;
            if (null == value)
            {
                return value;
            }

            if (sourceType == 6)
            {
                if (targetType == 6)
                {
                    return BsonTimeConverter.ToLocalDateTime(value);
                }
                if (targetType == 16)
                {
                    return BsonTimeConverter.FormatIsoDate(value);
                }
                text = BsonTimeConverter.FormatIsoDate(value);
            }
            else
            {
                if (sourceType == 1)
                {
                    // ISO-8859-1 maps each character from U+0000 to U+00FF to one byte, so "AB"
                    // becomes bytes 41 42, and for target 16 the Base64 text "QUI=".
                    bytes = NameUtil.GetEncodedBytes((string) value, "ISO-8859-1");
                    if (targetType == 16)
                    {
                        return NameUtil.ToBase64(bytes);
                    }
                    return bytes;
                }
                if (sourceType == 9)
                {
                    // Returned as bytes whatever targetType is.
                    bytes = NameUtil.DecodeBytes((string) value);
                    return bytes;
                }
                // Strings pass through as they are; other values are first turned into text by the
                // converter.
                if (value is string)
                {
                    text = (string) value;
                }
                else
                {
                    text = converter.ToText(value);
                }
            }

            result = converter.Convert(text, targetType, 0xFF);
            return result;
        }
    }
    /// <summary>
    /// Reads values back out of a QueryNode tree by following PathNode paths.
    /// </summary>
    internal sealed class NodeValueHelpers
    {
        /// <summary>
        /// Writes the value for path into values[path.Index]. That value is the rendered
        /// extended-JSON text for a node whose Offset is 3 or 4, the node's Text for any other
        /// node, or null when no node matches. A null node returns before writing and leaves that
        /// slot as it was. The two flags are passed only to the formatter.
        /// </summary>
        internal static void FillValue(object[] values, QueryNode node, PathNode path, bool firstFlag, bool secondFlag) {
            QueryNode match;
            object value;
            ExtendedJsonFormatter formatter;
            if (null == node)
            {
                return;
            }

            match = FindMatchingNode(node, path);
            value = null;
            if (match != null)
            {
                if (match.Offset == 3 || match.Offset == 4)
                {
                    formatter = new ExtendedJsonFormatter(firstFlag, secondFlag);
                    formatter.Render(match);
                    value = formatter.GetResult();
                }
                else
                {
                    value = match.Text;
                }
            }

            values[path.Index] = value;
        }
        /// <summary>
        /// Follows path one level at a time through node.FindChild, using only the first child of
        /// each path step. At the leaf step the node matches if its Name equals the path's Value or
        /// if that Value is "$ROOT". Example: a path root to a to b, starting from the tree root,
        /// reaches child a, then a's child b, and returns b when its name is "b". The Value of a
        /// step that has children is never compared.
        /// </summary>
        internal static QueryNode FindMatchingNode(QueryNode node, PathNode path) {
            PathNode child;
            QueryNode result;
            // A missing node at any depth ends the walk with null.
            if (null == node)
            {
                result = null;
            }
            else
            {
                if (null == path.Children)
                {
                    if (path.Value.Equals(node.Name))
                    {
                        result = node;
                    }
                    else
                    {
                        if (path.Value.Equals("$ROOT"))
                        {
                            result = node;
                        }
                        else
                        {
                            result = null;
                        }
                    }
                }
                else
                {
                    child = path.Children.ItemAt(0);
                    result = FindMatchingNode(node.FindChild(child.Value), child);
                }
            }

            return result;
        }
    }
    /// <summary>
    /// Builds or extends a QueryNode tree so that each path leads to a node holding text and kind,
    /// the structure that FindMatchingNode later walks.
    /// </summary>
    internal sealed class TreeBuilder
    {
        /// <summary>
        /// Names node after path.Value when that value is set, and a leaf stores text and kind in
        /// Text and Offset. Otherwise each child path reuses a child node with the same name or
        /// adds a new one, then recurses, so repeated calls that share prefixes merge into one
        /// tree. A new child that has children gets Offset 4 when its first child's value is an
        /// integer and 3 otherwise, and reused nodes keep their Offset. Example: path x to items to
        /// 0 creates node items with Offset 4, and node 0 receives text and kind.
        /// </summary>
        public static void BuildNodes(PathNode path, QueryNode node, int kind, string text) {
            int index;
            PathNode child;
            QueryNode childNode;
            if (path.Value != null)
            {
                node.Name = path.Value;
            }

            if (path.IsLeaf)
            {
                node.Text = text;
                node.Offset = kind;
            }
            else
            {
                for (index = 0; index < path.Children.Size(); index++)
                {
                    child = path.Children.ItemAt(index);
                    childNode = node.FindChild(child.Value);
                    if (childNode == null)
                    {
                        childNode = new QueryNode();
                        childNode.Name = child.Value;
                        if (child.Children != null && child.Children.Size() > 0)
                        {
                            if (PathNode.IsInteger(child.Children.ItemAt(0).Value))
                            {
                                childNode.Offset = 4;
                            }
                            else
                            {
                                childNode.Offset = 3;
                            }
                        }
                        node.Children.Add(childNode);
                    }
                    BuildNodes(child, childNode, kind, text);
                }
            }
        }
    }
}
