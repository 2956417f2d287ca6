/*
 * Turns parsed SQL-style statements (selects, inserts, updates, upserts, deletes, create/drop
 * table and named procedure calls) into query plans that run MongoDB commands and return result
 * cursors. TranslatorFactory, FilteredTranslatorFactory and TableTranslatorFactory pick a plan
 * from the statement's runtime type and the connection settings; TableTranslatorFactory first
 * rewrites a cached statement and then hands it to one of the other two. Most plans in this file
 * apply the statement to a command builder, copy the builder's two byte blocks into a FindRequest2
 * on the command collection, read one reply through a CursorFetcher and close it. ResultInfoWriter
 * records per-row outcomes in a "LastResultInfo" temp table, matching server write errors to input
 * rows by their position.
 */
namespace ApiScript.Translation {
    /// <summary>
    /// Plan for an update statement that has no select clause (see TranslatorFactory.Create). It
    /// sends a single update or findAndModify command and reports how many documents changed as
    /// that many empty result rows.
    /// </summary>
    internal sealed class RowInsertTranslator : QueryPlanBase
    {
        /// <summary>
        /// Starts with no columns and no rows; BuildResult adds one empty row per affected
        /// document, so the caller learns the count from the row count.
        /// </summary>
        private readonly ResultBatch resultBatch = new ResultBatch(new ColumnDefinition[0]);
        public RowInsertTranslator(DatabaseSession session, MongoConnection mongoConnection, FindRequest request, ParameterList parameters) : base(session, mongoConnection, request, parameters)
        {
        }
        protected internal override CommandResult BuildResult()
        {
            // The UpdateScheme setting picks the command. The update path gets an empty row array,
            // so the values come from the statement applied below, and the upsert flag comes from
            // settings.
            bool flag = !(settings.UpdateScheme == UpdateSchemeKind.FindAndModify);
            if (!flag)
            {
                commandBuilder = new FindAndModifyOperation(connection, settings);
            }
            else
            {
                commandBuilder = new UpdateOperation(connection, settings, new BatchItem[0], settings.Upsert);
            }
            // The statement is applied before the request and response bytes are read, so both
            // byte blocks describe this statement.
            commandBuilder.ApplyContext(this.requestMessage);
            // The command is sent as a query on the command collection; a limit of -1 asks the
            // server for a single reply document and no open cursor.
            FindRequest2 request = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
            request.LimitValue = -1;
            request.Query = commandBuilder.GetRequestBytes();
            // The Sort slot of the request carries the builder's second byte block, not a sort
            // specification.
            request.Sort = commandBuilder.GetResponseBytes();
            CursorFactory factory = null;
            flag = !(settings.UpdateScheme == UpdateSchemeKind.FindAndModify);
            if (!flag)
            {
                // A findAndModify reply keeps its affected count under lastErrorObject.n, so the
                // reader maps column 0 to "ok" and column 1 to that path. The key and alias arrays
                // hold the same paths, so each column keeps its source name.
                ConnectionSettings currentSettings = settings;
                string[] paths = new string[2];
                paths[0] = "ok";
                paths[1] = "lastErrorObject.n";
                string[] keys = paths;
                paths = new string[2];
                paths[0] = "ok";
                paths[1] = "lastErrorObject.n";
                factory = new PooledCursorFactory(currentSettings, FieldPathNode.ParsePaths(keys, paths));
            }
            else
            {
                // An update reply is read with the shared CountResultFields layout; the code below
                // still takes column 0 as the ok flag and column 1 as the count.
                factory = new PooledCursorFactory(settings, FieldPathNode.ParsePaths(CollectionSchemaBase.CountResultFields, CollectionSchemaBase.CountResultFields));
            }
            CursorFetcher fetcher = new CursorFetcher(this.commandSession, request, factory);
            // Only the first reply document is read; a command returns one.
            fetcher.MoveNext();
            int status = 0;
            // The ok flag may arrive as an int or a double. A double is folded to 0 or 1: 0.0
            // gives status 0 and any other value, such as 1.0, gives status 1. An int is used as
            // it is.
            flag = !(fetcher.GetValue(0) is int);
            if (!flag)
            {
                status = (int)fetcher.GetValue(0);
            }
            else
            {
                double okValue = (double)fetcher.GetValue(0);
                flag = !(okValue == 0d);
                if (!flag)
                {
                    status = 0;
                }
                else
                {
                    status = 1;
                }
            }
            // Column 1 is cast straight to int, so the count must be boxed as an int here.
            int affected = (int)fetcher.GetValue(1);
            // Rows are added only when status is exactly 1. For example ok=1.0 and n=3 adds three
            // empty rows, while ok=0 adds none and the result is empty.
            flag = !(1 == status);
            if (!flag)
            {
                for (int index = 0; index < affected; index++)
                {
                    resultBatch.Segments.Add(BatchItemFactory.Create());
                }
            }
            // The fetcher is closed before returning because the result is built from the local
            // batch, not from the server cursor.
            fetcher.Close();
            CommandResult result = new ResultCursor(resultBatch);
            CommandResult returned = result;
            return returned;
        }
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Plan for write statements whose values come from a select over a temp table: update with
    /// select, insert with select when the Upsert setting is on, and upsert statements. Each
    /// selected row becomes part of one update command, and each row gets an outcome in
    /// LastResultInfo.
    /// </summary>
    internal sealed class UpsertTranslator : QueryPlanBase
    {
        /// <summary>
        /// Taken from the connection cast to DataSession, so the constructor needs a DataSession
        /// connection.
        /// </summary>
        private readonly TempTableStore tempTables;
        private readonly ResultBatch resultBatch = new ResultBatch(new ColumnDefinition[0]);
        public UpsertTranslator(DatabaseSession session, MongoConnection mongoConnection, FindRequest request) : base(session, mongoConnection, request, new ParameterList())
        {
            tempTables = ((DataSession)connection).GetTempTables();
        }
        protected internal override CommandResult BuildResult()
        {
            // The previous LastResultInfo table is dropped first, so after this call it holds only
            // the outcomes of this statement.
            tempTables.Drop("LastResultInfo");
            QueryShape table = null;
            // The three statement types each expose a select; the table it reads is looked up
            // here. Any other type falls to the CommandMessage cast.
            bool flag = !(this.requestMessage is UpdateStatement);
            if (!flag)
            {
                table = ((UpdateStatement)this.requestMessage).GetSelect().GetTable();
            }
            else
            {
                flag = !(this.requestMessage is UpsertStatement);
                if (!flag)
                {
                    table = ((UpsertStatement)this.requestMessage).GetSelect().GetTable();
                }
                else
                {
                    table = ((CommandMessage)this.requestMessage).GetSelect().GetTable();
                }
            }
            // The rows to write are the current contents of the temp table named by the select, so
            // that table must be filled before this plan runs.
            BatchItem[] rows = tempTables.GetRows(table.GetName());
            // An upsert statement always upserts; update and insert-with-select follow the Upsert
            // setting.
            flag = !(this.requestMessage is UpsertStatement);
            if (!flag)
            {
                commandBuilder = new UpdateOperation(connection, settings, rows, true);
            }
            else
            {
                commandBuilder = new UpdateOperation(connection, settings, rows, settings.Upsert);
            }
            commandBuilder.ApplyContext(this.requestMessage);
            FindRequest2 request = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
            request.LimitValue = -1;
            request.Query = commandBuilder.GetRequestBytes();
            request.Sort = commandBuilder.GetResponseBytes();
            CursorFactory factory = new PooledCursorFactory(settings, FieldPathNode.ParsePaths(CollectionSchemaBase.CountResultFields, CollectionSchemaBase.CountResultFields));
            CursorFetcher fetcher = new CursorFetcher(this.commandSession, request, factory);
            // The reply is read once and closed without being inspected, so server-side write
            // errors are not picked up here.
            fetcher.MoveNext();
            fetcher.Close();
            // An empty error list is passed, so every row is recorded as Success "true" with
            // AffectedRows "1".
            ResultInfoWriter.WriteUpdateResult(tempTables, rows, new ChunkList<BatchItem>());
            // The result is an empty batch; callers read outcomes from LastResultInfo instead.
            CommandResult result = new ResultCursor(resultBatch);
            CommandResult returned = result;
            return returned;
        }
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Plan for DROP TABLE: it sends one drop command built from the statement, reads and closes
    /// the reply without checking it, and returns an empty result.
    /// </summary>
    internal sealed class SimpleQueryTranslator : QueryPlanBase
    {
        private readonly ResultBatch resultBatch = new ResultBatch(new ColumnDefinition[0]);
        public SimpleQueryTranslator(DatabaseSession session, MongoConnection mongoConnection, FindRequest request) : base(session, mongoConnection, request, new ParameterList())
        {
        }
        protected internal override CommandResult BuildResult()
        {
            commandBuilder = new DropOperation(connection, settings);
            commandBuilder.ApplyContext(this.requestMessage);
            FindRequest2 request = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
            request.LimitValue = -1;
            request.Query = commandBuilder.GetRequestBytes();
            request.Sort = commandBuilder.GetResponseBytes();
            CursorFactory factory = new PooledCursorFactory(settings, FieldPathNode.ParsePaths(CollectionSchemaBase.CountResultFields, CollectionSchemaBase.CountResultFields));
            CursorFetcher fetcher = new CursorFetcher(this.commandSession, request, factory);
            fetcher.MoveNext();
            fetcher.Close();
            CommandResult result = new ResultCursor(this.resultBatch);
            CommandResult returned = result;
            return returned;
        }
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Plan for CREATE TABLE. If the collection already exists it either returns an empty result
    /// (IF NOT EXISTS) or throws. Otherwise it creates the collection, either with a
    /// createCollections command or by inserting an all-null document and then running a delete
    /// with no filter on the same table.
    /// </summary>
    internal sealed class CreateTableTranslator : QueryPlanBase
    {
        public CreateTableTranslator(DatabaseSession session, MongoConnection mongoConnection, FindRequest request) : base(session, mongoConnection, request, new ParameterList())
        {
        }
        protected internal override CommandResult BuildResult()
        {
            CreateTableStatement statement = (CreateTableStatement)this.requestMessage;
            CollectionInfo existing = null;
            // A ServerVersionException from the lookup is swallowed; existing stays null and the
            // table is treated as missing.
            try
            {
                existing = CursorFactory2.FindCollection(connection, null, collectionName, sourceSession.GetName(), false, false);
            }
            catch (ServerVersionException)
            {
            }
            CommandResult result;
            // When the collection exists, IF NOT EXISTS turns the statement into a no-op with an
            // empty result; without it the statement fails with the existing collection's name in
            // the message.
            bool flag = existing == null;
            if (!flag)
            {
                flag = !statement.HasIfNotExists();
                if (!flag)
                {
                    result = EmptyResult;
                }
                else
                {
                    string message = "The table [{0}] already exists.";
                    object[] args = new object[1];
                    args[0] = existing.GetName();
                    throw CommandException.Create(null, message, args);
                }
            }
            else
            {
                // The insert builder and the request below are shared by both creation steps in
                // the else branch; the createCollections branch does not use them.
                commandBuilder = new InsertCommand(connection, settings, new BatchItem[0], new PathBuilder());
                string generateMode = this.commandSession.GetParentConnection().GetProperty("GenerateSchemaFiles");
                FindRequest2 request = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
                CursorFactory factory = new PooledCursorFactory(settings, FieldPathNode.ParsePaths(CollectionSchemaBase.CountResultFields, CollectionSchemaBase.CountResultFields));
                // The createCollections command is used only when GenerateSchemaFiles equals
                // "never" (ignoring case) and the server is version 5.0 or newer. Any other mode,
                // or an older server, goes through insert-then-delete.
                flag = !StringHelper.EqualsIgnoreCase(generateMode, "never") || this.commandSession.GetServerInfo().CompareTo(ServerVersion.Version5_0) < 0;
                if (!flag)
                {
                    CreateCollection(collectionName, sourceSession, statement.GetColumns());
                }
                else
                {
                    // Builds an insert that sets every declared column to a null literal.
                    // Inserting this document brings the collection into existence.
                    CommandMessage insert = new CommandMessage((CommandContext) null);
                    DocumentList<Document> values = new DocumentList<Document>();
                    ElementEnumerator<global::ColumnDefinition> columns = statement.GetColumns().Enumerate();
                    try
                    {
                        while (columns.MoveNext())
                        {
                            global::ColumnDefinition column = columns.Current;
                            Document value = new ColumnReference(column.Name, new LiteralExpression(TypedValue.CreateNull()));
                            values.Add(value);
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed even if building a column throws.
                        flag = columns == null;

                        if (!flag)
                        {
                            ((System.IDisposable) columns).Dispose();
                        }
                    }
                    insert.SetColumns(values);
                    insert.SetTable(sourceSession);
                    commandBuilder.ApplyContext(insert);
                    // The same request object is used for the insert and then the delete, with its
                    // query and second byte block replaced in between; the limit set here applies
                    // to both.
                    request.LimitValue = -1;
                    request.Query = commandBuilder.GetRequestBytes();
                    request.Sort = commandBuilder.GetResponseBytes();
                    CursorFetcher insertFetcher = new CursorFetcher(this.commandSession, request, factory);
                    insertFetcher.MoveNext();
                    insertFetcher.Close();
                    // A new builder is needed for the delete. It is applied to a QueryBuilder that
                    // has only its table set, so no filter is placed on the delete.
                    commandBuilder = new DeleteCommand(connection, settings, new BatchItem[0]);
                    QueryBuilder delete = new QueryBuilder((CommandContext) null);
                    delete.SetTable(sourceSession);
                    commandBuilder.ApplyContext(delete);
                    request.Query = commandBuilder.GetRequestBytes();
                    request.Sort = commandBuilder.GetResponseBytes();
                    CursorFetcher deleteFetcher = new CursorFetcher(this.commandSession, request, factory);
                    deleteFetcher.MoveNext();
                    deleteFetcher.Close();
                }
                // Both creation paths end with the shared empty result.
                result = EmptyResult;
            }
            return result;
        }
        /// <summary>
        /// Sends the "createCollections" command through a CommandClient, with the collection name,
        /// the source table's name and the declared column list as its three arguments, in that
        /// order.
        /// </summary>
        private void CreateCollection(string name, QueryShape table, DocumentList<global::ColumnDefinition> columns)
        {
            CommandClient client = new CommandClient(this.commandSession);
            string command = "createCollections";
            object[] arguments = new object[3];
            arguments[0] = name;
            arguments[1] = table.GetName();
            arguments[2] = columns;
            client.SendCommand(command, arguments);
        }
        /// <summary>
        /// One shared empty cursor is returned for every CREATE TABLE that does no reads.
        /// </summary>
        private static readonly CommandResult EmptyResult = new EmptyCursor();
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Plan for the AddDocument procedure: it sends an insert built from the call as a raw command
    /// and turns a writeErrors entry in the reply into an exception. If there is none, it returns
    /// one row with success = "true".
    /// </summary>
    internal sealed class AddDocumentTranslator : QueryPlanBase
    {
        public AddDocumentTranslator(DatabaseSession session, MongoConnection mongoConnection, FindRequest request, ParameterList parameters) : base(session, mongoConnection, request, parameters)
        {
        }
        protected internal override CommandResult BuildResult()
        {
            commandBuilder = new InsertOperation(connection, base.settings);
            commandBuilder.ApplyContext(this.requestMessage);
            BsonDocumentWriter writer = new CommandClient(this.commandSession).SendRawCommand(collectionName, commandBuilder);
            // The writeErrors array is looked for inside the first element of the reply document;
            // if it is absent the insert counts as successful.
            BsonNode writeErrors = writer.GetDocument().GetElement(0).FindChildByName("writeErrors");
            bool noErrors = writeErrors == null;
            object[] args;
            if (!noErrors)
            {
                // Only the first write error is reported; RequireNotNull makes sure the array has
                // an entry before its fields are read.
                SharedHelpers.RequireNotNull<BsonNode>(writeErrors.GetChildAt(0), "writeErrors");
                string message = "Error code: [{0}] - \"{1}\".";
                args = new object[2];
                // The code and the child whose name is empty are turned into strings with
                // string.Concat, so a missing value gives an empty string instead of failing.
                args[0] = string.Concat(writeErrors.GetChildAt(0).FindChildByName("code").Value);
                args[1] = string.Concat(writeErrors.GetChildAt(0).FindChildByName("").Value);
                throw ErrorMessages.CreateException(null, message, args);
            }
            // On success the result is one row with a single "success" column set to the string
            // "true".
            BatchItem item = BatchItemFactory.Create();
            item.SetValue("success", "true");
            ColumnDefinition[] columns = new ColumnDefinition[1];
            columns[0] = SuccessColumn;
            ResultBatch batch = new ResultBatch(columns);
            batch.Segments.Add(item);
            CommandResult result = new ResultCursor(batch);
            CommandResult returned = result;
            return returned;
        }
        private static ColumnDefinition SuccessColumn = new ColumnDefinition("success", "success", 16, 24);
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Plan for the GetDocument procedure. Argument 0 is the collection name, argument 1 a filter
    /// and argument 2 a projection, with "{}" used when either of the last two has no value. It
    /// builds a find command and returns whatever NestedSourcePlan produces for it.
    /// </summary>
    internal sealed class GetDocumentTranslator : QueryPlanBase
    {
        public GetDocumentTranslator(DatabaseSession session, MongoConnection mongoConnection, FindRequest request, ParameterList parameters) : base(session, mongoConnection, request, parameters)
        {
        }
        protected internal override CommandResult BuildResult()
        {
            ChunkList<string> collections = new ChunkList<string>();
            LiteralExpression collectionArg = this.requestMessage.GetArguments().Get(0);
            // A missing collection name becomes an empty string, so the find still runs but names
            // an empty collection.
            collections.Add(collectionArg.GetValue().AsString(""));
            LiteralExpression filterArg = this.requestMessage.GetArguments().Get(1);
            LiteralExpression projectionArg = this.requestMessage.GetArguments().Get(2);
            ParsedCommand command = new FindCommand(collections, filterArg.GetValue().AsString("{}"), projectionArg.GetValue().AsString("{}"));
            QueryPlanBase plan = new NestedSourcePlan(connection, this.commandSession, command);
            CommandResult result = plan.BuildResult();
            return result;
        }
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Plan for the SearchDocument procedure. It builds the query SELECT DOCUMENT(*) FROM
    /// &lt;argument 0&gt; WHERE _id = &lt;argument 1&gt; and returns the result of running it
    /// through ConditionalPlan.
    /// </summary>
    internal sealed class SearchDocumentTranslator : QueryPlanBase
    {
        public SearchDocumentTranslator(DatabaseSession session, MongoConnection mongoConnection, FindRequest request, ParameterList parameters) : base(session, mongoConnection, request, parameters)
        {
        }
        protected internal override CommandResult BuildResult()
        {
            QueryState query = new QueryState((CommandContext) null);
            LiteralExpression collectionArg = this.requestMessage.GetArguments().Get(0);
            string name = collectionArg.GetValue().AsString("");
            // The collection argument is parsed as a table name and resolved, so a qualified name
            // sets both schema and table.
            query.SetTable(QueryShape.Parse(name).Resolve());
            DocumentList<Expression> items = new DocumentList<Expression>();
            items.Add(new WildcardExpression());
            GroupExpression document = new GroupExpression("DOCUMENT", "DOCUMENT", items);
            DocumentList<Document> columns = new DocumentList<Document>();
            columns.Add(document);
            query.SetColumns(columns);
            LiteralExpression idArg = this.requestMessage.GetArguments().Get(1);
            // The id argument is used as given as the right operand, so its literal type must
            // match the stored _id type for a match.
            Expression2 filter = new BinaryExpression(new ColumnReference("_id"), ExpressionOperator.Equal, idArg);
            query.SetWhere(filter);
            QueryPlanBase plan = new ConditionalPlan(connection, this.commandSession, query);
            CommandResult result = plan.BuildResult();
            return result;
        }
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Select plan that reads a collection with a find command and maps each selected column, by
    /// name and alias, to its position in the returned rows. TranslatorFactory chooses it for plain
    /// selects when the collection is found by name, the find API is enabled or the minimum server
    /// version is 5.1 or newer.
    /// </summary>
    internal sealed class ColumnSelectTranslator : QueryPlanBase
    {
        public ColumnSelectTranslator(DatabaseSession session, MongoConnection mongoConnection, FindRequest request, ParameterList parameters) : base(session, mongoConnection, request, parameters)
        {
        }
        protected internal override CommandResult BuildResult()
        {
            commandBuilder = new FindOperation(connection, settings);
            commandBuilder.ApplyContext(this.requestMessage);
            // The schema generator gives the result column definitions for this collection and
            // statement; the nodes built below must line up with them by index.
            resultBuilder = new DirectSchemaGenerator(connection, this.commandSession, connection.GetCatalog());
            ColumnDefinition[] columns = resultBuilder.ReadResultColumns(collectionName, this.requestMessage);
            FieldPathNode[] nodes = new FieldPathNode[this.requestMessage.GetColumns().Size()];
            for (int index = 0; index < this.requestMessage.GetColumns().Size(); index++)
            {
                Document column = this.requestMessage.GetColumns().Get(index);
                // Each column name is parsed as a path split on commas and the first character of
                // PeriodsSeparator, and keeps its alias. For example, with "." as separator, a.b
                // aliased x becomes a two-level node reported as x.
                FieldPathNode node = FieldPathNode.ParseNodes(new string[]{column.GetName()}, new string[]{column.GetAlias()}, ",", settings.PeriodsSeparator[0]);
                // The index records the column's position in the select list so the enumerator can
                // put each value in the right slot.
                node.index = index;
                nodes[index] = node;
            }
            // The find bytes are sent directly as a query on the command collection; the reply is
            // read through a CursorReplyReader and mapped by the nodes into rows. OffsetCursor
            // starts at offset 0.
            CommandResult result = new OffsetCursor(columns, new ResultEnumerator(new CursorReplyReader(this.commandSession, new CommandClient(this.commandSession).SendQueryBytes(collectionName, ProtocolConstants.CommandCollection, 0, -1, commandBuilder.GetRequestBytes(), commandBuilder.GetResponseBytes())), nodes), 0, settings);
            CommandResult returned = result;
            return returned;
        }
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Plan for the CreateSchema procedure. It reads the table's column definitions and writes them
    /// as an XML script file describing the table, its columns and their BSON paths; the caller
    /// always gets an empty result.
    /// </summary>
    internal sealed class CreateSchemaTranslator : QueryPlanBase
    {
        private string schemaName = null;
        private string tableName = "";
        private string fileName = "";
        private string tableType = "UNKNOWN";
        public CreateSchemaTranslator(DatabaseSession session, MongoConnection mongoConnection, FindRequest request, ParameterList parameters) : base(session, mongoConnection, request, parameters)
        {
            // All four arguments are read in the constructor, in this order: schema, table, file
            // name and table type. A missing value becomes an empty string.
            schemaName = this.requestMessage.GetArguments().Get(0).GetValue().AsString("");
            this.tableName = this.requestMessage.GetArguments().Get(1).GetValue().AsString("");
            fileName = this.requestMessage.GetArguments().Get(2).GetValue().AsString("");
            this.tableType = this.requestMessage.GetArguments().Get(3).GetValue().AsString("");
        }
        protected internal override CommandResult BuildResult()
        {
            WriteSchemaFile();
            CommandResult result = new EmptyCursor();
            return result;
        }
        private void WriteSchemaFile()
        {
            // On a DataSession connection the CreateSchema feature must be available before
            // anything is written.
            bool flag = !(connection is DataSession);
            if (!flag)
            {
                ((DataSession)connection).RequireFeature(FeatureKind.CreateSchema, "CreateSchema");
            }
            // An empty or null schema falls back to the connection's database name.
            flag = !StringHelper.IsNullOrEmpty(schemaName);
            if (!flag)
            {
                schemaName = base.settings.Database;
            }
            // The directory is the part of the file name before the last separator; the target
            // path is that directory, the separator and the file-name part again.
            string separator = StringHelper.GetSeparator(fileName);
            int position = fileName.LastIndexOf(separator);
            string directory = StringUtility.Substring(fileName, 0, position);
            string path = directory + separator + StringHelper.GetFileName(fileName);
            flag = !StringHelper.IsWritablePath(path);
            if (!flag)
            {
            }
            else
            {
                // System collections get no schema file; the method returns without writing.
                CollectionKind kind = SharedHelpers.ParseCollectionKind(this.tableType);
                flag = !(kind == CollectionKind.System);
                if (!flag)
                {
                    return;
                }
                // The generator depends on the table type: views and, when UseFindApi is on,
                // ordinary tables use ViewAwareSchemaProvider; child tables use
                // ColumnSchemaProvider; other tables use SampleSchemaGenerator.
                flag = !(kind == CollectionKind.View);
                CollectionSchemaBase generator;
                if (!flag)
                {
                    generator = new ViewAwareSchemaProvider(this.commandSession, connection.GetCatalog());
                }
                else
                {
                    flag = !(kind == CollectionKind.ChildTable);
                    if (!flag)
                    {
                        generator = new ColumnSchemaProvider(this.commandSession, connection.GetCatalog());
                    }
                    else
                    {
                        flag = !base.settings.UseFindApi;
                        if (!flag)
                        {
                            generator = new ViewAwareSchemaProvider(this.commandSession, connection.GetCatalog());
                        }
                        else
                        {
                            generator = new SampleSchemaGenerator(this.commandSession, connection.GetCatalog());
                        }
                    }
                }
                // The columns come from the chosen generator, read for the schema and table
                // arguments.
                ColumnDefinition[] columns = generator.ReadSampleColumns(schemaName, this.tableName);
                PathBuilder script = new PathBuilder();
                script.Append("<api:script xmlns:api=\"http://schema.example/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://schema.example/ns?v1\">\n\n");
                // tabletype is "VIEW" only when the type argument equals "View" ignoring case, and
                // "TABLE" otherwise; the raw argument is kept in NativeTableType.
                string tableKind = StringHelper.EqualsIgnoreCase(this.tableType, "View") ? "VIEW" : "TABLE";
                script.Append("  <api:info title=\"" + this.tableName + "\" desc=\"" + GeneratorDescription + "\" other:tabletype=\"" + tableKind + "\"").Append(" other:NativeTableType=\"" + this.tableType + "\"").Append(" other:schema=\"" + schemaName + "\">\n");
                script.Append("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
                ColumnDefinition[] definitions = columns;
                for (int index = 0; index < definitions.Length; index++)
                {
                    ColumnDefinition column = definitions[index];
                    PathBuilder attribute = new PathBuilder();
                    string name = column.GetName();
                    // A name with a period is parsed as a path and rebuilt with AttrNameDelimiter,
                    // so nested fields get the delimiter the connection uses for attribute names.
                    flag = name.IndexOf("."[0]) <= -1;
                    if (!flag)
                    {
                        FieldPathNode node = FieldPathNode.ParseNodes(new string[]{name}, new string[]{name}, ",", "."[0]);
                        name = FieldPathNode.BuildPath(node, base.settings.AttrNameDelimiter);
                    }
                    // The name is XML-escaped before it goes into the attribute; the XSD type is
                    // mapped from the column's data type.
                    attribute.Append("    <attr name=\"" + StringHelper.EscapeXml(name, false, true) + "\" xs:type=\"" + SchemaLoader.GetXsdType(column.GetDataType()) + "\"");
                    flag = !column.IsKey();
                    if (!flag)
                    {
                        attribute.Append(" key = \"true\"");
                    }
                    // Size, precision and scale are written only when positive, so zero or
                    // negative values leave the attribute out.
                    flag = column.GetColumnSize() <= 0;
                    if (!flag)
                    {
                        attribute.Append(" columnsize = \"" + column.GetColumnSize() + "\"");
                    }
                    flag = column.GetPrecision() <= 0;
                    if (!flag)
                    {
                        attribute.Append(" precision = \"" + column.GetPrecision() + "\"");
                    }
                    flag = column.GetScale() <= 0;
                    if (!flag)
                    {
                        attribute.Append(" scale = \"" + column.GetScale() + "\"");
                    }
                    // readonly and isNullable are always written, as "true" or "false".
                    flag = !column.IsReadOnly();
                    if (!flag)
                    {
                        attribute.Append(" readonly = \"true\"");
                    }
                    else
                    {
                        attribute.Append(" readonly = \"false\"");
                    }
                    flag = !column.IsNullable();
                    if (!flag)
                    {
                        attribute.Append(" isNullable = \"true\"");
                    }
                    else
                    {
                        attribute.Append(" isNullable = \"false\"");
                    }
                    flag = StringHelper.IsNullOrEmpty(column.GetNativeType());
                    if (!flag)
                    {
                        attribute.Append(" other:datasourcedatatype = \"" + column.GetNativeType() + "\"");
                    }
                    // Child tables skip the bsonpath attribute for the four built-in columns
                    // (parent, index, parent id and id), which have no document path of their own.
                    flag = !(kind == CollectionKind.ChildTable);
                    if (!flag)
                    {
                        flag = !StringHelper.EqualsIgnoreCase(base.settings.BuiltInParentColumn, column.GetName()) && !StringHelper.EqualsIgnoreCase(base.settings.BuiltInIndexColumn, column.GetName()) && !StringHelper.EqualsIgnoreCase(base.settings.ParentIdColumn, column.GetName()) && !StringHelper.EqualsIgnoreCase(base.settings.IdColumn, column.GetName());
                        if (flag)
                        {
                            // The path is the column's other:bsonpath attribute when present,
                            // otherwise its original name. For example, a column address.city with
                            // no attribute gets other:bsonpath = "$.address.city", even though its
                            // attr name was rebuilt with the delimiter.
                            flag = column.GetAttribute("other:bsonpath") == null;
                            if (!flag)
                            {
                                attribute.Append(" other:bsonpath = \"$." + column.GetAttribute("other:bsonpath") + "\"");
                            }
                            else
                            {
                                attribute.Append(" other:bsonpath = \"$." + column.GetName() + "\"");
                            }
                        }
                    }
                    else
                    {
                        // Tables other than child tables give every column a bsonpath, built the
                        // same way.
                        flag = column.GetAttribute("other:bsonpath") == null;
                        if (!flag)
                        {
                            attribute.Append(" other:bsonpath = \"$." + column.GetAttribute("other:bsonpath") + "\"");
                        }
                        else
                        {
                            attribute.Append(" other:bsonpath = \"$." + column.GetName() + "\"");
                        }
                    }
                    // A null description leaves the desc attribute out.
                    flag = column.GetDescription() == null;
                    if (!flag)
                    {
                        attribute.Append(" desc=\"" + column.GetDescription() + "\"");
                    }
                    attribute.Append("/>\n");
                    script.Append(attribute.ToString());
                }
                script.Append("  </api:info>\n\n");
                // The closing set elements record the collection and schema, so the script reads
                // the same table it describes.
                script.Append("  <api:set attr=\"collection\" value=\"" + this.tableName + "\"/>\n");
                script.Append("  <api:set attr=\"schema\" value=\"" + schemaName + "\"/>\n");
                script.Append("</api:script>");
                try
                {
                    // A failed write is logged and not thrown, so the procedure still returns an
                    // empty result.
                    FileStore.Write(StorageKind.Local, script.ToString(), path, 2);
                }
                catch (System.Exception exception)
                {
                    this.commandSession.Log(StringHelper.DescribeException(exception), 0);
                }
            }
        }
        /// <summary>
        /// Text placed in the desc attribute of the info element.
        /// </summary>
        private static readonly string GeneratorDescription = "This rsd file is generated by MongoDB24.0.9175.0";
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Static helpers that match server write errors to input rows by their zero-based position,
    /// then either store per-row outcomes in the LastResultInfo temp table or turn them into
    /// per-row results and exceptions. CollectErrors fills the error list that the other helpers
    /// read.
    /// </summary>
    internal sealed class ResultInfoWriter
    {
        /// <summary>
        /// The private constructor stops the helper class from being created.
        /// </summary>
        private ResultInfoWriter()
        {
        }
        /// <summary>
        /// Appends one LastResultInfo row per input row with Success, AffectedRows, the error
        /// fields on failure, and the row's _id.
        /// </summary>
        public static void WriteUpdateResult(TempTableStore tempTables, BatchItem[] rows, ChunkList<BatchItem> errors)
        {
            // When LastResultInfo does not exist yet, the store is given a single _id column
            // before rows are added.
            bool flag = tempTables.Exists("LastResultInfo");
            if (!flag)
            {
                ColumnDefinition idColumn = new ColumnDefinition("_id", 16, 2000);
                TempTableStore store = tempTables;
                ColumnDefinition[] columns = new ColumnDefinition[1];
                columns[0] = idColumn;
                store.SetColumns(columns);
            }
            // For each row position i, the errors are searched in order for the first one whose
            // IndexField equals i written in decimal, for example row 2 matches an error with
            // index "2". This costs rows times errors comparisons.
            for (int index = 0; index < rows.Length; index++)
            {
                BatchItem error = null;
                NodeEnumerator<BatchItem> enumerator = errors.Enumerate();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        BatchItem candidate = enumerator.Current;
                        string errorIndex = candidate.GetValue(ResultCursor.IndexField);
                        flag = !StringHelper.EqualsIgnoreCase(string.Concat(index), errorIndex);
                        if (!flag)
                        {
                            error = candidate;
                            break;
                        }
                    }
                }
                finally
                {
                    flag = enumerator == null;

                    if (!flag)
                    {
                        ((System.IDisposable) enumerator).Dispose();
                    }
                }
                // A matched error marks the row as failed with zero affected rows and copies the
                // error code and message; otherwise the row succeeded with one affected row.
                BatchItem info = BatchItemFactory.Create();
                flag = error == null;
                if (!flag)
                {
                    info.SetValue("Success", "false");
                    info.SetValue("AffectedRows", "0");
                    info.SetValue("ErrorStatusCode", error.GetValue(ResultCursor.CodeField));
                    info.SetValue("ErrorDescription", error.GetValue(ResultCursor.ErrorMessageField));
                }
                else
                {
                    info.SetValue("Success", "true");
                    info.SetValue("AffectedRows", "1");
                }
                // The _id is copied from the input row, so outcomes can be joined back to the
                // written documents.
                info.SetValue("_id", rows[index].GetValue("_id"));
                tempTables.AddRow("LastResultInfo", info);
            }
        }
        /// <summary>
        /// Same matching as WriteUpdateResult, but it creates a fixed six-column LastResultInfo
        /// table and inserts positional values.
        /// </summary>
        public static void WriteDetailedResult(TempTableStore tempTables, BatchItem[] rows, ChunkList<BatchItem> errors)
        {
            // The table reference is resolved once and reused for every insert below.
            QueryShape table = QueryShape.Parse("LastResultInfo").Resolve();
            bool flag = tempTables.Exists("LastResultInfo");
            if (!flag)
            {
                ColumnDefinition idColumn = new ColumnDefinition("_id", 16, 2000);
                ColumnDefinition successColumn = new ColumnDefinition("Success", 16, 2000);
                ColumnDefinition affectedColumn = new ColumnDefinition("AffectedRows", 11, 4);
                ColumnDefinition statusColumn = new ColumnDefinition("ErrorStatusCode", 16, 2000);
                ColumnDefinition descriptionColumn = new ColumnDefinition("ErrorDescription", 16, 2000);
                ColumnDefinition messageColumn = new ColumnDefinition("ErrorMessage", 16, 2000);
                TempTableStore store = tempTables;
                string name = "LastResultInfo";
                // The order of these columns is the order the values list must follow: _id,
                // Success, AffectedRows, ErrorStatusCode, ErrorDescription, ErrorMessage.
                ColumnDefinition[] columns = new ColumnDefinition[6];
                columns[0] = idColumn;
                columns[1] = successColumn;
                columns[2] = affectedColumn;
                columns[3] = statusColumn;
                columns[4] = descriptionColumn;
                columns[5] = messageColumn;
                store.CreateTable(name, columns);
            }
            for (int index = 0; index < rows.Length; index++)
            {
                BatchItem error = null;
                NodeEnumerator<BatchItem> enumerator = errors.Enumerate();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        BatchItem candidate = enumerator.Current;
                        string errorIndex = candidate.GetValue(ResultCursor.IndexField);
                        flag = !StringHelper.EqualsIgnoreCase(string.Concat(index), errorIndex);
                        if (!flag)
                        {
                            error = candidate;
                            break;
                        }
                    }
                }
                finally
                {
                    flag = enumerator == null;

                    if (!flag)
                    {
                        ((System.IDisposable) enumerator).Dispose();
                    }
                }
                ValueList values = new ValueList();
                values.Add(rows[index].GetValue("_id"));
                flag = error == null;
                if (!flag)
                {
                    // On failure the server's errmsg fills both ErrorDescription and ErrorMessage.
                    values.Add("false");
                    values.Add("0");
                    values.Add(error.GetValue(ResultCursor.CodeField));
                    values.Add(error.GetValue(ResultCursor.ErrorMessageField));
                    values.Add(error.GetValue(ResultCursor.ErrorMessageField));
                }
                else
                {
                    // On success the three error columns are null, which keeps the value count at
                    // six.
                    values.Add("true");
                    values.Add("1");
                    values.Add(null);
                    values.Add(null);
                    values.Add(null);
                }
                tempTables.Insert(table, values);
            }
        }
        /// <summary>
        /// Fills two arrays that run parallel to the batch: results[i] becomes 1 when row i has no
        /// error, otherwise exceptions[i] gets an exception built from that error and results[i] is
        /// left as it was. exceptions must be at least as long as results.
        /// </summary>
        public static void WriteBatchErrors(int[] results, System.Exception[] exceptions, ChunkList<BatchItem> errors)
        {
            for (int index = 0; index < results.Length; index++)
            {
                BatchItem error = null;
                // A null error list counts as no errors, so every result is set to 1.
                bool flag = errors == null;
                if (!flag)
                {
                    NodeEnumerator<BatchItem> enumerator = errors.Enumerate();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            BatchItem candidate = enumerator.Current;
                            string errorIndex = candidate.GetValue(ResultCursor.IndexField);
                            flag = !StringHelper.EqualsIgnoreCase(string.Concat(index), errorIndex);
                            if (!flag)
                            {
                                error = candidate;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        flag = enumerator == null;

                        if (!flag)
                        {
                            ((System.IDisposable) enumerator).Dispose();
                        }
                    }
                }
                flag = error != null;
                if (!flag)
                {
                    results[index] = 1;
                }
                else
                {
                    System.Exception[] target = exceptions;
                    int position = index;
                    string message = "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".";
                    object[] args = new object[3];
                    args[0] = error.GetValue(ResultCursor.IndexField);
                    args[1] = error.GetValue(ResultCursor.CodeField);
                    args[2] = error.GetValue(ResultCursor.ErrorMessageField);
                    target[position] = ErrorMessages.CreateException(null, message, args);
                }
            }
        }
        /// <summary>
        /// Reads every remaining reply row as (index, code, errmsg) in columns 0 to 2, logs it and
        /// adds it to errors under the field names the other helpers match on. The fetcher is
        /// neither opened nor closed here.
        /// </summary>
        public static void CollectErrors(ErrorHandler handler, CursorFetcher fetcher, ChunkList<BatchItem> errors)
        {
            while (fetcher.MoveNext())
            {
                ErrorHandler log = handler;
                string message = "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".";
                object[] args = new object[3];
                args[0] = fetcher.GetValue(0);
                args[1] = fetcher.GetValue(1);
                args[2] = fetcher.GetValue(2);
                log.Log(ErrorMessages.Format(message, args), 0);
                BatchItem error = BatchItemFactory.Create();
                // Values are stored as strings, so later matching against a row position is a
                // string comparison.
                error.SetValue(ResultCursor.IndexField, string.Concat(fetcher.GetValue(0)));
                error.SetValue(ResultCursor.CodeField, string.Concat(fetcher.GetValue(1)));
                error.SetValue(ResultCursor.ErrorMessageField, string.Concat(fetcher.GetValue(2)));
                errors.Add(error);
            }
        }
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Chooses the plan for a statement by its runtime type, checked in a fixed order, and by
    /// connection settings. Create may return null when the statement matches none of the types it
    /// checks.
    /// </summary>
    internal sealed class TranslatorFactory : CursorQueryRunner
    {
        private readonly DatabaseSession session;
        private readonly MongoConnection mongoConnection;
        private readonly object statement;
        private readonly ParameterList parameters;
        /// <summary>
        /// Passed only to DocumentQueryPlan, the fallback for plain selects.
        /// </summary>
        private readonly bool preferCursor;
        public TranslatorFactory(DatabaseSession session, MongoConnection mongoConnection, object statement, ParameterList parameters, bool preferCursor)
        {
            this.session = session;
            this.mongoConnection = mongoConnection;
            this.statement = statement;
            this.parameters = parameters;
            this.preferCursor = preferCursor;
        }
        public QueryPlanBase Create()
        {
            QueryPlanBase plan = null;
            // Select-like statements are checked first. The table mapping is opened and an
            // UnsupportedFeatureValidator built from it visits the query before any plan is
            // chosen.
            bool flag = !(this.statement is ElementContainer);
            if (!flag)
            {
                ElementContainer query = (ElementContainer)this.statement;
                Cursor mapping = CursorFactory2.Open(this.session, (string)null, SharedHelpers.ResolveName(query.GetTable(), mongoConnection.GetSettings()), query.GetTable().GetName());
                UnsupportedFeatureValidator validator = new UnsupportedFeatureValidator(mapping);
                query.Accept(validator);
                // CountCommandPlan is chosen only when the query names COUNT, has no GROUP BY, is
                // not DISTINCT, selects exactly one column and UseCount is on. For example SELECT
                // COUNT(*) FROM t GROUP BY a fails this test and goes to the aggregate check
                // below.
                flag = !SharedHelpers.ContainsAnyName(query, new string[1]{"COUNT"}) || query.GetGroupBy().Size() != 0 || query.IsDistinct() || 1 != query.GetColumns().Size() || !mongoConnection.GetSettings().UseCount;
                if (!flag)
                {
                    plan = new CountCommandPlan(this.session, mongoConnection, query, this.parameters);
                }
                else
                {
                    // An aggregate operator name, DISTINCT or any GROUP BY column sends the query
                    // to GroupAggregatePlan.
                    flag = !SharedHelpers.ContainsAnyName(query, SharedHelpers.AggregateOperators) && !query.IsDistinct() && !(query.GetGroupBy().Size() > 0);
                    if (!flag)
                    {
                        plan = new GroupAggregatePlan(this.session, mongoConnection, query, this.parameters);
                    }
                    else
                    {
                        // Queries that name any of the IndexTypes names go to ConditionalPlan.
                        flag = !SharedHelpers.ContainsAnyName(query, SharedHelpers.IndexTypes);
                        if (!flag)
                        {
                            plan = new ConditionalPlan(this.session, mongoConnection, query);
                        }
                        else
                        {
                            QueryShape table = ((ElementContainer)this.statement).GetTable();
                            bool isNamedCollection = SharedHelpers.ContainsCollectionNamed(this.session, true, SharedHelpers.ResolveName(table, mongoConnection.GetSettings()), table.GetName());
                            // ColumnSelectTranslator is used when the collection is found by that
                            // name, the find API is enabled, or the minimum server version is 5.1
                            // or newer; if none holds, DocumentQueryPlan is used.
                            flag = !isNamedCollection && !mongoConnection.GetSettings().UseFindApi && mongoConnection.GetSettings().MinServerVersion.CompareTo(ServerVersion.Version5_1) < 0;
                            if (!flag)
                            {
                                plan = new ColumnSelectTranslator(this.session, mongoConnection, query, this.parameters);
                            }
                            else
                            {
                                plan = new DocumentQueryPlan(this.session, mongoConnection, query, this.parameters, preferCursor);
                            }
                        }
                    }
                }
            }
            else
            {
                // An insert with a select becomes an upsert when the Upsert setting is on and goes
                // to LastResultErrorPlan otherwise. An insert without a select first runs
                // TableCreationGuard over the statement and then uses IdInsertPlan.
                flag = !(this.statement is CommandMessage);
                if (!flag)
                {
                    CommandMessage insert = (CommandMessage)this.statement;
                    flag = insert.GetSelect() == null;
                    if (!flag)
                    {
                        flag = !mongoConnection.GetSettings().Upsert;
                        if (!flag)
                        {
                            plan = new UpsertTranslator(this.session, mongoConnection, (FindRequest)this.statement);
                        }
                        else
                        {
                            plan = new LastResultErrorPlan(this.session, mongoConnection, (FindRequest)this.statement);
                        }
                    }
                    else
                    {
                        CollectionHandle collection = new CollectionHandle(this.session.GetCollection(null, SharedHelpers.ResolveName(insert.GetTable(), mongoConnection.GetSettings()), null));
                        TableCreationGuard guard = new TableCreationGuard(collection, this.session);
                        insert.Accept(guard);
                        plan = new IdInsertPlan(this.session, mongoConnection, (FindRequest)this.statement, this.parameters);
                    }
                }
                else
                {
                    // An update with a select reads its rows from a temp table through
                    // UpsertTranslator; a plain update uses RowInsertTranslator.
                    flag = !(this.statement is UpdateStatement);
                    if (!flag)
                    {
                        UpdateStatement update = (UpdateStatement)this.statement;
                        flag = update.GetSelect() == null;
                        if (!flag)
                        {
                            plan = new UpsertTranslator(this.session, mongoConnection, update);
                        }
                        else
                        {
                            plan = new RowInsertTranslator(this.session, mongoConnection, update, this.parameters);
                        }
                    }
                    else
                    {
                        flag = !(this.statement is UpsertStatement);
                        if (!flag)
                        {
                            ConnectionSettings currentSettings = mongoConnection.GetSettings();
                            // Upsert is rejected unless FlattenObjects is off, DataModel is
                            // "Document" and FlattenArrays is "0", all compared ignoring case.
                            flag = !currentSettings.FlattenObjects && StringHelper.EqualsIgnoreCase(currentSettings.DataModel, "Document") && StringHelper.EqualsIgnoreCase(currentSettings.FlattenArrays, "0");
                            if (!flag)
                            {
                                throw ErrorMessages.CreateException(null, "Upsert feature is only available for non-aggregation and non-flattening data model. Please check FlattenObjects, DataModel and FlattenArrays attributes.", new object[0]);
                            }
                            // An upsert statement must carry a select, since its rows come from
                            // that select's table.
                            flag = !(((UpsertStatement)this.statement).GetSelect() == null);
                            if (!flag)
                            {
                                throw ErrorMessages.CreateException(null, "The select clause cannot be empty.", new object[0]);
                            }
                            plan = new UpsertTranslator(this.session, mongoConnection, (FindRequest)this.statement);
                        }
                        else
                        {
                            flag = !(this.statement is QueryBuilder);
                            if (!flag)
                            {
                                // A delete with a select goes to LastResultCountPlan; one without
                                // goes to RepeatedEmptyPlan.
                                QueryBuilder delete = (QueryBuilder)this.statement;
                                flag = delete.GetSelect() == null;
                                if (!flag)
                                {
                                    plan = new LastResultCountPlan(this.session, mongoConnection, delete);
                                }
                                else
                                {
                                    plan = new RepeatedEmptyPlan(this.session, mongoConnection, delete, this.parameters);
                                }
                            }
                            else
                            {
                                flag = !(this.statement is CreateTableStatement);
                                if (!flag)
                                {
                                    plan = new CreateTableTranslator(this.session, mongoConnection, (CreateTableStatement)this.statement);
                                }
                                else
                                {
                                    // Procedure names are matched ignoring case. "eval" is always
                                    // refused, and any name not listed here throws a CoreException
                                    // naming the procedure.
                                    flag = !(this.statement is ProcedureCall);
                                    if (!flag)
                                    {
                                        ProcedureCall call = (ProcedureCall)this.statement;
                                        string procedureName = call.GetName();
                                        flag = !StringHelper.EqualsIgnoreCase("AddDocument", procedureName);
                                        if (!flag)
                                        {
                                            plan = new AddDocumentTranslator(this.session, mongoConnection, call, this.parameters);
                                        }
                                        else
                                        {
                                            flag = !StringHelper.EqualsIgnoreCase("GetDocument", procedureName);
                                            if (!flag)
                                            {
                                                plan = new GetDocumentTranslator(this.session, mongoConnection, call, this.parameters);
                                            }
                                            else
                                            {
                                                flag = !StringHelper.EqualsIgnoreCase("SearchDocument", procedureName);
                                                if (!flag)
                                                {
                                                    plan = new SearchDocumentTranslator(this.session, mongoConnection, call, this.parameters);
                                                }
                                                else
                                                {
                                                    flag = !StringHelper.EqualsIgnoreCase("eval", procedureName);
                                                    if (!flag)
                                                    {
                                                        throw new UnsupportedCommandException("The eval stored procedure has been deprecated.");
                                                    }
                                                    flag = !StringHelper.EqualsIgnoreCase("CreateSchema", procedureName);
                                                    if (!flag)
                                                    {
                                                        plan = new CreateSchemaTranslator(this.session, mongoConnection, call, this.parameters);
                                                    }
                                                    else
                                                    {
                                                        string category = "CoreException";
                                                        string message = "<{0}> is not a valid stored procedure.";
                                                        string[] args = new string[1];
                                                        args[0] = procedureName;
                                                        throw new ServerVersionException(category, StringHelper.Format(message, args));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // DROP TABLE goes to SimpleQueryTranslator and a raw
                                        // ParsedCommand to NestedSourcePlan; any other type leaves
                                        // plan null.
                                        flag = !(this.statement is DropTableStatement);
                                        if (!flag)
                                        {
                                            plan = new SimpleQueryTranslator(this.session, mongoConnection, (DropTableStatement)this.statement);
                                        }
                                        else
                                        {
                                            flag = !(this.statement is ParsedCommand);
                                            if (!flag)
                                            {
                                                plan = new NestedSourcePlan(this.session, mongoConnection, (ParsedCommand)this.statement);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            QueryPlanBase result = plan;
            return result;
        }
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Plan chooser used by TableTranslatorFactory for child tables. Unlike TranslatorFactory it
    /// validates joins against both tables' mappings, and it throws for statement types it does not
    /// handle.
    /// </summary>
    internal sealed class FilteredTranslatorFactory : CursorQueryRunner
    {
        private readonly DatabaseSession session;
        private readonly MongoConnection mongoConnection;
        private readonly object statement;
        private readonly ParameterList parameters;
        public FilteredTranslatorFactory(DatabaseSession session, MongoConnection mongoConnection, object statement, ParameterList parameters)
        {
            this.session = session;
            this.mongoConnection = mongoConnection;
            this.statement = statement;
            this.parameters = parameters;
        }
        public QueryPlanBase Create()
        {
            QueryPlanBase plan = null;
            bool flag = !(this.statement is ElementContainer);
            if (!flag)
            {
                ElementContainer query = (ElementContainer)this.statement;
                Cursor mapping = CursorFactory2.Open(session, (string)null, SharedHelpers.ResolveName(query.GetTable(), this.mongoConnection.GetSettings()), query.GetTable().GetName());
                UnsupportedFeatureValidator validator = null;
                // With a join, the validator gets the joined table's mapping as well, so columns
                // from both sides are checked.
                flag = !query.HasJoin();
                if (!flag)
                {
                    Cursor joinMapping = CursorFactory2.Open(session, (string)null, SharedHelpers.ResolveName(query.GetTable().GetJoin().GetTable(), this.mongoConnection.GetSettings()), query.GetTable().GetJoin().GetTable().GetName());
                    validator = new UnsupportedFeatureValidator(mapping, joinMapping);
                }
                else
                {
                    validator = new UnsupportedFeatureValidator(mapping);
                }
                ((ElementContainer)this.statement).Accept(validator);
                // Every select on a child table, with or without a join, runs through
                // ScalarQueryPlan.
                plan = new ScalarQueryPlan(session, this.mongoConnection, (FindRequest)this.statement, parameters);
            }
            else
            {
                flag = !(this.statement is CommandMessage);
                if (!flag)
                {
                    CommandMessage insert = (CommandMessage)this.statement;
                    flag = insert.GetSelect() == null;
                    if (!flag)
                    {
                        // An insert with a select goes to LastWriteErrorsPlan; one without goes to
                        // EmptyBatchPlan.
                        plan = new LastWriteErrorsPlan(session, this.mongoConnection, insert);
                    }
                    else
                    {
                        plan = new EmptyBatchPlan(session, this.mongoConnection, insert, parameters);
                    }
                }
                else
                {
                    flag = !(this.statement is ParsedCommand);
                    if (!flag)
                    {
                        plan = new LookupPlan(session, this.mongoConnection, (ParsedCommand)this.statement);
                    }
                    else
                    {
                        // Any statement type other than select, insert or ParsedCommand fails here
                        // instead of returning null.
                        throw ErrorMessages.CreateException(null, "This feature has not yet been implemented.", new object[0]);
                    }
                }
            }
            QueryPlanBase result = plan;
            return result;
        }
    }
}
namespace ApiScript.Translation {
    /// <summary>
    /// Builds the plan for a statement that comes with a descriptor carrying "collection" and
    /// "schema" attributes. The constructor rewrites the cached statement's BSON paths against the
    /// table mapping; Create then picks the filtered or the general factory from the table's
    /// collection kind and attaches a FieldProjector to the plan.
    /// </summary>
    internal sealed class TableTranslatorFactory : CursorQueryRunner
    {
        private readonly DatabaseSession session;
        private readonly MongoConnection mongoConnection;
        private readonly FindRequest query;
        private readonly ParameterList parameters;
        private readonly QueryDescriptor descriptor;
        public TableTranslatorFactory(DatabaseSession session, MongoConnection mongoConnection, QueryDescriptor descriptor, ParameterList parameters)
        {
            this.session = session;
            this.mongoConnection = mongoConnection;
            this.parameters = parameters;
            this.descriptor = descriptor;
            // "collection" may be null, but "schema" is required and a missing value fails here.
            string collection = (string)descriptor.GetAttributes().Get("collection");
            QueryShape table = descriptor.GetStatement().GetQuery().GetTable();
            string schema = (string)SharedHelpers.RequireNotNull<object>(descriptor.GetAttributes().Get("schema"), "schema");
            Cursor mapping = CursorFactory2.Open(session, session.GetCatalog(), schema, table.GetName());
            UnsupportedFeatureValidator validator;
            BsonPathRewriter rewriter;
            CacheEntry entry;
            // The validator runs only when the statement has a source.
            bool flag = descriptor.GetStatement().GetSource() == null;
            if (!flag)
            {
                validator = new UnsupportedFeatureValidator(mapping);
                descriptor.GetStatement().GetQuery().Accept(validator);
            }
            rewriter = new BsonPathRewriter(mapping, collection, schema);
            entry = (CacheEntry)descriptor.GetStatement().GetSourceEntry();
            // The rewrite must happen before the statement is taken from the entry, so query holds
            // the rewritten statement.
            rewriter.Rewrite(entry);
            this.query = entry.GetStatement();
        }
        public QueryPlanBase Create()
        {
            // A CREATE TABLE for a table known through a descriptor always fails with an
            // already-exists error.
            bool flag = !(descriptor.GetStatement().GetKind() == NodeKind.CreateTable);
            if (!flag)
            {
                string message = "The table [{0}] already exists.";
                object[] args = new object[1];
                args[0] = descriptor.GetStatement().GetQuery().GetTableName();
                throw QueryException.Create(null, message, args);
            }
            FieldProjector projector = new FieldProjector(session, mongoConnection, session.GetCatalog());
            // Child tables go through FilteredTranslatorFactory; every other kind goes through
            // TranslatorFactory with preferCursor off. Either way the FieldProjector is attached
            // to the returned plan through WithBuilder.
            CollectionKind kind = SharedHelpers.GetCollectionKind(session, query.GetTable().GetSchema(), query.GetTable().GetName());
            QueryPlanBase plan = null;
            flag = !(kind == CollectionKind.ChildTable);
            if (!flag)
            {
                plan = new FilteredTranslatorFactory(session, mongoConnection, query, parameters).Create().WithBuilder(projector);
            }
            else
            {
                plan = new TranslatorFactory(session, mongoConnection, query, parameters, false).Create().WithBuilder(projector);
            }
            return plan;
        }
    }
}
