/*
 * Declares the contracts through which the data-provider code connects its parts, plus two
 * concrete data types, the FrameHeader class and the NativeSpan struct. Most interfaces meet at a
 * few shared types. Rows are INodeList lists of IObjectNode values. Tree nodes build on ITreeNode
 * and IAttributeHolder, and ISession is passed into comparisons, binding and evaluation. Readers
 * are layered: IBindingSet, and through it IContainerHost, build on IBlockReader.
 */
namespace DataProviders {

	internal interface IHeaderProvider {
		string[] GetHeaderNames();
		bool IsRequired();
	}

	/// <summary>
	/// Offers both a whole-array Write and an offset/count Write, so an implementer has to handle a
	/// full buffer and a slice of one.
	/// </summary>
	internal interface ICharSink {
		void Write(char[] buffer);
		void Write(char[] buffer, int offset, int count);
		void Flush();
		void Close();
	}

	/// <summary>
	/// Both file-writing members take a byte array with an offset and count, the same slice
	/// convention as Stream.Write, so implementers should use only that range of the array.
	/// </summary>
	internal interface IChunkWriter {
		void WriteDataFile(string name, byte[] data, int offset, int count);
		bool IsEnabled();
		void WriteFile(string name, byte[] data, int offset, int count);
		int GetRetryCount();
		void LogMessage(int level, string source, string message);
	}

	/// <summary>
	/// Every segment callback receives an EdiSegmentData, so one collector sees the current, plain,
	/// begin, end, header, trailer, group and loop segments through a single data type. Errors
	/// arrive separately with a SegmentKind.
	/// </summary>
	internal interface IItemCollector {
		void SetCurrent(EdiSegmentData segment);
		void AddSegment(EdiSegmentData segment);
		void BeginSegment(EdiSegmentData segment);
		void EndSegment(EdiSegmentData segment);
		void AddHeader(EdiSegmentData segment);
		void AddTrailer(EdiSegmentData segment);
		void AddComment(string text);
		void Reset();
		void AddGroup(EdiSegmentData segment);
		void SetDelimiter(string delimiter);
		void AddLoop(EdiSegmentData segment);
		void ReportError(SegmentKind kind, string message);
	}

	/// <summary>
	/// Besides a Stream-style Read, the reader accepts pushed data (Append), a terminal error
	/// (SetError with a StreamWriteException), completion and abort, so one object is fed from one
	/// side and drained from the other.
	/// </summary>
	internal interface IStreamReader {
		int Read(byte[] buffer, int offset, int count);
		void Copy(byte[] buffer, int offset, int count, int position, int length);
		void Append(byte[] data);
		void SetError(StreamWriteException error);
		void Complete();
		void SetBlocking(bool blocking);
		void Abort();
	}

	internal interface IMessageVisitor {
		void AddCertificate(Certificate certificate);
		void RemoveCertificate(Certificate certificate);
	}

	/// <summary>
	/// Shares SetCertificate with INamedWriter, so a Certificate can be handed to either kind of
	/// object through the same member shape.
	/// </summary>
	internal interface IMessageSink {
		void SetCertificate(Certificate certificate);
		void SetRequests(ItemList<HttpRequestTemplate> requests);
	}

	internal interface IPathResolver {
		string Resolve(string[] names, string[] paths);
		string GetBasePath();
	}

	internal interface ICounterSource {
		int GetCount();
	}

	/// <summary>
	/// Groups are stored as INodeList rows, the same row type used by containers and readers.
	/// </summary>
	internal interface IGroupCollection {
		void Add(INodeList group);
		void Remove(INodeList group);
		INodeList GetCurrent();
		int GetGroupCount();
		void ClearGroups();
	}

	/// <summary>
	/// Base of IContainerNode and IContainerHost, so every container also exposes an IIndexLookup
	/// for name-based access.
	/// </summary>
	internal interface IContainerSource {
		IIndexLookup GetIndexLookup();
	}

