/*
 * Turns dotted table names that point inside a collection into path trees and uses them to read
 * embedded arrays as rows. TableReference parses the name and, through the session's catalog,
 * learns whether the table is marked ArrayObject. ColumnPairs sorts a find request's expressions
 * into local and foreign column lists. RowMaterializer and RowBinder take raw reply bytes through
 * WriteBuffer, rebuild documents with a BsonDocumentWriter, and on FlushRow(null) turn the array
 * found along their path into one row per element, sent to the sink. BatchCursor,
 * SingleBatchCursor and CollectionCursor send find and getMore commands to yield sampled
 * documents, and ViewAwareSchemaProvider hands such a cursor to an inner SampleSchemaGenerator and
 * lists views for fallback fields.
 */
using System;

namespace ApiScript.Translation
{
    /// <summary>
    /// Holds the name at root.children.xp(0) of a parsed table name, the node tree below it, and
    /// whether the catalog marks the table ArrayObject. Instances come only from Parse or Find,
    /// both of which return null when that node has no children.
    /// </summary>
    internal sealed class TableReference
    {
        public readonly string Name;
        public readonly FieldPathNode Path;
        private readonly bool isArrayObject;
        private TableReference(string name, FieldPathNode path, bool arrayObject) { Name = name; Path = path; isArrayObject = arrayObject; }
        /// <summary>
        /// Parses without any catalog lookup, so isArrayObject is always false for references built
        /// here.
        /// </summary>
        public static TableReference Parse(QueryShape shape)
        {
            string tableName = shape.E();
            FieldPathNode root = FieldPathNode.ParsePaths(new string[] { tableName }, new string[] { tableName });
            FieldPathNode node = root.children.xp(0);
            bool hasChildren = (node.children != null && !(0 == node.children.Fx()));
            TableReference result;
            if (!hasChildren)
            {
                result = null;
            }
            else
            {
                string name = node.name;
                result = new TableReference(name, node, false);
            }
            return result;
        }
        public static TableReference Find(QueryShape shape, DatabaseSession session)
        {
            string tableName = shape.E();
            ConnectionSettings settings = ConnectionSettings.FromSettings(session);
            // ParseNodes receives "," and only the first character of PeriodsSeparator, so a
            // separator longer than one character contributes just its first character here.
            FieldPathNode root = FieldPathNode.ParseNodes(new string[] { tableName }, new string[] { tableName }, ",", settings.PeriodsSeparator[0]);
            FieldPathNode node = root.children.xp(0);
            bool hasChildren = node.children != null && !(0 == node.children.Fx());
            TableReference result;
            if (!hasChildren)
            {
                result = null;
            }
            else
            {
                string name = node.name;
                CollectionInfo[] tables = null;
                CollectionHandle handle = new CollectionHandle();
                try
                {
                    // For a DataSession on which y() is true, the provider chain is followed
                    // through Sg() until a MongoDataProvider is found. If the chain ends without
                    // one, provider is null and nothing is added to the handle.
                    bool isDataSession = (session) is DataSession && ((DataSession)(session)).y();
                    if (isDataSession)
                    {
                        DataSession dataSession = (DataSession)(session);
                        ConnectionWrapper provider = dataSession.IC();
                        do
                        {
                            bool found = provider is MongoDataProvider;
                            if (found) break;
                        }
                        while ((provider = provider.Sg()) != null);
                        bool hasProvider = (provider != null);
                        if (hasProvider)
                        {
                            ConnectionWrapper source = provider;
                            string schema = shape.n();
                            // Only TABLE and VIEW entries of the shape's schema are requested from
                            // the provider.
                            CollectionInfo[] found = source.W(null, schema, null, new string[] { "TABLE", "VIEW" });
                            handle.E(found);
                        }
                    }
                    else
                    {
                        // Other sessions contribute the results of both SI and SO for the shape's
                        // schema, gathered into the same handle.
                        CollectionInfo[] tableInfos = session.SI(null, shape.n(), null);
                        CollectionInfo[] viewInfos = session.SO(null, shape.n(), null);
                        handle.E(tableInfos);
                        handle.E(viewInfos);
                    }
                    tables = handle.y();
                }
                catch (Exception ex)
                {
                    throw new Exception(StringHelper.sY(ex), ex);
                }
                string nativeType = null;
                // The first entry that has a NativeTableType and passes the SY check against the
                // table name decides the result. Either array marker ends the scan with that
                // marker kept. Any other native type, Collection and View included, makes Find
                // return null. If no entry passes, a reference is still built with isArrayObject
                // false.
                foreach (CollectionInfo table in tables)
                {
                    if (null == table.Wx("NativeTableType"))
                    {
                        continue;
                    }
                    bool matches = StringHelper.SY(tableName, table.j());
                    if (!(matches))
                    {
                        continue;
                    }
                    matches = StringHelper.SY("____RELATIONAL_DATAMODEL_ARRAY", table.Wx("NativeTableType"));
                    if (matches)
                    {
                        nativeType = "____RELATIONAL_DATAMODEL_ARRAY";
                        break;
                    }
                    matches = StringHelper.SY("ArrayObject", table.Wx("NativeTableType"));
                    if (matches)
                    {
                        nativeType = "ArrayObject";
                        break;
                    }
                    matches = (StringHelper.SY("Collection", table.Wx("NativeTableType")) || StringHelper.SY("View", table.Wx("NativeTableType")));
                    if (matches)
                    {
                        return null;
                    }
                    return null;
                }
                // Only the ArrayObject marker sets isArrayObject; the relational array marker
                // leaves it false.
                result = new TableReference(name, node, ("ArrayObject".Equals(nativeType) ? (1) : (0)) != 0);
            }
            return result;
        }
        /// <summary>
        /// Reads the name one level below Path. Parse and Find only build a reference when
        /// Path.children is non-null.
        /// </summary>
        public string GetCollectionName()
        {
            string name = Path.children.xp(0).name;
            return name;
        }
        /// <summary>
        /// Joins the names below Path with a literal "." regardless of PeriodsSeparator, following
        /// children.xp(0) at each level; Path's own name is left out. For example, descendants b
        /// then c give "b.c".
        /// </summary>
        public string GetQualifiedName()
        {
            FieldPathNode current = Path;
            PathBuilder builder = new PathBuilder();
            do
            {
                current = current.children.xp(0);
                bool hasPrefix = (builder.c() > 0);
                if (hasPrefix)
                {
                    builder.MN(".");
                }
                builder.MN(current.name);
            }
            while ((((current.children) != null) && (current.children.Fx() > 0)));
            string result = builder.ToString();
            return result;
        }
        public bool IsArrayObject()
        {
            bool result = (isArrayObject);
            return result;
        }
    }
    /// <summary>
    /// Splits a find request's expressions into LocalColumns and ForeignColumns. Each node's index
    /// records its position in the request's list, so values read later land in the matching slot
    /// of a row.
    /// </summary>
    internal sealed class ColumnPairs
    {
        public readonly FieldPathNode[] LocalColumns;
        public readonly FieldPathNode[] ForeignColumns;
        private ColumnPairs(FieldPathNode[] localColumns, FieldPathNode[] foreignColumns) { LocalColumns = localColumns; ForeignColumns = foreignColumns; }
        public static ColumnPairs Create(FindRequest request, ConnectionSettings settings)
        {
            QueryShape shape = request.RF();
            ChunkList<FieldPathNode> localColumns = new ChunkList<FieldPathNode>();
            ChunkList<FieldPathNode> foreignColumns = new ChunkList<FieldPathNode>();
            SplitColumns(request.RW(), shape, localColumns, foreignColumns, settings);
            ColumnPairs result = new ColumnPairs(localColumns.L(), foreignColumns.L());
            return result;
        }
        private static void SplitColumns(DocumentList<Document> documents, QueryShape shape, ChunkList<FieldPathNode> localColumns, ChunkList<FieldPathNode> foreignColumns, ConnectionSettings settings)
        {
            for (int index = 0; (index < documents.j()); index++)
            {
                Document document = documents.c(index);
                // The built-in index column always goes to the foreign list, and the built-in
                // parent column always goes to the local list, read from _id. For example, a
                // request of [parent, index] gives a local _id node with index 0 and a foreign
                // index node with index 1.
                bool matches = document.Equals(settings.BuiltInIndexColumn);
                if (matches)
                {
                    FieldPathNode indexNode = FieldPathNode.ParsePaths(new string[] { settings.BuiltInIndexColumn }, new string[] { settings.BuiltInIndexColumn });
                    indexNode.index = (index);
                    foreignColumns.Add(indexNode);
                }
                else
                {
                    matches = document.Equals(settings.BuiltInParentColumn);
                    if (matches)
                    {
                        FieldPathNode idNode = FieldPathNode.ParsePaths(new string[] { "_id" }, new string[] { "_id" });
                        idNode.index = (index);
                        localColumns.Add(idNode);
                        continue;
                    }
                    FieldPathNode column;
                    // Group expressions use n() for both path arrays; other expressions pass K()
                    // first and n() second.
                    matches = ((document) is GroupExpression);
                    if (matches)
                    {
                        column = FieldPathNode.ParsePaths(new string[] { document.n() }, new string[] { document.n() });
                    }
                    else
                    {
                        column = FieldPathNode.ParsePaths(new string[] { document.K() }, new string[] { document.n() });
                    }
                    column.index = (index);
                    // An expression whose RN() owner passes the SY check against the request
                    // shape's G() goes to the foreign list, and one with any other owner goes to
                    // the local list. One with no owner goes to the foreign list.
                    matches = document.RN() != null;
                    if (matches)
                    {
                        QueryShape owner = document.RN();
                        matches = StringHelper.SY(owner.G(), shape.G());
                        if (matches)
                        {
                            foreignColumns.Add(column);
                        }
                        else
                        {
                            localColumns.Add(column);
                        }
                    }
                    else
                    {
                        foreignColumns.Add(column);
                    }
                }
            }
        }
    }
    /// <summary>
    /// For each completed document, writes one row per item of the node found at arrayPath, each
    /// row starting from the values of the root columns. rowValues is one shared array, refilled
    /// for every document and copied for every row.
    /// </summary>
    internal sealed class RowMaterializer : ValueWriterBase, IBsonReaderHandler
    {
        private readonly Object[] rowValues;
        private readonly BsonDocumentWriter writer;
        private readonly FieldPathNode arrayPath;
        private FieldPathNode[] rootColumns;
        private FieldPathNode[] arrayColumns;
        /// <summary>
        /// rowValues gets a slot for every column of both sets; for example, 2 array columns and 3
        /// root columns give 5 slots.
        /// </summary>
        public RowMaterializer(ConnectionSettings settings, IMessageBuffer buffer, FieldPathNode arrayPath, FieldPathNode[] arrayColumns, FieldPathNode[] rootColumns)
            : base(settings, buffer)
        {
            this.arrayPath = arrayPath;
            this.writer = new BsonDocumentWriter(this);
            this.arrayColumns = arrayColumns;
            this.rootColumns = rootColumns;
            this.rowValues = new Object[(this.arrayColumns.Length + this.rootColumns.Length)];
        }
        /// <summary>
        /// Every incoming byte goes to the writer, which builds the document list that FlushRow
        /// reads.
        /// </summary>
        public override void WriteBuffer(byte[] buffer, int offset, int count)
        {
            this.writer.WriteBytes(buffer, offset, count);
        }
        /// <summary>
        /// This and the other IBsonReaderHandler callbacks except FlushRow ignore their input.
        /// </summary>
        public void up(string value)
        {
        }
        /// <summary>
        /// Acts only when name is null. It takes the document at xp(count - 1), where count comes
        /// from GetDocument().Fx(), and returns early if arrayPath finds nothing, leaving that
        /// document in place. Otherwise it fills the shared values from rootColumns, emits one row
        /// per array item at positions 0, 1, 2 and so on, then clears and removes the document.
        /// </summary>
        public void FlushRow(string name)
        {
            bool hasName = (null != name);
            if (!hasName)
            {
                int count = this.writer.GetDocument().Fx();
                BsonNode document = this.writer.GetDocument().xp(count - (1));
                BsonNode arrayNode = DocumentValueReader.FindNode(document, arrayPath);
                if (null == arrayNode) return;
                BindValues(document, rootColumns, rowValues, options);
                int index = 0;
                while ((index < arrayNode.ChildCount()))
                {
                    BsonNode item = arrayNode.GetChildAt(index);
                    EmitRow(item, index, this.sink, arrayColumns, rowValues);
                    index++;
                }
                document.ClearChildren();
                this.writer.GetDocument().Remove(document);
            }
        }
        /// <summary>
        /// Nulls every slot first so no value from a previous document survives. Then each column
        /// is handed to WriteValueToArray with the array, the node and the StrictMode,
        /// SerializeDateTimeAsUnixTs and DocumentMapper settings.
        /// </summary>
        public static void BindValues(BsonNode node, FieldPathNode[] columns, Object[] values, ConnectionSettings settings)
        {
            for (int index = 0; (index < values.Length); index++)
            {
                values[index] = null;
            }
            for (int index = 0; (index < columns.Length); index++)
            {
                DocumentValueReader.WriteValueToArray(values, node, columns[index], settings.StrictMode, settings.SerializeDateTimeAsUnixTs, settings.DocumentMapper);
            }
        }
        /// <summary>
        /// Each row starts as a copy of baseValues, so rows never share an array. columns must hold
        /// at least one entry because columns[0] is read.
        /// </summary>
        public void EmitRow(BsonNode item, int position, IMessageBuffer buffer, FieldPathNode[] columns, Object[] baseValues)
        {
            Object[] row = new Object[(baseValues).Length];
            BufferUtility.v(baseValues, 0, row, 0, row.Length);
            // Unless the first column is named $ROOT, the item gets a type 16 child named after
            // the built-in index column and holding a one-based position, so position 0 reads as
            // 1.
            bool isRoot = (("$ROOT".Equals(columns[0].name)));
            if (!isRoot)
            {
                BsonNode indexNode = new BsonNode();
                indexNode.Type = 16;
                indexNode.Name = options.BuiltInIndexColumn;
                indexNode.Value = ((position + 1));
                item.AddChild(indexNode);
            }
            // A scalar item gets a child copy of itself named after its parent, so column paths
            // that use the array's name can read the scalar.
            bool isContainer = (((item.Type == 3) || (((item.Type == 4)))));
            if (!isContainer)
            {
                BsonNode valueNode = new BsonNode();
                valueNode.Type = item.Type;
                valueNode.Name = item.Parent.Name;
                valueNode.Value = item.Value;
                item.AddChild(valueNode);
            }
            for (int index = 0; (index < columns.Length); index++)
            {
                DocumentValueReader.WriteValueToArray(row, item, columns[index], options.StrictMode, options.SerializeDateTimeAsUnixTs, options.DocumentMapper);
            }
            buffer.VH(row);
        }
        public void Fx(int index, string name)
        {
        }
        public void FF(string name, int type)
        {
        }
        public void uJ(long value)
        {
        }
        public void uq(int value)
        {
        }
        public void uN(Decimal? value)
        {
        }
        public void uM(double? value)
        {
        }
        public void uu(bool value)
        {
        }
    }
    /// <summary>
    /// Rebuilds documents from reply bytes like RowMaterializer, but walks arrayPath step by step
    /// through type 3 and type 4 nodes. At the leaf step it writes one row per child, combining
    /// parent columns read from the whole document with child columns read from that child. A
    /// single indexNode is reused for every row.
    /// </summary>
    internal sealed class RowBinder : ValueWriterBase, IBsonReaderHandler
    {
        private readonly BsonDocumentWriter writer;
        private readonly FieldPathNode arrayPath;
        private FieldPathNode[] parentColumns;
        private FieldPathNode[] childColumns;
        private BsonNode indexNode;
        public RowBinder(ConnectionSettings settings, IMessageBuffer buffer, FieldPathNode arrayPath, FieldPathNode[] childColumns, FieldPathNode[] parentColumns) : base(settings, buffer)
        {
            this.arrayPath = arrayPath;
            this.parentColumns = parentColumns;
            this.childColumns = childColumns;
            this.writer = new BsonDocumentWriter(this);
        }

