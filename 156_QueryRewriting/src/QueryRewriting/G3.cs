/*
 * Declares the internal interfaces this program's writers, cursors, tree nodes, tables and record
 * sources are typed against, and one part of PathAwareEmitter, a JsonItemStream that builds a
 * slash-separated path for each JSON token as it arrives. SetPathMap scans the keys of pathNameMap
 * once and sets the flags d and j, which later decide which lookups EmitValue tries. WriteValue
 * and WriteText extend or rebuild the paths held in c and, for the outer root, in y, before values
 * are emitted. Paths found in pathNameMap are written to output under their mapped column name.
 * When numbering is on, TrackNumbering also writes counter columns held in w. After any exception
 * is stored in pendingError, later writes do nothing.
 */
namespace QueryRewriting
{
    internal interface IJsonEmitter : IStreamWriter2
    {
        void WriteNameValue(string name, int index, string value);
        void WriteIndexedValue(int index, string value);
        void WriteDepthValue(int depth, string value);
        void Flush();
        void WriteEscapedValue(int index, string value);
        void WriteNumberValue(int index, string value);
        void WriteRecord(string name, string type, string value, string format, int size, string prefix, string suffix, string label, string path, string extra);
        void WriteHeaderEntry(string name, string type, string value, int size, string format);
        void WriteFlaggedEntry(string name, string value, bool[] flags);
        void WriteMarkedEntry(string name, string type, string value, string format, bool[] flags);
        void Finish();
        void SkipLevels(int count);
        void WriteArrayRecord(int index, string name, string type, string value, string format, string[] items, string label, long length, bool[] flags);
        void WriteBinaryBlock(int index, string name, string type, long offset, int length, byte[] data, bool[] flags);
        void WriteFlagEntry(int index, string name, string value, bool flag);
    }

    internal interface IJsonStateSink
    {
        void BeginElement(string name);
        void EndElement();
        void WriteText(string text);
        void WriteAttribute(int index, string value);
        void WriteRaw(string text);
        void WriteName(string name);
        void Reset();
        void WriteValue(string value);
    }

    internal interface IJsonSession : IQuerySource
    {
        ICollectionNode CreateWriter(QueryNode node, IWriterCursor cursor, SelectQuery query, JoinKind kind);
        IItemCollection CreateContext(IStateNode state, int index, bool flag);
        ConnectionBase GetState();
        IKeyStoreSource GetNode(CacheRequest request);
        TopOfChainIterator GetOptions();
        void SetNode(CacheRequest request);
        IQueryOptions GetScope();
        IStateNode CreateScope(CacheRequest request, ICommandText command, BindParameterList parameters, WriterOptions options);
        IItemCollection CreateSibling(CacheRequest request, BindParameterList parameters, int index);
    }

    /// <summary>
    /// The type parameters line up with IMapper, so VisitWith can pass this visitable and an item
    /// of the same T to the mapper's Select.
    /// </summary>
    internal interface IVisitable<T>
    {
        void VisitWith<TResult>(IMapper<TResult, T> mapper);
        IVisitable<T> Clone();
    }

    internal interface IPathJoiner
    {
        string Combine(string[] first, string[] second);
        string ToText();
    }

    internal interface IJsonRecordSink
    {
        void WriteKeyed(string key, int index, string value);
        void Indent(int level);
        void WriteLine(int index, string text);
        void WriteEntry(string key, string value);
        void WriteSpan(int index, string text, int length);
        void WriteTyped(int type, string value);
        void WriteBytes(byte[] data, string name, string type, string format, bool[] flags);
        void WriteString(string value);
        void WriteInteger(int value);
        void WriteBinary(int index, long offset, int length, byte[] data, bool last);
    }

    internal interface ICountedList
    {
        int GetCount();
        void SetCount(int count);
        void AddItem(ColumnExpression2 item);
        ResultList<ColumnExpression2> GetItems();
    }

    internal interface IAttachable : ICollectionNode
    {
        void Attach(IBranchNode node);
    }

    internal interface IWriterCursor
    {
        IStateNode GetRoot();
        ConnectionBase GetCurrent();
        BindParameterList GetParent();
        int GetDepth();
        QueryPlanner GetPath();
        WriterOptions GetLocation();
        BindParameter FindChild(string name);
        SelectQuery GetSettings();
        TableMetaDataResolver GetBuffer();
        IQueryOptions GetStack();
        ValueConverter2 Push(bool create);
        IValueConverter2 Pop(bool create);
        bool IsEmpty();
        IOrderedCursor GetComparer();
        bool HasValue();
        bool IsOpen();
        void SetOpen(bool open);
        PropertyDictionary<string, object> GetProperties();
        void RegisterHandler(string name, ProcedureCall call, KeySliceSource source);
        bool ContainsName(string name);
        void RemoveName(string name);
        bool HasKey(string key);
        int GetAt(int index);
        void ResetCursor();
        void SetAt(int index);
        bool IsSameItem(ColumnExpression2 first, ColumnExpression2 second);
    }