	/// <summary>
	/// A container is initialized with an IDocumentContext, a level and its ColumnInfo columns. It
	/// links to a parent container and works on ItemList&lt;INodeList&gt; row sets, which Filter
	/// takes in and returns.
	/// </summary>
	internal interface IContainerNode : IContainerSource {
		void SetBounds(int start, int count, int offset, int limit);
		IRootSource GetRootSource();
		int GetDepth();
		void Initialize(IDocumentContext context, int level, ColumnInfo[] columns);
		void SetDistinct(bool distinct);
		void SetParent(IContainerNode parent);
		bool Prepare(bool force);
		ItemList<INodeList> Filter(ItemList<INodeList> rows);
		ItemList<INodeList> GetRows();
		int GetRowCount();
		ColumnInfo[] GetColumns();
		bool Advance(bool reset);
		bool IsOpen();
		bool IsComplete();
		void SetOptions(ReadOptions options);
		INodeList Transform(INodeList row);
		void SetTable(SqlName table);
		MergeMode GetMergeMode();
	}

	/// <summary>
	/// Every member is keyed by a string name, which returns an index, a long or int value, or
	/// flags for that name.
	/// </summary>
	internal interface IIndexLookup {
		int GetIndex(string name);
		long GetLongValue(string name);
		int GetIntValue(string name);
		int GetFlags(string name);
	}

	internal interface IRootSource {
		ItemList<INodeList> GetRootRows();
	}

	/// <summary>
	/// All fields are public and readonly, so they can only be assigned by initializers or a
	/// constructor of this class and never changed afterwards.
	/// </summary>
	internal sealed class FrameHeader {
		public readonly string Name;
		public readonly int Type;
		public readonly int Length;
		public readonly int Offset;
		public readonly int Flags;
		public readonly int Sequence;
		public readonly bool IsFinal;
	}

	internal interface IEntryProvider {
		IOperation GetOperation();
	}

	/// <summary>
	/// Returns a System.Collections.Generic.List rather than the ItemList type used by most other
	/// interfaces here.
	/// </summary>
	internal interface IGroupProvider {
		System.Collections.Generic.List<GroupEntry> GetGroups();
		void Reset();
	}

	/// <summary>
	/// The only public interface in the file. Instances are obtained through
	/// ISession.GetValueConverter. Each typed getter pairs the input object with a fallback of the
	/// result type, GetBytes also takes an Encoding, and GetValue takes an int type and scale and
	/// returns an untyped object.
	/// </summary>
	public interface IValueConverter {
		string GetString(object value, string defaultValue);
		long GetLong(object value, long defaultValue);
		int GetInt(object value, int defaultValue);
		short GetShort(object value, short defaultValue);
		byte GetByte(object value, byte defaultValue);
		byte[] GetBytes(object value, System.Text.Encoding encoding, byte[] defaultValue);
		bool GetBoolean(object value, bool defaultValue);
		double GetDouble(object value, double defaultValue);
		float GetFloat(object value, float defaultValue);
		decimal GetDecimal(object value, decimal defaultValue);
		ConfigStore GetConfig(object value, ConfigStore defaultValue);
		object GetValue(object value, int type, int scale, object defaultValue);
	}

	/// <summary>
	/// Has the same GetValue(int row, int column) shape as IBlockReader, so row/column values are
	/// addressed by two indexes in both.
	/// </summary>
	internal interface IValueSource {
		object GetValue(int row, int column);
	}

	/// <summary>
	/// A list node is itself an IObjectNode, so a whole list can be stored as a single value inside
	/// another row or list.
	/// </summary>
	internal interface IListNode : IIndexedList, System.Collections.Generic.IList<IObjectNode>, System.Collections.Generic.ICollection<IObjectNode>, System.Collections.Generic.IEnumerable<IObjectNode>, System.Collections.IEnumerable, IObjectNode {
		IListNode Copy(bool deep);
	}