        public override void WriteBuffer(byte[] buffer, int offset, int count)
        {
            this.writer.WriteBytes(buffer, offset, count);
        }
        public void up(string value)
        {
        }
        /// <summary>
        /// Acts only when name is null, binding the document at xp(count - 1) against
        /// arrayPath.children.xp(0), then clearing and removing it.
        /// </summary>
        public void FlushRow(string name)
        {
            bool hasName = !((null == name));
            if (!hasName)
            {
                // The index node is created once, with type 16 and the built-in index column name,
                // and reused; each row sets its Value and attaches it to the current child.
                bool missing = ((this.indexNode) == null);
                if (missing)
                {
                    this.indexNode = new BsonNode();
                    this.indexNode.Type = 16;
                    this.indexNode.Name = options.BuiltInIndexColumn;
                }
                int count = this.writer.GetDocument().Fx();

                // 当前根对象使用末尾的元素作为顶级对象
                BsonNode document = this.writer.GetDocument().xp(count - (1));
                this.BindRow(document, this.arrayPath.children.xp(0));
                document.ClearChildren();
                this.writer.GetDocument().Remove(document);
            }
        }
        /// <summary>
        /// Starts with an empty values array and an index of 1, so every row gets a fresh array and
        /// numbering begins at 1.
        /// </summary>
        public void BindRow(BsonNode document, FieldPathNode path)
        {
            BindNode(document, document, path, new Object[0], 1);
        }
        // 添加根对象下面的每个对象
        protected internal void BindNode(BsonNode root, BsonNode node, FieldPathNode path, Object[] values, int index)
        {
            bool named = !((node.Name == null));
            if (!named)
            {
                for (int i = 0; (i < node.ChildCount()); i++)
                {
                    BsonNode child = node.GetChildAt(i);
                    BindNode(root, child, path, values, index);
                }
                return;
            }
            bool matches = node.Name.Equals(path.name);
            if (!(matches))
            {
                return;
            }
            if (!(path.isLeaf))
            {
                FieldPathNode next = path.children.xp(0);
                if (node.Type == 3)
                {
                    for (int i = 0; (i < node.ChildCount()); i++)
                    {
                        BindNode(root, node.GetChildAt(i), next, values, index);
                    }
                }
                else if (node.Type == 4)
                {
                    for (int i = 0; (i < node.ChildCount()); i++)
                    {
                        BsonNode item = node.GetChildAt(i);
                        for (int j = 0; (j < item.ChildCount()); j++)
                        {
                            BindNode(root, item.GetChildAt(j), next, values, index);
                        }
                    }
                }
                return;
            }
            for (int i = 0; (i < node.ChildCount()); i++)
            {
                BsonNode child = node.GetChildAt(i);
                // values is empty when reached from BindRow, so each row is a fresh array sized
                // for child plus parent columns. A non-empty values array would instead be copied,
                // so the caller's array is never written.
                bool hasValues = (((values) != null) && ((values).Length > 0));
                Object[] row;
                if (!(hasValues))
                {
                    row = new Object[this.childColumns.Length + this.parentColumns.Length];
                }
                else
                {
                    row = new Object[(values).Length];
                    BufferUtility.v(values, 0, row, 0, row.Length);
                }
                // Parent columns are read from the root document, so every row from one document
                // repeats the same parent values.
                FieldPathNode[] columns = parentColumns;
                int position = 0;
                while ((position < columns.Length))
                {
                    FieldPathNode column = columns[position];
                    DocumentValueReader.WriteValueToArray(row, root, column, options.StrictMode, options.SerializeDateTimeAsUnixTs, options.DocumentMapper);
                    position++;
                }
                // Post-increment numbers the children 1, 2, 3 and so on. index is a local copy, so
                // each leaf node reached restarts at the value BindRow passed, which is 1.
                this.indexNode.Value = (index++);
                child.AddChild(indexNode);
                bool isObject = (child.Type == 3);
                // For a child that is not type 3, each child column is written straight into
                // row[column.index]. It gets the index value when the node at its children.xp(0)
                // is named after the built-in index column, and the child's own value otherwise.
                // Type 3 children are read through WriteValueToArray instead.
                if (!(isObject))
                {
                    columns = childColumns;
                    position = 0;
                    while ((position < columns.Length))
                    {
                        FieldPathNode column = columns[position];
                        FieldPathNode first = column.children.xp(0);
                        bool isIndex = first.name.Equals(options.BuiltInIndexColumn);
                        if (isIndex)
                        {
                            row[column.index] = indexNode.Value;
                        }
                        else
                        {
                            row[column.index] = child.Value;
                        }
                        position++;
                    }
                }
                else
                {
                    columns = childColumns;
                    position = 0;
                    while ((position < columns.Length))
                    {
                        FieldPathNode column = columns[position];
                        DocumentValueReader.WriteValueToArray(row, child, column, options.StrictMode, options.SerializeDateTimeAsUnixTs, options.DocumentMapper);
                        position++;
                    }
                }
                // Each child yields exactly one row sent to the sink.
                this.sink.VH(row);
            }
        }
        public void Fx(int index, string name)
        {
        }
        public void FF(string name, int type)
        {
        }
        public void uJ(long value)
        {
        }
        public void uq(int value)
        {
        }
        public void uN(Decimal? value)
        {
        }
        public void uM(double? value)
        {
        }
        public void uu(bool value)
        {
        }
    }
    /// <summary>
    /// Fetches the whole sample on the first DW call. FetchNodes sends one find carrying the
    /// filters, RowScanDepth and a CountSkip value, then keeps sending getMore while the cursor id
    /// is non-zero, detaching each batch's documents. DW and DR then step through that in-memory
    /// list.
    /// </summary>
    internal class BatchCursor : ISampleSource
    {
        protected internal readonly MongoConnection connection;
        protected internal readonly string collectionName;
        protected internal readonly string databaseName;
        protected internal static readonly FieldPathNode ObjectPath;
        protected internal static readonly FieldPathNode ArrayPath;
        protected internal static readonly FieldPathNode CursorIdPath;
        protected internal readonly ConnectionSettings session;
        protected internal readonly ReplyReassembler context;
        protected internal readonly DocumentList<Document> filters;
        protected internal readonly byte[] readBuffer = new byte[4096];
        private ResultCursor2 cursor;
        public BatchCursor(MongoConnection connection, string collectionName, string databaseName)
            : this(connection, collectionName, databaseName, new DocumentList<Document>())
        {
        }
        public BatchCursor(MongoConnection connection, string collectionName, string databaseName, DocumentList<Document> filters)
        {
            this.connection = connection;
            this.collectionName = collectionName;
            this.filters = filters;
            this.databaseName = databaseName;
            session = connection.GetSettings();
            context = connection.GetSessionState();
        }
        protected internal virtual ChunkList<BsonNode> FetchNodes()
        {
            // The CountSkip result and RowScanDepth are both put on the query state as character
            // literals.
            int skip = FindCommandCursor.CountSkip(connection, session, collectionName, databaseName);
            QueryState state = new QueryState(null);
            state.FY(filters);
            state.WS(QueryShape.d(null, collectionName, databaseName).d());
            state.t(new LiteralExpression(new TypedValue(ValueKind.ENT_CHAR, session.RowScanDepth.ToString())));
            state.c(new LiteralExpression(new TypedValue(ValueKind.ENT_CHAR, skip.ToString())));
            FindOperation operation = new FindOperation(null, session);
            operation.ApplyContext(state);
            BsonDocumentWriter reply = new CommandClient(connection).SendRawCommand(collectionName, operation);
            BsonNode batch = DocumentValueReader.FindNode(reply.GetDocument().xp(0), ObjectPath);
            BsonNode cursorId = DocumentValueReader.FindNode(reply.GetDocument().xp(0), CursorIdPath);
            ChunkList<BsonNode> nodes = new ChunkList<BsonNode>();
            // A missing or empty first batch adds nothing, but the getMore loop still starts from
            // the id in the first reply.
            bool hasItems = !((null == batch) || (batch.ChildCount() <= 0));
            if (hasItems)
            {
                DetachNodes(batch);
                nodes.m(batch.GetChildList());
            }
            while (true)
            {
                // The loop ends when the id from Sq, with 0 as default, is zero, or when a reply
                // has no next batch. An empty next batch adds nothing but does not stop the loop.
                long id = StringHelper.Sq(string.Concat(cursorId.Value), 0L);
                hasItems = !(0 == id);
                if (!hasItems)
                {
                    break;
                }
                reply = new CommandClient(connection).SendGetMore(collectionName, databaseName, id);
                BsonNode nextBatch = DocumentValueReader.FindNode(reply.GetDocument().xp(0), ArrayPath);
                cursorId = DocumentValueReader.FindNode(reply.GetDocument().xp(0), CursorIdPath);
                hasItems = (null != nextBatch);
                if (!(hasItems))
                {
                    break;
                }
                hasItems = nextBatch.ChildCount() <= 0;
                if (!(hasItems))
                {
                    DetachNodes(nextBatch);
                    nodes.m(nextBatch.GetChildList());
                }
            }
            ChunkList<BsonNode> result = nodes;
            return result;
        }
        /// <summary>
        /// Clears the parent link of the batch, of each document and of each top-level field, and
        /// clears each document's name. Fields nested deeper keep their parents.
        /// </summary>
        protected internal static void DetachNodes(BsonNode batch)
        {
            bool present = !((null == batch));
            if (present)
            {
                batch.Parent = null;
                for (int i = 0; (i < batch.ChildCount()); i++)
                {
                    BsonNode document = batch.GetChildAt(i);
                    document.Parent = null;
                    document.Name = null;
                    for (int j = 0; (j < document.ChildCount()); j++)
                    {
                        BsonNode field = document.GetChildAt(j);
                        field.Parent = null;
                    }
                }
            }
        }
        /// <summary>
        /// The first call runs FetchNodes, so every command is sent then; later calls only ask the
        /// in-memory cursor.
        /// </summary>
        public bool DW()
        {
            bool result;
            bool started = !((null == this.cursor));
            if (!started)
            {
                this.cursor = new ResultCursor2((this.FetchNodes()));
            }
            result = cursor.HasNext();
            return result;
        }
        public BsonNode DR()
        {
            BsonNode node = this.cursor.Next();
            return node;
        }
        /// <summary>
        /// The three path trees are parsed once and shared with SingleBatchCursor; FirstBatchPath
        /// and NextBatchPath come from CollectionSchemaBase.
        /// </summary>
        static BatchCursor()
        {
            ObjectPath = FieldPathNode.ParsePaths(CollectionSchemaBase.FirstBatchPath, CollectionSchemaBase.FirstBatchPath);
            ArrayPath = FieldPathNode.ParsePaths(CollectionSchemaBase.NextBatchPath, CollectionSchemaBase.NextBatchPath);
            CursorIdPath = FieldPathNode.ParsePaths(new string[]{"cursor.id"}, new string[]{"cursor.id"});
        }
    }
    /// <summary>
    /// Runs the same find-then-getMore loop as BatchCursor, but without the skip and RowScanDepth
    /// values and with a shape built from databaseName alone.
    /// </summary>
    internal sealed class SingleBatchCursor : BatchCursor
    {
        public SingleBatchCursor(MongoConnection connection, string collectionName, string databaseName)
            : base(connection, collectionName, databaseName)
        {
        }
        protected internal override ChunkList<BsonNode> FetchNodes()
        {
            int requestId = connection.NextRequestId();
            QueryState state = new QueryState(null);
            state.FY(filters);
            state.WS(QueryShape.j(databaseName).d());
            OperationBase operation = new FindOperation(null, session);
            operation.ApplyContext(state);
            BsonDocumentWriter reply = new CommandClient(connection).SendRawCommand(collectionName, operation);
            ChunkList<BsonNode> nodes = new ChunkList<BsonNode>();
            BsonNode batch = DocumentValueReader.FindNode(reply.GetDocument().xp(0), ObjectPath);
            BsonNode cursorId = DocumentValueReader.FindNode(reply.GetDocument().xp(0), CursorIdPath);
            // A missing first batch returns the empty list before any getMore is sent.
            bool missing = (null == batch);
            if (missing)
            {
                return nodes;
            }
            if (batch.ChildCount() > 0)
            {
                DetachNodes(batch);
                nodes.m(batch.GetChildList());
            }
            while (true)
            {
                long id = StringHelper.Sq(string.Concat(cursorId.Value), 0L);
                if (0 == id)
                {
                    break;
                }
                reply = new CommandClient(connection).SendGetMore(collectionName, databaseName, id);
                BsonNode nextBatch = DocumentValueReader.FindNode(reply.GetDocument().xp(0), BatchCursor.ArrayPath);
                cursorId = DocumentValueReader.FindNode(reply.GetDocument().xp(0), BatchCursor.CursorIdPath);
                if (null == nextBatch)
                {
                    break;
                }
                if (nextBatch.ChildCount() > 0)
                {
                    DetachNodes(nextBatch);
                    nodes.m(nextBatch.GetChildList());
                }
            }
            return nodes;
        }
    }
    /// <summary>
    /// Wraps a SampleSchemaGenerator, giving it a sample source before each read: the injected
    /// SampleSource if one is set, otherwise a new CollectionCursor. Views are listed separately
    /// for GetFallbackFields.
    /// </summary>
    internal sealed class ViewAwareSchemaProvider : CollectionSchemaBase
    {
        private readonly CollectionSchemaBase innerGenerator;
        public ViewAwareSchemaProvider(MongoConnection connection, string collectionName) : base(connection, collectionName)
        {
            this.innerGenerator = new SampleSchemaGenerator(Connection, CollectionName);
        }
        protected internal override ColumnDefinition[] ReadSampleColumns(string schema, string table)
        {
            ISampleSource source;
            bool useDefault = ((this.SampleSource) == null);
            if (!useDefault)
            {
                source = this.SampleSource;
            }
            else
            {
                // Whatever RowScanDepth is, the same CollectionCursor over schema and table is
                // built.
                useDefault = !(((this.Options).RowScanDepth == -1));
                if (!useDefault)
                {
                    source = new CollectionCursor(Connection, schema, table);
                }
                else
                {
                    source = new CollectionCursor(Connection, schema, table);
                }
            }
            innerGenerator.SetSampleSource(source);
            ColumnDefinition[] result = this.innerGenerator.ReadSampleColumns(schema, table);
            return result;
        }
        /// <summary>
        /// context must be a FindRequest, or the cast throws. The default cursor is built from
        /// schema and request.c() and carries the request's RW() filters, so sampling follows the
        /// query.
        /// </summary>
        protected internal override ColumnDefinition[] ReadResultColumns(string schema, Object context)
        {
            FindRequest request = (FindRequest)(context);
            ISampleSource source;
            bool useDefault = ((this.SampleSource) == null);
            if (!useDefault)
            {
                source = this.SampleSource;
            }
            else
            {
                source = new CollectionCursor(Connection, schema, request.c());
                ((CollectionCursor)(source)).SetFilters(request.RW());
            }
            innerGenerator.SetSampleSource(source);
            ColumnDefinition[] result = this.innerGenerator.ReadResultColumns(schema, context);
            return result;
        }
        /// <summary>
        /// Servers below Version3_3_4 get an empty array. Otherwise listCollections is opened with
        /// name and type columns for the schema, rows whose type passes SY with "VIEW" are kept,
        /// and each becomes a VIEW CollectionInfo. For example, three listed collections with one
        /// view give an array of length 1.
        /// </summary>
        protected internal override CollectionInfo[] GetFallbackFields(string schema)
        {
            ResultEnumerator rows;
            bool supported = ((this.Options).MinServerVersion.CompareTo(ServerVersion.Version3_3_4) >= 0);
            if (!supported)
            {
                return new CollectionInfo[0];
            }
            rows = new CommandClient(Connection).OpenCursor("listCollections", FieldPathNode.ParseNodeArray(new string[]{"name", "type"}, new string[]{"name", "type"}), new object[]{schema});
            ChunkList<string> views = new ChunkList<string>();
            while (rows.MoveNext())
            {
                string type = (string)rows.GetValue(1);
                supported = !StringHelper.SY("VIEW", type);
                if (supported) continue;
                views.Add((string)rows.GetValue(0));
            }
            CollectionInfo[] result = new CollectionInfo[views.Fx()];
            for (int index = 0; (index < result.Length); index++)
            {
                string viewName = views.xp(index);
                CollectionInfo info = new CollectionInfo(CollectionName, schema, viewName, "VIEW", null, null, false, CollectionSchemaBase.SpecialTypeNames);
                result[index] = info;
            }
            return result;
        }
    }
    /// <summary>
    /// Streams documents one batch at a time. The first DW sends a find and keeps the first batch
    /// and the cursor id; when a batch runs out, DW sends one getMore and continues with its batch.
    /// Unlike BatchCursor, it leaves RowScanDepth off the query when it is zero or less.
    /// </summary>
    internal sealed class CollectionCursor : ISampleSource
    {
        private static readonly FieldPathNode FirstBatchNode = FieldPathNode.ParsePaths(CollectionSchemaBase.FirstBatchPath, CollectionSchemaBase.FirstBatchPath);
        private static readonly FieldPathNode NextBatchNode = FieldPathNode.ParsePaths(CollectionSchemaBase.NextBatchPath, CollectionSchemaBase.NextBatchPath);
        private static readonly FieldPathNode CursorIdNode = FieldPathNode.ParsePaths(new string[]{"cursor.id"}, new string[]{"cursor.id"});
        private readonly MongoConnection connection;
        private readonly string collectionName;
        private readonly string databaseName;
        /// <summary>
        /// Id node from the latest reply, read when the current batch is used up.
        /// </summary>
        private BsonNode cursorId;
        private ResultCursor2 batchCursor;
        private DocumentList<Document> filters = new DocumentList<Document>();
        public CollectionCursor(MongoConnection connection, string collectionName, string databaseName)
        {
            this.connection = connection;
            this.collectionName = collectionName;
            this.databaseName = databaseName;
        }
        /// <summary>
        /// Filters only take effect if set before the first DW call, since the find is built then.
        /// </summary>
        public void SetFilters(DocumentList<Document> filters)
        {
            this.filters = filters;
        }
        public bool DW()
        {
            bool started = !((null == batchCursor));
            if (!started)
            {
                int skip = FindCommandCursor.CountSkip(connection, connection.GetSettings(), collectionName, databaseName);

                QueryState state = new QueryState(null);
                state.FY(filters);
                state.WS(QueryShape.d(null, collectionName, databaseName).d());
                // A RowScanDepth of zero or less adds no value to the query state; the skip value
                // is added in every case.
                started = ((connection.GetSettings().RowScanDepth) <= 0);
                if (!started)
                {
                    state.t(new LiteralExpression(new TypedValue(ValueKind.ENT_CHAR, connection.GetSettings().RowScanDepth.ToString())));
                }
                state.c(new LiteralExpression(new TypedValue(ValueKind.ENT_CHAR, skip.ToString())));

                FindOperation operation = new FindOperation(null, connection.GetSettings());
                operation.ApplyContext(state);
                BsonDocumentWriter reply = new CommandClient(connection).SendRawCommand(collectionName, operation);
                BsonNode batch = DocumentValueReader.FindNode(reply.GetDocument().xp(0), FirstBatchNode);
                this.cursorId = (DocumentValueReader.FindNode(reply.GetDocument().xp(0), CursorIdNode));
                // A missing or empty first batch returns false without creating batchCursor, so a
                // later DW call sends the find again.
                started = (null == batch || (0 == batch.ChildCount()));
                if (!(started))
                {
                    DetachNodes(batch);
                    batchCursor = new ResultCursor2(batch.GetChildList());
                }
                else
                {
                    return (false);
                }
            }
            // While the current batch still has items, DW returns true without contacting the
            // server.
            started = !((batchCursor.HasNext()));
            if (!started)
            {
                return (true);
            }
            // Only one getMore is tried per used-up batch. A zero id, or a missing or empty next
            // batch, ends the stream with false.
            long id = StringHelper.Sq(string.Concat(cursorId.Value), 0L);
            started = ((0 == id));
            if (!started)
            {
                BsonDocumentWriter reply = new CommandClient(connection).SendGetMore(collectionName, databaseName, id);
                BsonNode batch = DocumentValueReader.FindNode(reply.GetDocument().xp(0), NextBatchNode);
                this.cursorId = DocumentValueReader.FindNode(reply.GetDocument().xp(0), CursorIdNode);
                started = (null == batch || (0 == batch.ChildCount()));
                if (!started)
                {
                    DetachNodes(batch);
                    batchCursor = new ResultCursor2(batch.GetChildList());
                    return (batchCursor.HasNext());
                }
                else
                {
                    return (false);
                }
            }
            return (false);
        }
        private static void DetachNodes(BsonNode batch)
        {
            bool present = !((null == batch));
            if (present)
            {
                batch.Parent = null;
                for (int i = 0; (i < batch.ChildCount()); i++)
                {
                    BsonNode document = batch.GetChildAt(i);
                    document.Parent = null;
                    document.Name = null;
                    for (int j = 0; (j < document.ChildCount()); j++)
                    {
                        BsonNode field = document.GetChildAt(j);
                        field.Parent = null;
                    }
                }
            }
        }
        /// <summary>
        /// Valid only after a DW call that returned true; it returns the next node of the current
        /// batch.
        /// </summary>
        public BsonNode DR()
        {
            BsonNode node = this.batchCursor.Next();
            return node;
        }
    }
}