    /// <summary>
    /// Select receives both the visitable and one of its items, so a mapper can read the container
    /// as well as the element it maps.
    /// </summary>
    internal interface IMapper<TResult, TSource>
    {
        TResult Select(IVisitable<TSource> source, TSource item);
    }

    internal interface IIndexedItem : IObjectHolder2
    {
        IIndexedItem WithIndex(int index);
        int GetIndex();
        bool IsValid();
    }

    internal interface ISortableList : IItemList
    {
        int Compare(ISortableList other, IWriterCursor cursor);
        ISortableList Duplicate();
        void Merge(ISortableList other);
    }

    internal interface IBranchNode : IItemCollection
    {
        void AddRange(ColumnInfo2[] columns);
        void SetChildren(ResultList<IItemList> children);
        bool IsClosed();
        void Close();
    }

    /// <summary>
    /// CanMerge, ApplyMerge and ExpandMerge take the same pair of dictionaries, keyed by string, so
    /// one set of tables can be passed through the whole merge sequence.
    /// </summary>
    internal interface IMergeNode : ITreeNode, IValueHolder
    {
        ResultList<ITreeNode> Transform(ResultList<ITreeNode> nodes);
        IObjectHolder2 Choose(IItemList first, IItemList second, int index);
        string GetName();
        string GetLabel2();
        bool CanMerge(PropertyDictionary<string, ITableNode> tables, PropertyDictionary<string, ITable<IOrderedItems, IItemList>> lookups);
        void ApplyMerge(IItemList items, int index, PropertyDictionary<string, ITableNode> tables, PropertyDictionary<string, ITable<IOrderedItems, IItemList>> lookups);
        ResultList<IItemList> ExpandMerge(IWriterCursor cursor, int index, PropertyDictionary<string, ITableNode> tables, PropertyDictionary<string, ITable<IOrderedItems, IItemList>> lookups);
        void ResetAll();
        void SetLevel(int level);
        bool IsReady();
    }

    /// <summary>
    /// Extends the standard IComparer, so an implementation can be handed to List.Sort or
    /// Array.Sort for NodeEntry values, and GetCursor exposes the cursor it compares with.
    /// </summary>
    internal interface IPathComparer : System.Collections.Generic.IComparer<NodeEntry>
    {
        IWriterCursor GetCursor();
    }

    internal interface IFieldWriter2
    {
        void WriteIndexName(int index, string name);
        void WriteTriple(string name, int index, string value);
        void WriteBlob(byte[] data, bool last);
        void WriteOrdinal(int index, string name);
        void WriteCount(int count, string name);
        void CloseField();
        void WriteFormatted(byte[] data, string name, string type, string format, bool[] flags);
        void WriteToken(string token);
    }

    internal interface IInfoHolder
    {
        JoinKind GetInfo();
        IItemList GetTarget();
        IItemList MergeItems(IItemList first, IItemList second);
    }

    internal interface ICollectionNode
    {
        void WriteRange(int start, int end, int offset, int count);
        ICapacityInfo GetEnumerator2();
        int GetLength();
        void Load(IWorkspaceModel model, int index, ColumnInfo2[] columns);
        void SetEnabled(bool enabled);
        void CopyFrom(ICollectionNode source);
        bool ValidateFlag(bool flag);
        ResultList<IItemList> FilterItems(ResultList<IItemList> items);
        ResultList<IItemList> GetItems();
        int GetSize();
        ColumnInfo3[] GetSlots();
        bool ToggleFlag(bool flag);
        bool IsFull();
        bool IsEmptyNode();
        void Bind(IMessageSink sink);
        IItemList Wrap(IItemList items);
        void Assign(SelectQuery query);
        JoinKind GetNodeInfo();
        void Store(IWorkspaceModel model);
    }

    internal interface ICapacityInfo
    {
        int GetCapacity();
        IItemList GetItemAt(int index);
    }

    internal interface IValueWriter
    {
        void WriteNamed(string name, int index, string value);
        void WriteCounter(int count);
        void WriteIdentified(int id, string value);
        void WriteLabel(string label);
        void WriteSegment(int index, string text);
        void WriteStream(byte[] data, string name, string type, string format, bool[] flags);
        void WriteMarker(string marker);
        void WriteDepth(int depth);
        void WriteChunk(int index, long offset, int length, byte[] data);
    }

