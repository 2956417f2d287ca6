using System;
using System.Text;

namespace DataProvider
{
    abstract class SchemaReader
    {
        protected internal readonly MongoConnection2 Context;
        protected internal readonly ConnectionSettings Options;
        protected internal readonly string DatabaseName;
        /// <summary>
        /// Built once from the connection settings and consulted by CollectArrayFieldTypes with
        /// each array field's name.
        /// </summary>
        private readonly ColumnLimitTable columnLimits;
        protected internal CommandBase Handler;

        /// <summary>
        /// Subclass hook returning column metadata for one table; QuerySchemaReader answers it from
        /// an IDataSource.
        /// </summary>
        protected internal abstract ColumnInfo[] ReadRows(string schema, string table);

        protected internal abstract ColumnInfo[] ReadRowsWithFilter(string schema, object query);

        protected internal SchemaReader(MongoConnection2 connection, string databaseName)
        {
            this.Context = connection;
            this.Options = connection.GetSettings();
            this.DatabaseName = databaseName;
            this.columnLimits = new ColumnLimitTable(connection.GetSettings().FlattenObjects, connection.GetSettings().FlattenArrays);
        }

        /// <summary>
        /// Returns an empty array unless a subclass overrides it.
        /// </summary>
        protected internal virtual TableInfo[] GetProcedures(string schema)
        {
            TableInfo[] procedures = new TableInfo[0];
            return procedures;
        }

        internal TableInfo[] GetTables(string schema)
        {
            ItemList<string> names;
            // Servers whose minimum version major is at least that of ServerVersion.Version3 get
            // the command from BuildListCollectionsCommand; older ones are read through
            // system.namespaces.
            if (!(Options.MinServerVersion.Major < ServerVersion.Version3.Major)) {
                names = GetCollectionsFromCommand(schema);
            } else {
                names = GetCollectionsLegacy(schema);
            }
            // Both helpers log and return what they gathered when something fails, so a server
            // error gives a shorter list rather than an exception.
            if (names == null) {
                return new TableInfo[0];
            }
            TableInfo[] tables = new TableInfo[names.G()];
            for (int index = 0; index < names.G(); index++) {
                string name = names.iJ(index);
                // Every collection is reported as a "TABLE" under DatabaseName, with the caller's
                // schema string kept as its schema.
                TableInfo table = new TableInfo(DatabaseName, schema, name, "TABLE", null, null, false, null);
                tables[index] = table;
            }
            return tables;
        }

        internal SchemaInfo[] GetDatabases()
        {
            // The request targets MessageFactory.AdminDatabase and CommandCollection with the
            // bytes from BuildListDatabasesCommand; receivedCount is set to -1 as in
            // GetCollectionsFromCommand.
            ConnectionInfo request = new ConnectionInfo(MessageFactory.AdminDatabase, MessageFactory.CommandCollection, false);
            request.receivedCount = -1;
            request.pendingBytes = MessageFactory.BuildListDatabasesCommand();
            // The SQL text serves only to build the column map for the builder; each row's first
            // value is read as the database name.
            CommandText statement = CommandText.r("SELECT name FROM [$cmd.databases]");
            CollectionInfo collection = CollectionInfo.Create(new TableRef("$cmd.databases"));
            ColumnMap2 columns = ColumnMap2.Build(statement.K());
            ResponseBuilderBase builder = new MultiPathBuilder(Options, collection.Table, columns.DataColumns, columns.IdColumns);
            // Any exception, including one from the exchange, is logged and an empty array
            // returned.
            try {
                CommandExchange exchange = new CommandExchange(Context, request, builder);
                // The array is sized by BatchCount and filled in Advance order, with index
                // starting at -1 so the first row lands at 0.
                SchemaInfo[] databases = new SchemaInfo[exchange.BatchCount()];
                int index = -1;
                while (exchange.Advance()) {
                    index++;
                    SchemaInfo database = new SchemaInfo(DatabaseName, (string)exchange.GetValue(0), null);
                    databases[index] = database;
                }
                exchange.Close();
                return databases;
            } catch (Exception ex) {
                this.Context.Log(NameUtil.Ag(ex), 0);
            }
            return new SchemaInfo[0];
        }