	/// <summary>
	/// Children are IBranchNode values, and Replace swaps one such child for another. Evaluation
	/// takes a row as INodeList and yields an IObjectNode, and Bind and IsEquivalent need an
	/// ISession.
	/// </summary>
	internal interface ITreeNode : IAttributeHolder {
		string GetName();
		ITreeNode GetParent();
		void Replace(IBranchNode oldChild, IBranchNode newChild);
		ItemList<IBranchNode> GetChildren();
		bool IsRoot();
		bool IsAggregate();
		bool IsConstant();
		bool IsNullable();
		bool IsVisible();
		bool IsResolved();
		bool IsDistinct();
		bool IsOptional();
		bool IsGrouped();
		void SetContainer(IIndexedContainer container);
		string GetAlias();
		string GetDisplayName();
		int GetIndex();
		void SetIndex(int index);
		int GetLevel();
		void SetLevel(int level);
		/// <summary>
		/// Produces a ColumnInfo from a start and a count.
		/// </summary>
		ColumnInfo CreateRange(int start, int count);
		void Bind(ISession session);
		IObjectNode Evaluate(INodeList row);
		IObjectNode EvaluateFirst(INodeList row);
		ITreeNode[] GetOperands();
		bool IsEquivalent(ITreeNode other, ISession session);
		void SetValue(IObjectNode value);
		IObjectNode GetValue();
		void ResetValue();
	}

	/// <summary>
	/// Combines ITreeNode with IObjectNode, so a branch of the tree can also be stored as a value
	/// in a row.
	/// </summary>
	internal interface IBranchNode : ITreeNode, IAttributeHolder, IObjectNode {
		bool IsBranch();
		bool IsLeaf();
	}

	/// <summary>
	/// Attributes are plain objects. The second HasAttribute overload checks against an ItemList of
	/// candidates instead of one.
	/// </summary>
	internal interface IAttributeHolder {
		void SetAttribute(object attribute);
		bool HasAttribute(object attribute);
		bool HasAttribute(ItemList<object> attributes);
	}

	/// <summary>
	/// The row type used across the file. Beyond IList&lt;IObjectNode&gt;, it carries a start/end
	/// range and a settable row index, and it can be cloned or filled from another row.
	/// </summary>
	internal interface INodeList : System.Collections.Generic.IList<IObjectNode>, System.Collections.Generic.ICollection<IObjectNode>, System.Collections.Generic.IEnumerable<IObjectNode>, System.Collections.IEnumerable {
		int GetStart();
		int GetEnd();
		IObjectNode GetItem(int index);
		void AddItem(IObjectNode item);
		void RemoveItem(IObjectNode item);
		INodeList Clone();
		void CopyFrom(INodeList source);
		int GetRowIndex();
		void SetRowIndex(int rowIndex);
	}

	/// <summary>
	/// Shares GetStart, GetItem and AddItem with INodeList, but unlike it is also an IObjectNode.
	/// It is compared with CompareTo under an ISession and can be set read-only.
	/// </summary>
	internal interface IIndexedList : System.Collections.Generic.IList<IObjectNode>, System.Collections.Generic.ICollection<IObjectNode>, System.Collections.Generic.IEnumerable<IObjectNode>, System.Collections.IEnumerable, IObjectNode {
		int GetStart();
		IObjectNode GetItem(int index);
		void AddItem(IObjectNode item);
		int CompareTo(IIndexedList other, ISession session);
		void SetReadOnly(bool readOnly);
	}

	/// <summary>
	/// A leaf is attached to a row at an index, with a replace flag. HasRow and GetRow expose that
	/// row afterwards.
	/// </summary>
	internal interface ILeafNode : IBranchNode, ITreeNode, IAttributeHolder, IObjectNode {
		void Attach(INodeList row, int index, bool replace);
		bool IsAttached();
		bool HasRow();
		INodeList GetRow();
	}

	internal interface IPathProvider {
		string GetPath(string name);
		string[] GetPaths();
	}

	internal interface IElementNode : IBranchNode, ITreeNode, IAttributeHolder, IObjectNode {
		ValueExpr GetCondition();
		JoinNode GetJoin();
	}

	internal interface IQueryResult {
		ExecuteCommand[] GetCommands();
		bool HasResults();
		int GetResultCount();
	}

