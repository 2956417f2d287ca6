/*
 * Declares the planning and compilation contracts. IEmitContext is the widest: it reads grouped
 * expression nodes, plans, compiles and filters per QualifiedName table, and holds get/set pairs
 * such as the limit and maximum depth. It hands out the ICompilationContext that
 * IFactory.CreateNode and the node comparisons take. ICompilationContext exposes the scope
 * factory, options, converters and a string name registry. IProducer and IReducer form a generic
 * pair, and IBucketMap specialises IMultiMap to map IEntryList keys to child buckets.
 */
using System.Collections.Generic;

namespace DataProvider
{
  internal interface IEmitContext
  {
    bool HasErrors();
    RecordList2<QualifiedName> GetBlock(int index);
    RecordList2<IExpression> GetNodes();
    RecordList2<IExpression> GetLeftNodes();
    RecordList2<IExpression> GetRightNodes();
    RecordList2<RecordList2<IExpression>> GetGroupedNodes();
    int GetDepth();
    ICompilationContext GetContext();
    RecordList2<ITypeNode> FilterResultColumns(string name);
    void InitializePlanner(int first, int second);
    IntervalSet PlanFor(QualifiedName table, int index);
    IChunkList CompileSelect(bool first, bool second, QualifiedName table);
    SelectStatement ApplyPivot(SelectStatement statement, QualifiedName table, string[] columns);
    void SetTableRefs(int index, RecordList2<QualifiedName> tables);
    void SetDeferredFlag(bool value);
    void SetTableCatalog(OrderedMap<string, ISymbolTable> catalog, bool value);
    void ProcessNodes(bool first, bool second, RecordList2<QualifiedName> tables, ConnectionProperties<string, RecordList2<ConnectionSettings5>> columns, ConnectionSettings5[] settings, int count);
    void SetLimit(int limit);
    int GetLimit();
    void SetMaxDepth(int depth);
    int GetMaxDepth();
    void RefreshTable(QualifiedName table);
    bool CanFilter(QualifiedName table);
    /// <summary>
    /// RegisterSource and GetSourceInfo pair up on a SelectStatement key and an ExecutionState2
    /// value.
    /// </summary>
    void RegisterSource(SelectStatement statement, ExecutionState2 state);
    ExecutionState2 GetSourceInfo(SelectStatement statement);
    void SetFilter(QualifiedName table, string filter);
    bool IsPlanned(QualifiedName table);
    void SetSelectExpressions(ItemList2<SqlNode> expressions);
    void SetExtraItems(RecordList2<IEntrySet> items);
    void ReleaseNodes();
    int CountRows(ColumnKind kind);
    void LoadServerFlag();
    /// <summary>
    /// Returns an IRegionAnalyzer, whose Analyze takes a row collection and two flags and reports
    /// its outcome as a bool.
    /// </summary>
    IRegionAnalyzer SelectJoinStrategy(QualifiedName table);
  }

  internal interface ICompilationContext
  {
    IScopeContext GetFactory();
    IDatabaseEx GetLogger();
    TypedValueList GetHandles();
    int GetFlags();
    PlanBuilder GetTypes();
    ExecutionState2 GetContext();
    TypedValue GetSymbol(string name);
    QualifiedName GetRoot();
    MetadataCache2 GetScopes();
    QueryOptions2 GetOptions();
    ValueConverter3 GetMatcher(bool value);
    IValueConverter GetConverter(bool value);
    bool IsActive();
    EndpointOrder GetCache();
    /// <summary>
    /// GetTables returns an IRecordComparer, which links back to an ICompilationContext through its
    /// own GetContext.
    /// </summary>
    IRecordComparer GetTables();
    bool IsAlive();
    bool IsBusy();
    void SetAlive(bool value);
    /// <summary>
    /// RegisterName, HasName, RemoveName and ContainsName all key on a name string; only
    /// registration also takes a SourceExpression and an InFilter.
    /// </summary>
    void RegisterName(string name, SourceExpression source, InFilter filter);
    bool HasName(string name);
    void RemoveName(string name);
    bool ContainsName(string name);
  }

  internal interface IRegionAnalyzer
  {
    bool IsReachable();
    IChildCollection GetCurrentRow();
    bool Analyze(IChildCollection row, bool first, bool second);
    bool IsClosed();
  }