        private ItemList<string> GetCollectionsLegacy(string database)
        {
            // An empty query document against system.namespaces returns one row per namespace,
            // read through NamePath.
            string collectionName = "system.namespaces";
            ConnectionInfo request = new ConnectionInfo(database, collectionName, false);
            ItemList<string> names = new ItemList<string>();
            try {
                BsonDocumentWriter writer = new BsonDocumentWriter(null);
                writer.BeginDocument();
                writer.EndDocument();
                byte[] query = writer.ToBytes();
                request.pendingBytes = query;
                ResponseBuilderBase builder = new SingleRowBuilder(this.Options, NamePath);
                CommandExchange exchange = new CommandExchange(this.Context, request, builder);
                string prefix = database + ".";
                while (exchange.Advance()) {
                    string name = (string)exchange.GetValue(NamePath.IndexOf("name"));
                    // Index namespaces (those holding ".$") are skipped along with foreign namespaces.
                    if (!name.Contains(".$") && name.StartsWith(prefix)) {
                        // ColumnDefinitionBuilder.E receives the position after the first '.',
                        // e.g. 5 for "shop.orders".
                        names.Add(ColumnDefinitionBuilder.E(name, name.IndexOf(".") + 1));
                    }
                }
                exchange.Close();
            } catch (Exception ex) {
                this.Context.Log(NameUtil.Ag(ex), 0);
            }
            return names;
        }