	/// <summary>
	/// Several members take an int level (GetNames, SetNames, GetBinding, Resolve), and GetLevel
	/// reports the context's own one. Offset and limit each have a getter and a setter alongside
	/// SetRange.
	/// </summary>
	internal interface IDocumentContext {
		bool IsPrepared();
		ItemList<SqlName> GetNames(int level);
		ItemList<ITreeNode> GetSelectNodes();
		ItemList<ITreeNode> GetGroupNodes();
		ItemList<ITreeNode> GetOrderNodes();
		ItemList<ItemList<ITreeNode>> GetGroupingSets();
		int GetLevel();
		ISession GetSession();
		ItemList<IRowNode> GetRowNodes(string name);

		void SetRange(int offset, int limit);
		ColumnBinding GetBinding(SqlName name, int level);
		/// <summary>
		/// Returns an IQueryResult, whose ExecuteCommand array and result count describe what ran.
		/// </summary>
		IQueryResult Execute(bool prepareOnly, bool includeMetadata, SqlName table);
		QueryNode ResolveFrom(QueryNode from, SqlName table, string[] columns);
		void SetNames(int level, ItemList<SqlName> names);
		void SetPrepared(bool prepared);
		void SetPages(OrderedSetBase<string, IPageSource> pages, bool replace);
		void Resolve(bool strict, bool expand, ItemList<SqlName> tables, TypeMap<string, ItemList<ColumnInfo>> columnsByTable, ColumnInfo[] columns, int level);

		void SetOffset(int offset);
		int GetOffset();
		void SetLimit(int limit);
		int GetLimit();
		void SetTarget(SqlName target);

		bool IsKnownTable(SqlName table);
		void SetScope(QueryNode from, QueryScope scope);
		QueryScope GetScope(QueryNode from);
		void SetAlias(SqlName name, string alias);
		bool IsAliased(SqlName name);
		void SetColumns(ExprList<ExprNode> columns);
		void SetElements(ItemList<IElementNode> elements);
		void ResetState();
		int CountJoins(MergeMode mode);
		void Complete();
		/// <summary>
		/// Returns an IMatchResult, which can then be retried against rows with TryMatch.
		/// </summary>
		IMatchResult Match(SqlName name);
	}

	/// <summary>
	/// Row nodes carry a SqlName identifier, an expression and a filter, and can be linked to
	/// another IRowNode. They can create children from a NodeCollection and write themselves into a
	/// SqlStringBuilder through Rewrite, which returns a builder.
	/// </summary>
	internal interface IRowNode : IBranchNode, ITreeNode, IAttributeHolder, IObjectNode {
		SqlName GetIdentifier();
		void SetIdentifier(SqlName identifier);
		string GetQualifiedName();
		SqlExpr GetExpression();
		SqlExpr GetFilter();
		bool IsCorrelated();
		void SetColumnIndex(int index);
		int GetColumnIndex();
		void SetColumn(int index, ColumnInfo column);
		void SetSource(ITreeNode source);
		void SetLinked(IRowNode linked);
		void SetResolved(bool resolved);
		IRowNode GetLinked();
		IRowNode CreateChild(int index, NodeCollection nodes);
		int GetChildCount();
		NodeCollection GetNodeCollection();
		SqlStringBuilder Rewrite(SqlStringBuilder builder);
	}

	/// <summary>
	/// Sort returns an ISortedList, while Merge takes another sorted list and returns nothing.
	/// </summary>
	internal interface ISortedList : INodeList, System.Collections.Generic.IList<IObjectNode>, System.Collections.Generic.ICollection<IObjectNode>, System.Collections.Generic.IEnumerable<IObjectNode>, System.Collections.IEnumerable {
		int CompareTo(ISortedList other, ISession session);
		ISortedList Sort();
		void Merge(ISortedList other);
	}