  /// <summary>
  /// Extending IComparer&lt;Fragment&gt; lets an instance be passed wherever the framework sorts
  /// Fragment values, for example to List&lt;Fragment&gt;.Sort.
  /// </summary>
  internal interface IRecordComparer : IComparer<Fragment>
  {
    ICompilationContext GetContext();
  }

  /// <summary>
  /// EvdeFenStatement must be an interface for this to compile; GetInner returns that same type.
  /// </summary>
  internal interface IScopeContext : EvdeFenStatement
  {
    void SetScope(ExecutionState2 state);
    ExecutionState2 GetContextOwner();
    bool IsFrozen();
    void SetOwnerBinding(QualifiedName table);
    QualifiedName GetActiveKey();
    /// <summary>
    /// RegisterContainer and FindContainer share a string key and an IContainerNode value;
    /// RegisterBinding and GetBinding share a QualifiedName key and an Expression value.
    /// </summary>
    void RegisterContainer(string name, IContainerNode container);
    IContainerNode FindContainer(string name);
    EvdeFenStatement GetInner();
    ConnectionProperties<object, ConnectionProperties<string, object>> GetParameters();
    void RegisterBinding(QualifiedName table, Expression expression);
    Expression GetBinding(QualifiedName table);
  }

  internal interface IFactory : IStatementBuilder
  {
    INode CreateNode(ColumnSchemaRow row, ICompilationContext context, QualifiedName table, ColumnKind kind);
    ResultSet CreateScope(IScopeContext scope, int index, bool value);
    IDatabaseEx GetDefaultOptions();
    /// <summary>
    /// CreateToken and ReleaseToken both take the EvdeFenStatement that the cursor state belongs
    /// to.
    /// </summary>
    ICursorState CreateToken(EvdeFenStatement statement);
    IStatementBuilder GetParentFactory();
    void ReleaseToken(EvdeFenStatement statement);
    QueryOptions2 GetContextOptions();
    IScopeContext CreateContext(EvdeFenStatement statement, ParsedStatement parsed, TypedValueList values, ExecutionState2 state);
  }

  internal interface ISymbolTable
  {
    int GetSize();
    void SetSize(int size);
    void AddSymbol(ITypeNode symbol);
    RecordList2<ITypeNode> GetSymbols();
  }

  internal interface ILookupProvider
  {
    /// <summary>
    /// All four row queries take the same catalog, schema and table strings and return arrays of
    /// ConnectionSettings5, ColumnKey or ColumnInfo2.
    /// </summary>
    ConnectionSettings5[] GetPrimaryRows(string catalog, string schema, string table);
    ColumnKey[] GetSecondaryRows(string catalog, string schema, string table);
    ColumnKey[] GetTertiaryRows(string catalog, string schema, string table);
    ColumnInfo2[] GetQuaternaryRows(string catalog, string schema, string table);
    string GetPrimaryKey();
    string GetAlternateKey();
  }

  internal interface IProducer<T>
  {
    /// <summary>
    /// Produce is generic in the reducer's result type, and Reduce2222 receives the producer back
    /// with one value, so a reducer holds a producer it can call Continue on.
    /// </summary>
    void Produce<TResult>(IReducer<TResult, T> reducer);
    IProducer<T> Continue();
  }

  internal interface IReducer<TResult, TValue>
  {
    TResult Reduce2222(IProducer<TValue> producer, TValue value);
  }

  internal interface IMultiMap<TKey, TValue>
  {
    /// <summary>
    /// Get22 returns a single TValue per key, while Values and Keys return whole collections.
    /// </summary>
    void Put22(TKey key, TValue value);
    TValue Get22(TKey key);
    ICollection<TValue> Values();
    ICollection<TKey> Keys();
    void Clear();
  }

  internal interface IBucketMap : IMultiMap<IEntryList, IChildBucket>
  {
    /// <summary>
    /// Add2 and Find use the same key and value types as the inherited Put22 and Get22, giving two
    /// pairs of members with identical parameter types.
    /// </summary>
    void Add2(IEntryList key, IChildBucket bucket);
    IChildBucket Find(IEntryList key);
    bool IsEmptyBucket();
    void Trim(RecordList2<IEntryList> keys);
  }
}