        private ItemList<string> GetCollectionsFromCommand(string database)
        {
            ItemList<string> names = new ItemList<string>();
            ConnectionInfo request = new ConnectionInfo(database, MessageFactory.CommandCollection, false);
            request.pendingBytes = MessageFactory.BuildListCollectionsCommand();
            request.receivedCount = -1;
            try {
                // Status paths take slots 0 to 3 (ok, code, errmsg, cursor.id); the four empty
                // entries in itemPaths keep name and type at slots 4 and 5, so both path sets
                // share one index space.
                PathNode[] statusPaths = PathNode.ParseMany("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
                PathNode firstBatch = PathNode.ParseDotted("cursor.firstBatch", "cursor.firstBatch");
                PathNode nextBatch = PathNode.ParseDotted("cursor.nextBatch", "cursor.nextBatch");
                PathNode[] itemPaths = PathNode.ParseMany(",,,,name,type", ",,,,name,type");
                ResponseBuilderBase firstBuilder = new MultiPathBuilder(Options, firstBatch, itemPaths, statusPaths);
                ResponseBuilderBase nextBuilder = new MultiPathBuilder(Options, nextBatch, itemPaths, statusPaths);
                // statusPaths.Length - 1, here 3, is the slot of cursor.id; firstBuilder reads
                // cursor.firstBatch and nextBuilder reads cursor.nextBatch.
                aRh cursor = new DocumentCursor(Context, request, firstBuilder, nextBuilder, statusPaths.Length - 1);
                while (cursor.Advance()) {
                    // A row whose ok value fails IsOk is logged with its code and errmsg and
                    // skipped, and listing carries on with the next row.
                    if (!IsOk(cursor, 0)) {
                        string message = Messages.Format("Error code: [{0}] - \"{1}\".", new object[] { cursor.GetValue(1), cursor.GetValue(2) });
                        Context.Log(message, 0);
                    } else {
                        string type = (string)cursor.GetValue(5);
                        // Entries for which NameUtil.TF("VIEW", type) holds are left out; all
                        // others add their name.
                        if (!NameUtil.TF("VIEW", type)) {
                            names.Add((string)cursor.GetValue(4));
                        }
                    }
                }
            } catch (Exception ex) {
                this.Context.Log(NameUtil.Ag(ex), 0);
            }
            return names;
        }

        internal void SetHandler(CommandBase handler)
        {
            Handler = handler;
        }

        /// <summary>
        /// Views and foreign keys are not read here: both this and GetForeignKeys return empty
        /// arrays.
        /// </summary>
        internal ProcedureInfo[] GetViews(string schema)
        {
            ProcedureInfo[] views = new ProcedureInfo[0];
            return views;
        }

        internal ParameterInfo2[] GetForeignKeys(string schema, string table)
        {
            ParameterInfo2[] keys = new ParameterInfo2[0];
            return keys;
        }

        /// <summary>
        /// The value at index is read as a string and handed to NameUtil.l with 0; only a result of
        /// exactly 1 counts as success.
        /// </summary>
        protected internal static bool IsOk(aRh cursor, int index)
        {
            int status = NameUtil.l((string)cursor.GetValue(index), 0);
            if (status == 1) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Maps a BSON type code to the type name reported in ColumnInfo; 65535 also maps to
        /// "string", 132 to "UUID", and any unlisted code to "bson:Undefined". GetBsonTypeCode
        /// reverses it for the listed names, except that "int" also reads as 16 and an unknown name
        /// reads as 2.
        /// </summary>
        protected internal static string GetBsonTypeName(int type)
        {
            switch (type) {
            case 1:
                return "double";
            case 2:
                return "string";
            case 65535:
                return "string";
            case 3:
                return "bson:Document";
            case 4:
                return "bson:Array";
            case 5:
                return "bson:Binary";
            case 6:
                return "bson:Undefined";
            case 7:
                return "bson:ObjectId";
            case 8:
                return "boolean";
            case 9:
                return "datetime";
            case 10:
                return "bson:Null";
            case 11:
                return "bson:Regex";
            case 12:
                return "bson:DbPointer";
            case 13:
                return "bson:JSCode";
            case 14:
                return "bson:Symbol";
            case 15:
                return "bson:CodeWScope";
            case 16:
                return "integer";
            case 17:
                return "bson:Timestamp";
            case 18:
                return "long";
            case 255:
                return "bson:MinKey";
            case 127:
                return "bson:MaxKey";
            case 132:
                return "UUID";
            default:
                return "bson:Undefined";
            }
        }

        /// <summary>
        /// Maps the same type codes to the value ColumnFactory uses as the column's type and passes
        /// to TypeSizes.l; unlisted codes give 16, as do most non-scalar types.
        /// </summary>
        protected internal static int GetColumnSize(int type)
        {
            switch (type) {
            case 1:
                return 8;
            case 2:
                return 16;
            case 65535:
                return 16;
            case 3:
                return 16;
            case 4:
                return 16;
            case 5:
                return 1;
            case 6:
                return 16;
            case 7:
                return 16;
            case 8:
                return 3;
            case 9:
                return 6;
            case 10:
                return 16;
            case 11:
                return 16;
            case 12:
                return 16;
            case 13:
                return 16;
            case 14:
                return 16;
            case 15:
                return 16;
            case 16:
                return 11;
            case 17:
                return 6;
            case 18:
                return 12;
            case 127:
                return 16;
            case 255:
                return 16;
            case 132:
                return 9;
            default:
                return 16;
            }
        }

        /// <summary>
        /// FilteredFindRequest uses this to pick the type for an $elemMatch comparison from a
        /// column's X().W().p(); code 16 and any unlisted code both give 2.
        /// </summary>
        protected internal static int GetSqlTypeCode(int type)
        {
            switch (type) {
            case 12:
                return 18;
            case 1:
                return 5;
            case 3:
                return 8;
            case 5:
            case 6:
            case 17:
                return 9;
            case 7:
            case 8:
            case 15:
                return 1;
            case 2:
            case 10:
            case 11:
                return 16;
            case 16:
                return 2;
            default:
                return 2;
            }
        }

        /// <summary>
        /// Names are checked in order with NameUtil.TF and the first hit wins; a name matching none
        /// falls back to 2, the code GetBsonTypeName names "string".
        /// </summary>
        protected internal static int GetBsonTypeCode(string typeName)
        {
            if (NameUtil.TF("double", typeName)) {
                return 1;
            }
            if (NameUtil.TF("string", typeName)) {
                return 2;
            }
            if (NameUtil.TF("bson:Document", typeName)) {
                return 3;
            }
            if (NameUtil.TF("bson:Array", typeName)) {
                return 4;
            }
            if (NameUtil.TF("bson:Binary", typeName)) {
                return 5;
            }
            if (NameUtil.TF("bson:ObjectId", typeName)) {
                return 7;
            }
            if (NameUtil.TF("boolean", typeName)) {
                return 8;
            }
            if (NameUtil.TF("datetime", typeName)) {
                return 9;
            }
            if (NameUtil.TF("bson:Null", typeName)) {
                return 10;
            }
            if (NameUtil.TF("bson:Regex", typeName)) {
                return 11;
            }
            if (NameUtil.TF("bson:DbPointer", typeName)) {
                return 12;
            }
            if (NameUtil.TF("bson:JSCode", typeName)) {
                return 13;
            }
            if (NameUtil.TF("bson:Symbol", typeName)) {
                return 14;
            }
            if (NameUtil.TF("bson:CodeWScope", typeName)) {
                return 15;
            }
            if (NameUtil.TF("int", typeName) || NameUtil.TF("integer", typeName)) {
                return 16;
            }
            if (NameUtil.TF("bson:Timestamp", typeName)) {
                return 17;
            }
            if (NameUtil.TF("long", typeName)) {
                return 18;
            }
            if (NameUtil.TF("bson:MinKey", typeName)) {
                return 255;
            }
            if (NameUtil.TF("bson:MaxKey", typeName)) {
                return 127;
            }
            if (NameUtil.TF("bson:Undefined", typeName)) {
                return 6;
            }
            if (NameUtil.TF("UUID", typeName)) {
                return 132;
            }
            return 2;
        }

        /// <summary>
        /// Offset is used directly as the bucket index, the same code space GetBsonTypeCode yields.
        /// A document node (Offset 3) is descended into when recurse is true; when false it falls
        /// through and is counted once as a "bson:Document" field under its own path.
        /// </summary>
        protected internal void CollectFieldTypes(ServerDirectory directory, QueryNode node, bool recurse)
        {
            if (3 == node.Offset) {
                if (recurse) {
                    Cursor<QueryNode> children = node.Children.u();
                    try {
                        while (children.MoveNext()) {
                            QueryNode child = children.Current;
                            CollectFieldTypes(directory, child, recurse);
                        }
                    } finally {
                        if (children != null) {
                            ((IDisposable)children).Dispose();
                        }
                    }
                    return;
                }
            } else {
                if (4 == node.Offset) {
                    CollectArrayFieldTypes(directory, node);
                    return;
                }
            }
            string path = BuildFieldPath(node, Options.PeriodsSeparator);
            ServerScorer scorer = directory.FindByName(path);
            // Scorers are shared per path, so the same field seen in many documents adds counts to
            // one scorer instead of adding columns; a node named "_id" gets its scorer created
            // with true.
            if (null == scorer) {
                scorer = new ServerScorer(path, "_id".Equals(node.Name));
                directory.Members.Add(scorer);
            }
            // A binary node (Offset 5) with Kind 4 is counted under 132, which GetBsonTypeName
            // reports as "UUID"; other binaries stay under 5.
            if (node.Offset == 5 && node.Kind == 4) {
                scorer.Buckets[132]++;
            } else {
                scorer.Buckets[node.Offset]++;
            }
        }

        /// <summary>
        /// Only array nodes (Offset 4) are handled; anything else returns without counting.
        /// </summary>
        protected internal void CollectArrayFieldTypes(ServerDirectory directory, QueryNode node)
        {
            if (node.Offset != 4) {
                return;
            }
            ColumnLimit limit = columnLimits.FindLimit(node.Name);
            // With no matching limit, or a limit of 0, the array stays one column counted under
            // bucket 4 ("bson:Array").
            if (null == limit || limit.Limit == 0) {
                string path = BuildFieldPath(node, Options.PeriodsSeparator);
                ServerScorer scorer = directory.FindByName(path);
                if (scorer == null) {
                    scorer = new ServerScorer(path, false);
                    directory.Members.Add(scorer);
                }
                scorer.Buckets[node.Offset]++;
            } else {
                for (int index = 0; index < node.Children.G(); index++) {
                    // A limit of -1 walks every element and a positive limit n walks elements 0 to
                    // n-1, so limit 2 on a five-element array counts two; any other negative limit
                    // stops before the first element.
                    if (limit.Limit != -1 && index >= limit.Limit) {
                        break;
                    }
                    QueryNode child = node.Children.iJ(index);
                    // Document elements go back through CollectFieldTypes, descending further only
                    // if FlattenObjects is set; other elements are counted under the path
                    // BuildFieldPath makes from the element and its parents.
                    if (3 == child.Offset) {
                        CollectFieldTypes(directory, child, Options.FlattenObjects);
                    } else {
                        string path = BuildFieldPath(child, this.Options.PeriodsSeparator);
                        ServerScorer scorer = directory.FindByName(path);
                        if (scorer == null) {
                            scorer = new ServerScorer(path, false);
                            directory.Members.Add(scorer);
                        }
                        scorer.Buckets[child.Offset]++;
                    }
                }
            }
        }

        /// <summary>
        /// Walks Parent links until a null node or null Name, then joins the names root-first with
        /// separator, escaping each; "city" under "addr" (whose parent has no name) with "." gives
        /// "addr.city", and a name "a.b" becomes "a\.b".
        /// </summary>
        protected internal static string BuildFieldPath(QueryNode node, string separator)
        {
            StringBuilder builder = new StringBuilder();
            ItemList<string> names = new ItemList<string>();
            QueryNode current = node;
            while (current != null && current.Name != null) {
                names.Add(current.Name);
                current = current.Parent;
            }
            for (int index = names.G() - 1; index >= 0; index--) {
                if (builder.Length > 0) {
                    builder.Append(separator);
                }
                string part = EscapeString(names.iJ(index), separator);
                builder.Append(part);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Puts a backslash before every backslash and every occurrence of the separator's first
        /// character, so a name holding the separator stays apart from path steps; values for which
        /// NameUtil.qp holds come back unchanged, and an empty separator makes separator[0] throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static string EscapeString(string value, string separator)
        {
            if (NameUtil.qp(value)) {
                return value;
            }
            char separatorChar = separator[0];
            StringBuilder builder = new StringBuilder();
            for (int index = 0; index < value.Length; index++) {
                char current = value[index];
                if (current == '\\') {
                    builder.Append('\\');
                } else {
                    if (current == separatorChar) {
                        builder.Append('\\');
                    }
                }
                builder.Append(current);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds one ColumnInfo per requested column in request order; ColumnExpression2 columns
        /// are looked up by W() and all others by A().
        /// </summary>
        protected internal static ItemList<ColumnInfo> CreateColumnsFromValues(string catalog, string schema, Collection<ColumnDefinition> columns, TableRef table, ServerDirectory directory)
        {
            ItemList<ColumnInfo> result = new ItemList<ColumnInfo>();
            for (int index = 0; index < columns.B(); index++) {
                ColumnDefinition column = columns.X(index);
                string alias = column.W();
                ServerScorer scorer;
                if (column is ColumnExpression2) {
                    scorer = directory.FindByName(alias);
                } else {
                    scorer = directory.FindByName(column.A());
                }
                // A column never seen in the sampled documents still gets a column, typed by a
                // single count in bucket 2 ("string").
                if (scorer == null) {
                    scorer = new ServerScorer(column.A(), false);
                    scorer.Buckets[2]++;
                }
                result.Add(ColumnFactory.CreateColumnFromValue(index, catalog, schema, column, table, scorer));
            }
            return result;
        }

        /// <summary>
        /// Makes one column per scorer in directory order, each using directory.Name as its table.
        /// </summary>
        protected internal static ItemList<ColumnInfo> CreateColumnsFromSchema(ServerDirectory directory, string catalog, string schema)
        {
            ItemList<ColumnInfo> result = new ItemList<ColumnInfo>();
            for (int index = 0; index < directory.Members.G(); index++) {
                ServerScorer scorer = directory.Members.iJ(index);
                result.Add(ColumnFactory.CreateColumn(index, catalog, schema, directory.Name, scorer));
            }
            return result;
        }

        /// <summary>
        /// Single "name" path used by GetCollectionsLegacy to read each namespace row.
        /// </summary>
        private static PathNode NamePath = PathNode.ParseDotted("name", "name");

        /// <summary>
        /// Both methods derive the column type from the scorer's best index through GetColumnSize
        /// and the type name through GetBsonTypeName.
        /// </summary>
        internal static class ColumnFactory
        {
            public static ColumnInfo CreateColumn(int index, string catalog, string schema, string table, ServerScorer scorer)
            {
                int type = GetColumnSize(scorer.GetBestIndex());
                // Fallback column size, precision and scale of 2000, 255 and 255, kept if
                // TypeSizes.l throws.
                int[] sizes = new int[] {
                    2000,
                    255,
                    255
                };
                try {
                    sizes = TypeSizes.l(type, null, "255");
                } catch (Exception) {
                }
                int columnSize = sizes[0];
                int precision = sizes[1];
                int scale = sizes[2];
                bool isDefault = scorer.IsDefault;
                // A scorer with IsDefault set gives a non-nullable column, and the same flag fills
                // the two following flag slots.
                bool nullable = !isDefault;
                ColumnInfo column = new ColumnInfo(index, scorer.Name, catalog, schema, table, table, scorer.Name, scorer.Name, type, columnSize, precision, scale, GetBsonTypeName(scorer.GetBestIndex()), false, false, false, nullable, isDefault, isDefault, false, null, null, null);
                return column;
            }

            public static ColumnInfo CreateColumnFromValue(int index, string catalog, string schema, ColumnDefinition definition, TableRef table, ServerScorer scorer)
            {
                int type = GetColumnSize(scorer.GetBestIndex());
                // Same fallback as CreateColumn except a scale of 0, and null rather than "255" is
                // passed to TypeSizes.l.
                int[] sizes = new int[] {
                    2000,
                    255,
                    0
                };
                try {
                    sizes = TypeSizes.l(type, null, null);
                } catch (Exception) {
                }
                int columnSize = sizes[0];
                int precision = sizes[1];
                int scale = sizes[2];
                bool isDefault = scorer.IsDefault;
                bool nullable = !isDefault;
                TableRef source = definition.iJ();
                // A definition whose iJ() is null takes the table passed in.
                if (null == source) {
                    source = table;
                }
                ColumnInfo column = new ColumnInfo(index, scorer.Name, catalog, schema, source.A(), source.M(), scorer.Name, definition.W(), type, columnSize, precision, scale, GetBsonTypeName(scorer.GetBestIndex()), false, false, false, nullable, isDefault, isDefault, false, null, null, null);
                return column;
            }
        }

        internal sealed class ColumnLimitTable
        {
            /// <summary>
            /// Each piece NameUtil.TM returns for "," is passed to TM again with "="; two or more
            /// results give an entry named by the first, one result gives a "*" entry, and both
            /// take their limit from NameUtil.l with 0. A part giving no results still adds an
            /// entry with a null Name and Limit 0, and if anything throws, the entries added so far
            /// are kept.
            /// </summary>
            public ColumnLimitTable(bool strict, string specification)
            {
                this.Strict = strict;
                this.Entries = new ItemList<ColumnLimit>();
                try {
                    string[] parts = NameUtil.TM(specification, ",");
                    foreach (string part in parts) {
                        string[] pair = NameUtil.TM(part, "=");
                        ColumnLimit limit = new ColumnLimit();
                        if (pair.Length > 1) {
                            limit.Name = pair[0];
                            limit.Limit = NameUtil.l(pair[1], 0);
                        } else {
                            if (pair.Length > 0) {
                                limit.Name = "*";
                                limit.Limit = NameUtil.l(pair[0], 0);
                            }
                        }
                        this.Entries.Add(limit);
                    }
                } catch (Exception) {
                }
            }

            public ColumnLimit FindLimit(string name)
            {
                // Entries are scanned in order and the first that is "*" or equals name wins, so a
                // "*" entry listed before a named one hides it.
                Cursor<ColumnLimit> entries = this.Entries.u();
                try {
                    while (entries.MoveNext()) {
                        ColumnLimit entry = entries.Current;
                        if ("*".Equals(entry.Name)) {
                            return entry;
                        }
                        if (name.Equals(entry.Name)) {
                            return entry;
                        }
                    }
                } finally {
                    if (entries != null) {
                        ((IDisposable)entries).Dispose();
                    }
                }
                return null;
            }

            public readonly bool Strict;
            public readonly ItemList<ColumnLimit> Entries;
        }

        internal sealed class ColumnLimit
        {
            public ColumnLimit()
            {
            }

            public string Name;
            /// <summary>
            /// 0 keeps an array as one column, -1 walks every element, and a positive n caps the
            /// elements walked in CollectArrayFieldTypes.
            /// </summary>
            public int Limit;
        }
    }
}