	/// <summary>
	/// Compute receives the current row, the previous row and a position, and Accumulate takes a
	/// row and a position. GetResults then returns whole rows under an ISession, and a window size
	/// can be set.
	/// </summary>
	internal interface ISearchTarget : ITreeNode, IAttributeHolder {
		ItemList<ITreeNode> Expand(ItemList<ITreeNode> nodes);
		IObjectNode Compute(INodeList current, INodeList previous, int position);
		void Accumulate(INodeList row, int position);
		ItemList<INodeList> GetResults(ISession session);
		void SetWindowSize(int size);
		bool IsWindowed();
	}

	/// <summary>
	/// Extends IBlockReader, so a binding set is read with the same cursor and column calls. Its
	/// columns and rows can also be supplied directly and rewound.
	/// </summary>
	internal interface IBindingSet : IBlockReader {
		void SetColumns(ColumnInfo[] columns);
		void SetRows(ItemList<INodeList> rows);
		bool IsCached();
		void Rewind();
	}

	internal interface IRangeNode : IObjectNode {
		IRangeNode Offset(int amount);
		int GetSize();
		bool IsUnbounded();
	}

	/// <summary>
	/// IDocumentContext.SetPages stores these in an OrderedSetBase keyed by string.
	/// </summary>
	internal interface IPageSource {
		int GetOrdinal();
		void SetOrdinal(int ordinal);
		void AddItem(IRowNode item);
		ItemList<IRowNode> AsList();
	}

	internal interface ISession {
		IDocumentSource GetDocumentSource();
		DataContext GetDataContext();
		CommandSink GetCommandSink();
		int GetTimeout();
		SessionSettings GetSettings();
		QueryScope GetScope();
		NamedEntry GetFunction(string name);
		SqlName GetDefaultSchema();
		ValueCache GetValueCache();
		SchemaCatalog GetCatalog();
		/// <summary>
		/// The bool parameter selects between variants of the call, as does the one on
		/// GetValueConverter.
		/// </summary>
		TypeConverterSet GetConverters(bool create);
		IValueConverter GetValueConverter(bool strict);
		bool IsCaseSensitive();
		MetadataStore GetMetadataStore();
		IComparerProvider GetComparerProvider();
		bool IsReadOnly();
		bool IsCancelled();
		void SetCancelled(bool cancelled);
		void RegisterScope(string name, ScopeLink link, ScopeFlags flags);
		bool HasVariable(string name);
		void RemoveVariable(string name);
		bool IsDefined(string name);
	}

	/// <summary>
	/// Extends IComparer&lt;ComparableItem&gt;, so an instance can be passed wherever that comparer
	/// is expected and still reach its ISession.
	/// </summary>
	internal interface IComparerProvider : System.Collections.Generic.IComparer<ComparableItem> {
		ISession GetSession();
	}

	/// <summary>
	/// Together with IVisitorTarget this forms a double-dispatch pair: a target's Accept receives a
	/// mapper, and the mapper's Create222 receives the target and an argument of the shared
	/// TArgument type to build a TResult.
	/// </summary>
	internal interface IMapper<TResult, TArgument> {
		TResult Create222(IVisitorTarget<TArgument> target, TArgument argument);
	}

	/// <summary>
	/// A container host is an IContainerNode that can additionally be given an IBindingSet.
	/// </summary>
	internal interface IContainerHost : IContainerNode, IContainerSource {
		void SetBindingSet(IBindingSet bindingSet);
	}

	internal interface ILogger {
		void LogOperation(IOperation operation, string message, bool verbose, int level);
		void LogQuery(IOperation operation, string sql);
		void LogQuery(IOperation operation, string sql, int level);
		void LogQuery(CommandParameters parameters, string sql);
		void LogInfo(string message);
		void LogError(System.Exception error, IBlockReader reader);
		void Log(string message, LogCategory category);
		void Log(int level, string message);
		void LogInfo(IInfoHolder info, InfoFormat format);
		void LogCompleted(IOperation operation);
		void Flush();
		string GetLogFile();
		void Close();
	}

	internal interface INameProvider {
		string GetName();
	}