    internal interface IRecordWriter3
    {
        void WriteTag(string tag, int index, string value);
        void WriteLevel(int level);
        void WriteSlot(int slot, string value);
        void WriteAnnotation(int index, string text);
        void WriteData(byte[] data, string name, string type, string format, bool[] flags);
        void WriteMessage(string message);
        void WriteMark(int mark);
        void WriteBlock(int index, long offset, int length, byte[] data);
    }

    internal interface IHeadedList : IItemList
    {
        void Detach();
        IItemList GetHead();
        void Link(IItemList items);
        int GetHashCode();
        int GetRank();
    }

    /// <summary>
    /// A generic key/value table; ITableNode fixes both type parameters, so its inherited Replace22
    /// and GetValue22 work on sorted item lists.
    /// </summary>
    internal interface ITable<TKey, TValue>
    {
        void Replace22(TKey key, TValue value);
        TValue GetValue22(TKey key);
        System.Collections.Generic.ICollection<TValue> GetValues();
        System.Collections.Generic.ICollection<TKey> GetKeys();
        void Clear();
    }

    internal interface IStateNode : CacheRequest, IDisposableNode
    {
        void SetState(WriterOptions options);
        WriterOptions GetOptions();
        bool IsActive();
        void SetSettings(SelectQuery query);
        SelectQuery GetSettingsBag();
        void RegisterBranch(string name, IBranchNode branch);
        IBranchNode FindBranch(string name);
        CacheRequest GetNode();
        PropertyDictionary<object, PropertyDictionary<string, object>> GetNodeProperties();
        void BindResolved(SelectQuery query, Expression expression);
        Expression Resolve(SelectQuery query);
        IBranchSet OpenNamed(string name, IItemCollection items);
        IBranchSet CloseNamed(string name);
        ResultList<SelectQuery> GetSettingsList();
        ResultList<Expression2> GetNames(string name);
    }

    /// <summary>
    /// Extends the standard IComparer over DecisionNode, so it can be passed directly to the
    /// framework's sort methods.
    /// </summary>
    internal interface IOrderedCursor : System.Collections.Generic.IComparer<DecisionNode>
    {
        void Reset();
        void Sort();
    }

    internal interface ISortedList : IItemList
    {
        bool IsSorted();
        void Reverse();
        ISortedItemList GetSortedCopy();
    }

    internal interface IMemberList : ISortedList, IItemList, System.Collections.Generic.IList<IObjectHolder2>, System.Collections.Generic.ICollection<IObjectHolder2>, System.Collections.Generic.IEnumerable<IObjectHolder2>, System.Collections.IEnumerable
    {
        ResultList<IItemList> GetMembers();
    }

    /// <summary>
    /// Binds ITable to ISortedItemList keys and ISortedList values; PutEntry and GetEntry use that
    /// same key/value pairing.
    /// </summary>
    internal interface ITableNode : ITable<ISortedItemList, ISortedList>
    {
        void PutEntry(ISortedItemList key, ISortedList value);
        ISortedList GetEntry(ISortedItemList key);
        bool HasEntries();
        void SetKeys(ResultList<ISortedItemList> keys);
    }

    internal interface IProcessor
    {
        void Apply(ITreeNode node);
        bool IsBusy();
        IItemList ProcessItem(IItemList items);
        bool IsDone();
        bool TryGroup(IItemList first, IItemList second, ResultList<IItemList> groups);
        bool SetFlagged(bool flagged);
        void AddGroup(IItemList items, ResultList<IItemList> groups);
    }

    internal interface IValueHolder
    {
        void PushValue(object value);
        bool HasValue(object value);
        bool HasAllValues(ResultList<object> values);
    }

    internal interface ILeafNode : ITreeNode, IValueHolder, IObjectHolder2
    {
        bool IsLeaf();
        bool IsBranch();
    }

    internal interface ITreeNode : IValueHolder
    {
        string GetKey();
        ITreeNode Copy();
        void Swap(ILeafNode first, ILeafNode second);
        ResultList<ILeafNode> GetChildren();
        bool IsRoot();
        bool HasChildren();
        bool IsHidden();
        bool IsSelected();
        bool IsExpanded();
        bool IsVisible();
        bool IsDirty();
        bool IsLocked();
        bool IsNew();
        void SetTable(ITableNode table);
        string GetLabel();
        string GetCaption();
        int GetOrdinal();
        void SetOrdinal(int ordinal);
        int GetWidth();
        void SetWidth(int width);
        ColumnInfo3 GetRange(int start, int end);
        void Enter(IWriterCursor cursor);
        IObjectHolder2 FindItem(IItemList items);
        IObjectHolder2 FindOwner(IItemList items);
        ITreeNode[] GetAncestors();
        bool Matches(ITreeNode other, IWriterCursor cursor);
        void AddItem(IObjectHolder2 item);
        IObjectHolder2 GetFirst();
        void Normalize();
    }

    internal interface IFlaggedNode : ILeafNode, ITreeNode, IValueHolder, IObjectHolder2
    {
        void SetFlagged(IItemList items, bool flagged);
        bool IsFlagged();
        bool IsChecked();
    }

    /// <summary>
    /// Extends IList of IObjectHolder2, so any implementation also supports indexing, Count, Add
    /// and foreach from the standard collection interfaces.
    /// </summary>
    internal interface IItemList : System.Collections.Generic.IList<IObjectHolder2>, System.Collections.Generic.ICollection<IObjectHolder2>, System.Collections.Generic.IEnumerable<IObjectHolder2>, System.Collections.IEnumerable
    {
        int GetPosition();
        int GetLength();
        IObjectHolder2 GetItemAt(int index);
        void AddItem(IObjectHolder2 item);
        void RemoveItem(IObjectHolder2 item);
        IItemList Copy();
        void Append(IItemList items);
        int GetDepth();
        void TrimTo(int length);
    }

    internal interface IOrderedItems : System.Collections.Generic.IList<IObjectHolder2>, System.Collections.Generic.ICollection<IObjectHolder2>, System.Collections.Generic.IEnumerable<IObjectHolder2>, System.Collections.IEnumerable, IObjectHolder2
    {
        int GetPosition();
        IObjectHolder2 GetItemAt(int index);
        void AddItem(IObjectHolder2 item);
        int CompareItems(IOrderedItems other, IWriterCursor cursor);
        void SetReversed(bool reversed);
    }

    internal interface ISortedItemList : IOrderedItems, System.Collections.Generic.IList<IObjectHolder2>, System.Collections.Generic.ICollection<IObjectHolder2>, System.Collections.Generic.IEnumerable<IObjectHolder2>, System.Collections.IEnumerable, IObjectHolder2
    {
        ISortedItemList WithOrder(bool ascending);
    }

    internal interface IFieldEmitter2 : IStreamWriter2
    {
        void WriteKeyValue(int index, string value);
        void WriteQualified(string name, int index, string value);
        void WriteBuffer(byte[] data, bool last);
        void WriteIndexed(int index, string value);
        void WriteEnd(int index, string value);
        void Complete();
    }

    internal interface IResolver2
    {
        Expression Resolve(Expression2 node);
        bool CanResolve(Expression2 node);
    }

    internal interface IBranchWriter : IItemCollection, IRevisionCounter
    {
        void WriteValues(object[] values);
        void WriteText2(string text);
    }

    internal interface IBranchSet : IItemCollection, IRevisionCounter
    {
        IBranchWriter GetBranch(string name);
        void SetBranch(IBranchWriter branch);
        bool HasBranches();
        IValueConverter2 GetOptionsFor();
    }

    internal interface IDecoder2
    {
        bool IsInRange(int start, int end);
        bool TryDecode(int index, out byte[] data, out int offset, out int length, out System.Text.Encoding encoding);
    }

    internal interface IBlockWriter3
    {
        void SetFlags(int count, bool[] flags);
        void Skip(int count);
        void WriteSpanned(string text, int start, int length, string format, bool[] flags);
        void WriteList(string[] items, bool[] flags);
        void WriteSized(byte[] data, string name, long offset, int length);
    }

    internal interface IRecordSource
    {
        string[] GetNames();
        int GetCount();
        int GetMaxIndex();
        object GetValueAt(int row, int column);
        void Reset();
    }

    internal interface IExpressionEvaluator
    {
        bool Evaluate(ColumnInfo2 column, DataRow3 row, Connection connection);
    }

    internal interface INameBuilder
    {
        PropertyDictionary<string, string> GetAttributes();
        ResultList<string> GetSegments();
        string GetPrefix(bool quoted);
        string GetSuffix();
        string Quote(string name, bool force);
        bool IsValidName(string name);
        string Join(string first, string second);
        void NormalizeName();
    }

    internal interface IItemsHolder<T>
    {
        void SetItems(int index, ResultList<T> items);
    }

    internal interface ICommitter
    {
        void Commit();
    }

    internal interface IHandlerRegistry
    {
        void SetHandler(string name, IRefresher handler);
        IRefresher GetHandler(string name);
        void RemoveHandler(string name);
        void ClearHandlers();
    }

    internal interface IErrorHandler
    {
        bool CanHandle(System.Exception error);
        void Handle(System.Exception error);
    }

    internal interface IPartitioner
    {
        ConnectionSource[] Partition(Connection connection, ConnectionSource source);
    }

    internal interface IInitializer
    {
        void Initialize(DataRow3 row, SelectQuery query);
    }