	internal interface IOrderedList : INodeList, System.Collections.Generic.IList<IObjectNode>, System.Collections.Generic.ICollection<IObjectNode>, System.Collections.Generic.IEnumerable<IObjectNode>, System.Collections.IEnumerable {
		bool IsSorted();
		void Sort();
		IListNode GetListNode();
	}

	/// <summary>
	/// Declaring GetHashCode here makes it an interface member. A class's public GetHashCode
	/// override satisfies it, so implementations need nothing extra.
	/// </summary>
	internal interface IPositionList : INodeList, System.Collections.Generic.IList<IObjectNode>, System.Collections.Generic.ICollection<IObjectNode>, System.Collections.Generic.IEnumerable<IObjectNode>, System.Collections.IEnumerable {
		void Reset();
		INodeList GetCurrent();
		void SetCurrent(INodeList row);
		int GetHashCode();
		int GetPosition();
	}

	internal interface IMatchResult {
		bool IsMatch();
		INodeList GetRow();
		bool TryMatch(INodeList row, bool exact, bool ignoreCase);
		bool IsAmbiguous();
	}

	/// <summary>
	/// Maps IListNode keys to IOrderedList values through IMutableMap. ITreeNode.SetContainer
	/// accepts this type.
	/// </summary>
	internal interface IIndexedContainer : IMutableMap<IListNode, IOrderedList> {
		void Insert(IListNode key, IOrderedList list);
		IOrderedList Find(IListNode key);
		bool IsIndexed();
		void AddKeys(ItemList<IListNode> keys);
	}

	internal interface IOrderedNodeList : IOrderedList, INodeList, System.Collections.Generic.IList<IObjectNode>, System.Collections.Generic.ICollection<IObjectNode>, System.Collections.Generic.IEnumerable<IObjectNode>, System.Collections.IEnumerable {
		ItemList<INodeList> GetRows();
	}

	internal interface IMutableMap<TKey, TValue> {
		void Put(TKey key, TValue value);
		TValue Get(TKey key);
		System.Collections.Generic.ICollection<TValue> GetValues();
		System.Collections.Generic.ICollection<TKey> GetKeys();
		void Clear();
	}

	internal interface IMutableRowNode : IRowNode, IBranchNode, ITreeNode, IAttributeHolder, IObjectNode {
		void SetSourceName(SqlName name);
	}

	/// <summary>
	/// The base value type stored in rows. Comparison through CompareWith needs an ISession, and
	/// OnAttach/OnDetach take the owning object.
	/// </summary>
	internal interface IObjectNode {
		object GetKey();
		void OnAttach(object owner);
		void OnDetach(object owner);
		bool IsEmpty();
		int CompareWith(IObjectNode other, ISession session);
		int ResolveLimit();
		int DefaultRank();
	}

	/// <summary>
	/// Extends IOperation. It stores per-name binding sets and SqlExpr expressions, and exposes
	/// parameters as a map from object keys to string-keyed maps.
	/// </summary>
	internal interface IDocumentSource : IOperation {
		void SetScope(QueryScope scope);
		QueryScope GetScope();
		bool IsPrepared();
		void SetTable(SqlName table);
		SqlName GetTable();
		void SetBinding(string name, IBindingSet bindingSet);
		IBindingSet GetBinding(string name);
		IOperation GetParentOperation();
		TypeMap<object, TypeMap<string, object>> GetParameterMap();
		void SetExpression(SqlName name, SqlExpr expression);
		SqlExpr GetExpression(SqlName name);
	}

	internal interface IVisitorTarget<TArgument> {
		void Accept<TResult>(IMapper<TResult, TArgument> mapper);
		IVisitorTarget<TArgument> GetTarget();
	}

	/// <summary>
	/// Both extends IDatabricksMetadata and returns one from GetMetadata. CreateReader turns an
	/// IDocumentSource into an IBlockReader with a row cap and a cached flag.
	/// </summary>
	internal interface IContextFactory : IDatabricksMetadata {
		IContainerNode CreateContainer(CommandParameters parameters, ISession session, SqlName table, MergeMode mode);
		IBlockReader CreateReader(IDocumentSource source, int maxRows, bool cached);
		DataContext GetDataContext();
		IInfoHolder GetInfo(IOperation operation);
		IDatabricksMetadata GetMetadata();
		void Release(IOperation operation);
		SchemaCatalog GetCatalog();
		IDocumentSource CreateSource(IOperation operation, ExecuteCommand command, CommandSink sink, QueryScope scope);
	}