    internal interface IFrameStack
    {
        void Begin(int count, string[] names);
        IRecordCursor GetFrame();
        void PushFrame(IRecordCursor frame);
        IRecordSource GetRecord(int index);
        bool HasFrame();
        void PopFrame(IRecordCursor frame);
        void Unwind();
    }

    internal interface ISatisfiable
    {
        bool IsSatisfied();
    }

    internal interface IRecordCursor : IRecordSource
    {
        void Rewind();
        void SetIndexed(int index, object value);
        void SetRange(int start, int end, object value);
        void SetNamed(string name, object value);
        bool MoveNext();
        void CommitCursor();
    }

    internal interface IFormatter3
    {
        string Format(Connection connection, ICommandText command, ChangeOperation operation);
    }

    internal interface IPriority
    {
        int GetPriority();
    }

    internal interface IResolverSet : IHandleProvider
    {
        TableInfo ResolveOne(string catalog, string schema, string table);
        ColumnInfo2[] ResolveAll(string catalog, string schema, string table);
    }

    internal interface IStopwatchLike
    {
        void Start();
        void Stop();
        long GetElapsed();
    }

    internal interface INodeFactory
    {
        QueryExecutor2 CreateNamed(Connection connection, int kind, string name);
        QueryExecutor2 CreateFor(Connection connection, ICommandText command);
    }

    internal partial class PathAwareEmitter : JsonItemStream
    {
        /// <summary>
        /// Flags d and j are only ever set to true here, so keys seen in an earlier call keep the
        /// flags on after a later call with a new map. For a key such as "/json/items[2]" both
        /// flags are set; for "/json/a[1]/b" only j is set.
        /// </summary>
        public override void SetPathMap(FPS map)
        {
            base.SetPathMap(map);
            Cursor keys; string key;
            // The keys are scanned only when a name filter is active; otherwise d and j keep
            // whatever value they already had.
            if (hasNameFilter)
            {
                keys = base.pathNameMap.I();
                while (keys.xi())
                {
                    key = (string)keys.xC();
                    // The check on d skips the test once it is set; a key ending in "]" makes
                    // EmitValue try index-suffixed lookups.
                    if (!d && key.EndsWith("]"))
                        d = true;
                    // IndexOf greater than zero ignores a bracket in the first position, so only
                    // keys with a bracket after some path text set j.
                    if (!j && key.IndexOf('[') > 0)
                        j = true;
                }
            }
        }

        public override void SetIgnoreCase(bool ignore)
        {
            // The same flag is passed to SetEscaping on both c and y, so the inner and outer path
            // texts follow the case setting given to the base.
            base.SetIgnoreCase(ignore);
            c.SetEscaping(ignore);
            y.SetEscaping(ignore);
        }

        public override void WriteValue(string value)
        {
            // An earlier stored exception turns every later WriteValue into a no-op, so one
            // failure stops all further path tracking.
            if (pendingError != null) return;
            // The base receives the raw value, while both path updates below receive the token
            // returned by ResolveToken.
            base.WriteValue(value);
            value = ResolveToken(value);
            // The outer path in y is updated first and does not depend on output.H(), so it keeps
            // tracking even when the early return below skips the inner path.
            if (isEndingRoot)
            {
                // Exceptions are stored in pendingError instead of thrown; the return keeps c from
                // being changed after y has failed.
                try { UpdateOuterPath(value, isArray, isObject); }
                catch (System.Exception error) { pendingError = error; return; }
            }
            // When output.H() is false, c is left as it was and no numbering happens for this
            // value.
            if (output.H() == false) return;
            try
            {
                UpdatePath(value, isArray, isObject);
                // An object value with n set runs numbering straight away, through OnEmptyValue,
                // with closing set to false.
                if (n && isObject)
                    OnEmptyValue();
            }
            catch (System.Exception error) { pendingError = error; }
        }

        public override void WriteText(string text)
        {
            if (pendingError != null) return;
            string token = ResolveToken(text);
            try
            {
                // The path is extended only when the token passes StringUtil2.CZ and c is no
                // longer than output.G(), and this happens before base.WriteText, so c already
                // holds the token while the base call runs.
                if (StringUtil2.CZ(token) && c.GetLength() <= output.G().Length) UpdatePath(token, false, false);
                base.WriteText(text);
                // This pop runs only in the opposite StringUtil2.CZ case, removing the last
                // segment from c and, for the outer root, from y.
                if (!StringUtil2.CZ(token)) { c.PopLength(); if (isEndingRoot) y.PopLength(); }
            }
            catch (System.Exception error) { pendingError = error; }
        }

        /// <summary>
        /// Runs up to three lookups in order: an index-suffixed path when d is set, the current
        /// indexed path when j is set, and a repeated-path write when allowRepeatPath is set. Only
        /// the second and third can return early; otherwise it ends with EmitPathValue.
        /// </summary>
        protected internal override void EmitValue(string value)
        {
            // The index of the previous token is appended to c only long enough to read the path
            // text, then popped, so c is left as it was after this block.
            if (d && StringUtil2.CZ(value))
            {
                int position = tokenizer.Z() - 1;
                c.AppendIndex(tokenizer.bh(position));
                string path = c.ToString();
                c.PopLength();
                if (pathNameMap.ContainsKey(path))
                    output.N(path, (string)base.pathNameMap.S(path), base.currentValue);
                // The outer path in y gets the same appended index and the same pop, so names
                // mapped against the outer root are found too.
                if (isEndingRoot)
                {
                    y.AppendIndex(tokenizer.bh(position));
                    string outerPath = y.ToString();
                    y.PopLength();
                    if (pathNameMap.ContainsKey(outerPath))
                        output.N(outerPath, (string)pathNameMap.S(outerPath), currentValue);
                }
            }
            // A match here writes the value and returns, so the repeat-path write and the final
            // EmitPathValue are skipped for that value.
            if (j)
            {
                string indexedPath = c.ToString();
                if (pathNameMap.ContainsKey(indexedPath))
                {
                    output.N(indexedPath, (string)pathNameMap.S(indexedPath), currentValue);
                    // A second EmitPathValue runs only when c reports a predicate and the matched
                    // path is a different length from pathBuilder, meaning the matched path is not
                    // the plain builder path.
                    if (c.HasPredicate() && indexedPath.Length != pathBuilder.GetLength())
                        EmitPathValue(value, true);
                    return;
                }
                // The outer path is tried only when the inner path had no mapping; a match there
                // follows the same write, optional EmitPathValue and return.
                if (isEndingRoot)
                {
                    string outerIndexedPath = y.ToString();
                    if (pathNameMap.ContainsKey(outerIndexedPath))
                    { output.N(outerIndexedPath, (string)pathNameMap.S(outerIndexedPath), currentValue); if (y.HasPredicate() && outerIndexedPath.Length != pathBuilder.GetLength()) EmitPathValue(value, true); return; }
                }
            }
            if (allowRepeatPath && output.H())
            {
                // For a nested path under an active path filter, the whole value goes to
                // base.EmitValue and the code below is skipped.
                if (hasPathFilter && nestedPaths.Contains(output.G())) { base.EmitValue(value); return; }
                string currentPath = c.ToString();
                // A path already mapped by the name filter is not written again under its raw
                // path, which avoids writing the same path twice.
                if (!(hasNameFilter && pathNameMap.ContainsKey(currentPath))) output.N(currentPath, currentValue);
            }
            EmitPathValue(value, true);
        }

        protected internal override void EmitResults()
        {
            bool emitted = false;
            RowValues values = null;
            while (output.J())
            {
                EnsurePageProvider();
                ResultRow row = context.ef();
                row.BC(true);
                row.Bv(output.U());
                row.Bi(output.c());
                // A row is held back only when anu is 2, f passes the StringUtil2.CZ test and
                // either k is still unset or the row's value at k passes that test; only the last
                // held row's values are kept.
                if (anu == 2 && !StringUtil2.CZ(f) && (k < 0 || StringUtil2.CZ(row.Br(k))))
                    values = row.xP() as RowValues;
                else
                {
                    emitted = true;
                    // Without an itemSink each row is passed to context.ew(), and continue skips
                    // the sink call.
                    if (itemSink == null) { context.ew(); continue; }
                    itemSink.D(context);
                }
            }
            // The condition is true only when no row was sent, isEndingRoot is set and
            // isOuterValue is true; for example, a single held-back row with isOuterValue true
            // still produces the outer row.
            if (!(emitted || !isEndingRoot || isOuterValue == false))
            {
                ResultRow outerRow = context.ef(); outerRow.BC(true);
                if (values != null)
                {
                    FPS columns = output.c(); int index;
                    // The "@isoutervalue" column index is reused when present; otherwise it is
                    // registered at columns.D(), the same value used as its index.
                    if (columns.ContainsKey("@isoutervalue"))
                        index = (int)columns.S("@isoutervalue");
                    else { index = columns.D(); columns.b("@isoutervalue", columns.D()); }
                    while (values.p() <= index) values.Add(null);
                    values.W(index, "true"); outerRow.Bv(values);
                }
                else
                {
                    // With no held row, the marker is written through output.N under a fixed path,
                    // and output.X() runs before the row takes output.U().
                    output.N("/json/@isoutervalue", "@isoutervalue", "true");
                    output.X();
                    outerRow.Bv(output.U());
                }
                outerRow.Bi(output.c());
                if (itemSink == null) context.ew();
                else itemSink.D(context);
            }
        }