	internal interface IFlushable {
		void Write(string text);
		void Flush();
	}

	internal interface INameResolver {
		string Resolve(string name);
	}

	/// <summary>
	/// Supports cursor movement in both directions and an explicit row index, and also random
	/// access by row and column through GetValue.
	/// </summary>
	internal interface IBlockReader {
		bool MovePrevious();
		bool MoveNext();
		bool TrySetRowIndex(int rowIndex);
		void Close();
		ColumnInfo[] GetColumns();
		object GetColumnValue(int column);
		object GetValue(int row, int column);
		int GetColumnCount();
		int GetInitialRowIndex();
		void SetOptions(ReadOptions options);
	}

	/// <summary>
	/// The three Format methods share the catalog, schema and name parameter order, as do the
	/// update methods' first three arguments.
	/// </summary>
	internal interface IQueryEngine {
		void AddParameters(ItemList<object> values, object state);
		string FormatTableName(string catalog, string schema, string name);
		string FormatViewName(string catalog, string schema, string name);
		string FormatProcedureName(string catalog, string schema, string name);
		IBlockReader Execute(IOperation operation, CommandSink sink);
		int ExecuteUpdate(string catalog, string schema, string table, object data);
		void RunStatement(string catalog, string schema, string table, object data);
		bool SupportsBatch();
		bool SupportsTransactions();
		bool SupportsSchemas();
	}

	/// <summary>
	/// Uses ADO.NET types directly: a DbTransaction is set on the helper, and FillSchema fills a
	/// DataTable.
	/// </summary>
	internal interface IDatabaseHelper {
		void SetTransaction(System.Data.Common.DbTransaction transaction);
		void SetTable(SqlName table);
		void SetColumns(ColumnInfo[] columns);
		string GetCommandText();
		void FillSchema(System.Data.DataTable table);
		void Reset();
	}

	internal interface IUploadHandler {
		void Upload(UploadRequest request);
	}

	internal interface IDictionaryMapper {
		PropertyBag.Entry Map(System.Collections.IDictionary values);
	}

	internal interface IRecordFactory {
		ReadableStream CreateStream(DatabaseContext context, ColumnInfo column, HttpRequestTemplate request);
	}

	internal interface IDisposableHook {
		void OnDispose();
	}

	/// <summary>
	/// All three members take a SqlName and a RewriteMode. Only TransformIdentifier returns a name,
	/// and the other two return decisions.
	/// </summary>
	internal interface IEntryMatcher {
		SqlName TransformIdentifier(SqlName name, RewriteMode mode);
		bool ShouldVisitChildren(SqlName name, RewriteMode mode);
		bool ShouldSkip(SqlName name, RewriteMode mode);
	}

	internal interface IVisitorCallback {
		void AddColumn(ColumnFinder finder, SqlName table, ExprNode expression, ColumnInfo column);
		/// <summary>
		/// Receives a bool array, so results can be written back into a caller-provided array.
		/// </summary>
		void CheckColumnMissing(ColumnFinder finder, SqlName table, ExprNode expression, NotSupportedException2 error, bool[] missing);
	}

	internal interface IItemSource {
		string[] GetPropertyTable();
	}

	internal interface ITextHandler {
		void Handle(string text);
	}

	internal interface IResettable {
		void Reset();
	}

	internal interface INamedWriter {
		string GetName();
		void SetCertificate(Certificate certificate);
	}

	/// <summary>
	/// As a C# struct it defaults to sequential layout. Address and Handle are nint, which is
	/// pointer-sized on the running platform.
	/// </summary>
	internal struct NativeSpan {
		public nint Address;
		public int Length;
		public nint Handle;
	}
}