        /// <summary>
        /// Picks one of three cases. While c is longer than output.G(), an array or object value
        /// adds the index of the token two positions back when that token is "[" and otherwise
        /// calls PushLength, and a scalar token is appended as a segment. An array value just after
        /// an open bracket gets the same index handling. In every other case c is reset to a copy
        /// of pathBuilder.
        /// </summary>
        private void UpdatePath(string token, bool isArrayValue, bool isObjectValue)
        {
            if (c.GetLength() > output.G().Length)
            {
                if (isArrayValue || isObjectValue)
                {
                    // Position Z() minus 2 is the token before the current one; a "[" there means
                    // the value is an array element, so its index becomes the next path part.
                    int position = tokenizer.Z() - 2;
                    if (tokenizer.bE(position).Equals("["))
                        c.AppendIndex(tokenizer.bh(position));
                    else
                        c.PushLength();
                }
                else
                    c.AppendSegment(token);
            }
            else if (isArrayValue && JsonSerializerBase.IsTwoAfterOpenBracket(tokenizer, tokenizer.Z() - 1))
            {
                int position = tokenizer.Z() - 2;
                if (tokenizer.bE(position).Equals("["))
                    c.AppendIndex(tokenizer.bh(position));
                else
                    c.PushLength();
            }
            else { c.Reset(); c.AppendRaw(pathBuilder.ToString()); }
        }

        /// <summary>
        /// Keeps y in step for the outer root. Unlike UpdatePath there is no length check against
        /// output.G(): any array or object value takes the index of the token two back when that
        /// token is "[", and otherwise calls PushLength; a scalar token is appended as a segment.
        /// </summary>
        private void UpdateOuterPath(string token, bool isArrayValue, bool isObjectValue)
        {
            if (isArrayValue && JsonSerializerBase.IsTwoAfterOpenBracket(tokenizer, tokenizer.Z() - 1))
            {
                int position = tokenizer.Z() - 2;
                if (tokenizer.bE(position).Equals("["))
                    y.AppendIndex(tokenizer.bh(position));
                else
                    y.PushLength();
            }
            else if (isArrayValue || isObjectValue)
            {
                int position = tokenizer.Z() - 2;
                if (tokenizer.bE(position).Equals("["))
                    y.AppendIndex(tokenizer.bh(position));
                else
                    y.PushLength();
            }
            else
                y.AppendSegment(token);
        }

        protected internal override void OnEmptyValue()
        {
            // Empty values are counted like a value that is not closing, so the two-character
            // closing allowance in TrackNumbering does not apply.
            TrackNumbering(false);
        }

        /// <summary>
        /// Writes running counters as extra columns. Mode 2 (anu is 2) uses w[0] for paths exactly
        /// u long and w[1] for the counted element. Mode 1 keeps one counter slot per output path,
        /// found through g. Nothing happens unless n is set and c's length matches output.G(), or
        /// the path filter covers output.G().
        /// </summary>
        protected internal void TrackNumbering(bool closing)
        {
            if (n == false || anu == 0) return;
            if (c.GetLength() == output.G().Length || (hasPathFilter && nestedPaths.Contains(output.G())))
            {
                if (anu == 2)
                {
                    // When c is empty under a path filter, the shared pathBuilder supplies the
                    // path instead; the segments appended below are popped again, so either
                    // builder is left unchanged.
                    PathBuilder builder = c.GetLength() == 0 && hasPathFilter ? pathBuilder : c;
                    string path = builder.ToString();
                    int length = path.Length;
                    // Paths shorter than u are ignored, and a path exactly u long only bumps w[0];
                    // for example, with u = 5 the path "/json" increments w[0] and writes nothing.
                    if (length < u) return;
                    if (length == u)
                        w[0]++;
                    else
                    {
                        // With closing true, two extra characters are allowed, so a 10-character
                        // path counts as the counted element when output.G() is 12 characters
                        // long.
                        if (path.Length + (closing ? 2 : 0) == output.G().Length)
                        {
                            if (!StringUtil2.CZ(f))
                            {
                                // The f+G column receives the current w[0], for example "3" after
                                // three paths of length u, and is written before w[1] changes.
                                builder.AppendSegment(f + G);
                                string namePath = builder.ToString();
                                builder.PopLength();
                                if (pathNameMap.ContainsKey(namePath))
                                    output.N(namePath, (string)pathNameMap.S(namePath), StringUtil2.CS(w[0]));
                                else
                                    output.N(namePath, f + G, StringUtil2.CS(w[0]));
                            }
                            // w[1] is incremented before it is written, so the first counted
                            // element gets "1", the second "2", and so on.
                            w[1]++;
                            builder.AppendSegment(G);
                            string counterPath = builder.ToString();
                            builder.PopLength();
                            if (pathNameMap.ContainsKey(counterPath))
                            {
                                string column = (string)pathNameMap.S(counterPath);
                                output.N(counterPath, column, StringUtil2.CS(w[1]));
                                // k is recorded only on the first write and only when output.c()
                                // already holds the column; EmitResults reads it to check held
                                // rows.
                                if (k < 0 && output.c().ContainsKey(column))
                                    k = (int)output.c().S(column);
                            }
                            else
                            {
                                output.N(counterPath, G, StringUtil2.CS(w[1]));
                                if (k < 0 && output.c().ContainsKey(G))
                                    k = (int)output.c().S(G);
                            }
                        }
                        else
                        {
                            // When the path is deeper than output.G(), the counter is written only
                            // if the path's parent matches output.G() exactly, with column paths
                            // built by string concatenation and Escape instead of the builder.
                            string parentPath = PathBuilder.GetParentPath(path, ignoreCase);
                            if (PathBuilder.IsExactMatch(output.G(), parentPath))
                            {
                                if (!StringUtil2.CZ(f))
                                {
                                    string namePath = output.G() + "/" +
                                        PathBuilder.Escape(f + G, ignoreCase);
                                    if (pathNameMap.ContainsKey(namePath))
                                        output.N(namePath, (string)pathNameMap.S(namePath), StringUtil2.CS(w[0]));
                                    else
                                        output.N(namePath, f + G, StringUtil2.CS(w[0]));
                                }
                                w[1]++;
                                string counterPath = parentPath + "/" + PathBuilder.Escape(G, ignoreCase);
                                if (pathNameMap.ContainsKey(counterPath))
                                {
                                    string column = (string)pathNameMap.S(counterPath);
                                    output.N(counterPath, column, StringUtil2.CS(w[1]));
                                    if (k < 0 && output.c().ContainsKey(column))
                                        k = (int)output.c().S(column);
                                }
                                else
                                {
                                    output.N(counterPath, G, StringUtil2.CS(w[1]));
                                    if (k < 0 && output.c().ContainsKey(G))
                                        k = (int)output.c().S(G);
                                }
                            }
                        }
                    }
                }
                else if (anu == 1)
                {
                    int slot;
                    // A new output path takes slot g.Y(), and GrowCounters runs before the key is
                    // added with g.W, so w and anw have room for that slot.
                    if (!g.ContainsKey(output.G()))
                    {
                        slot = g.Y();
                        if (slot >= w.Length) GrowCounters();
                        g.W(output.G(), slot); w[slot] = 0;
                        // Under a path filter, a generated name that repeats an earlier slot's
                        // name is replaced by the PathHelper.A form, which keeps counter column
                        // names distinct.
                        anw[slot] = PathHelper.b(output.G(), anv, hasPathFilter) + anv + G;
                        if (hasPathFilter == true)
                            for (int previous = slot - 1; previous >= 0; previous--)
                                if (anw[slot].Equals(anw[previous])) { anw[slot] = PathHelper.A(
                                        output.G(), anv, hasPathFilter, true) + anv + G; break; }
                    }
                    else
                        slot = g.Y(output.G());
                    // The slot count goes up before it is written, so a path's first occurrence
                    // writes "1".
                    w[slot]++;
                    string counterPath;
                    if (hasPathFilter && nestedPaths.Contains(output.G()))
                        counterPath = output.G() + "/" + G;
                    else
                    {
                        // The G segment is added to c only to form the counter path and is popped
                        // straight away, leaving c unchanged.
                        c.AppendSegment(G);
                        counterPath = c.ToString();
                        c.PopLength();
                    }
                    if (pathNameMap.ContainsKey(counterPath))
                        output.N(counterPath, (string)pathNameMap.S(counterPath), StringUtil2.CS(w[slot]));
                    else
                        output.N(counterPath, anw[slot], StringUtil2.CS(w[slot]));
                }
            }
        }

        /// <summary>
        /// Doubles the capacity of the counter arrays, for example from 4 to 8, and copies the
        /// first g.Y() entries of w and anw so existing slots keep their counts and names.
        /// </summary>
        private void GrowCounters()
        {
            int size = w.Length * 2;
            int[] counters = new int[size];
            string[] names = new string[size];
            for (int i = 0; i < g.Y(); i++)
            {
                counters[i] = w[i];
                names[i] = anw[i];
            }
            // Both arrays are replaced together, so w and anw always have the same length for slot
            // indexing.
            w = counters; anw = names;
        }
    }
}
