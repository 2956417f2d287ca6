/*
 * Builds query-tree column nodes and the helpers around them. TableReference names a column and
 * writes it as bracketed SQL. AliasedTable fixes a shared empty clause and a placeholder qualified
 * name. LazySubquery runs its query through the execution model on first value request and keeps
 * the result, with subclass hooks for parameters, checking and result building. CorrelatedSubquery
 * stores the current row's correlated column values in a record loader before each run, and
 * ScalarSubquery keeps the first column's value. Also included are a sort/group operator that
 * hands its work to a lazily made function node, sorted and nested maps, a selection-based median,
 * a cached column-metadata lookup, a query runner and a NOT node.
 */
namespace QueryEngine {
  /// <summary>
  /// Column node for a named column; Accept lets a later node take over this node's binding, and
  /// AppendSql writes the name in square brackets.
  /// </summary>
  internal class TableReference: ColumnBase {
    /// <summary>
    /// The qualified name is passed as null here. The pseudo flag is set only when the node has
    /// both a column description and a definition; its value comes from comparing the definition's
    /// "ISPSEUDOCOLUMN" attribute with "true" through StringUtil.d.
    /// </summary>
    public TableReference(INode node, IElementNode parent, IQueryClause clause): this((ITerm)(object)node, node.vT(), node.C(), clause, node.S(), null, parent) {
      ColumnDesc desc = node.p();
      if (desc != null) {
        ColumnDefinition definition = desc.W();
        if (definition != null) {
          SetPseudo(StringUtil.d(definition.vh("ISPSEUDOCOLUMN"), "true"));
        }
      }
    }

    /// <summary>
    /// Copy constructor used by CloneInstance. Sort ordinal, length and the pseudo flag are not
    /// base constructor arguments, so they are copied after the base call.
    /// </summary>
    protected TableReference(IAttributeNode other): this(other.GetExpression(), other.GetSourceType(), other.GetAlias(), other.GetOrdering(), other.GetColumnName(), other.GetQualifiedName(), other.GetParent()) {
      this.SetSortOrdinal(other.GetSortOrdinal());
      SetLength(other.GetLength());
      SetPseudo(other.IsPseudoColumn());
    }

    protected TableReference(ITerm expression, ITerm sourceType, string alias, IQueryClause clause, string columnName, string qualifiedName, IElementNode parent): base(expression, sourceType, alias, clause, columnName, qualifiedName, parent) {
    }

    /// <summary>
    /// A required node leaves this one unchanged. If both nodes already share a bind index,
    /// SelectPlanner.ThrowAmbiguousColumn is called with this node's alias and ordering. Otherwise
    /// this node takes the other's bind index, alias and ordering: with indices 2 and 3, this node
    /// ends up with 3.
    /// </summary>
    public override void Accept(IAttributeNode other) {
      if (other.IsRequired()) {
        return;
      }
      if (GetBindIndex() == other.GetBindIndex()) {
        SelectPlanner.ThrowAmbiguousColumn(GetAlias(), GetOrdering());
      }
      this.SetBindIndex(other.GetBindIndex());
      SetAlias(other.GetAlias());
      this.SetOrdering(other.GetOrdering());
    }

    protected override ColumnBase CloneInstance() {
      // The cast to IAttributeNode picks the protected copy constructor instead of the public
      // INode one.
      ColumnBase column = new TableReference((IAttributeNode)this);
      return column;
    }

    /// <summary>
    /// Debug form "&lt;alias:ordering:qualifiedName&gt;"; a missing part is left empty between the
    /// colons.
    /// </summary>
    override public string ToString() {
      return "<" + GetAlias() + ":" + GetOrdering() + ":" + this.GetQualifiedName() + ">";
    }

    /// <summary>
    /// When StringUtil.y is false for the qualified name, the output is "[qualified].[alias]".
    /// Otherwise it is just "[alias]".
    /// </summary>
    public override TextBuilder AppendSql(TextBuilder builder) {
      if (!StringUtil.y(this.GetQualifiedName())) {
        builder = AppendBracketed(builder, this.GetQualifiedName()).Ys(".");
      }
      TextBuilder result = AppendBracketed(builder, GetAlias());
      return result;
    }

    public static TextBuilder AppendBracketed(TextBuilder builder, string name) {
      // The name first goes through OMf.t with the two bracket characters, and is then wrapped in
      // brackets.
      name = OMf.t(name, "[", "]");
      builder.Ys("[").Ys(name).Ys("]");
      return builder;
    }
  }

  /// <summary>
  /// Column whose expression also serves as its source type. Its ordering is the shared
  /// EmptyClause, and its qualified name is ColumnBase.PlaceholderMarker.
  /// </summary>
  internal class AliasedTable: TableReference {
    /// <summary>
    /// A parameter marker becomes the expression, and the alias is used as both alias and column
    /// name.
    /// </summary>
    internal AliasedTable(ParameterMarker marker, IElementNode parent, string alias): this((ITerm)marker, parent, alias, alias) {
    }

    protected AliasedTable(ITerm expression, IElementNode parent, string alias, string columnName): base(expression, expression, alias, EmptyClause, columnName, ColumnBase.PlaceholderMarker, parent) {
    }

    /// <summary>
    /// Copies through TableReference's IAttributeNode constructor, so sort ordinal, length and
    /// pseudo flag carry over.
    /// </summary>
    private AliasedTable(AliasedTable other): base((IAttributeNode)other) {
    }

    protected override ColumnBase CloneInstance() {
      ColumnBase column = new AliasedTable(this);
      return column;
    }

    /// <summary>
    /// One static clause is shared by every AliasedTable and its subclasses.
    /// </summary>
    private static IQueryClause EmptyClause = new IQueryClause(ColumnBase.PlaceholderMarker);
  }

  /// <summary>
  /// Subquery column that runs its query only when a value is asked for. Subclasses supply how
  /// parameters are gathered (FillColumnList), whether a result set is acceptable (IsValidResult)
  /// and how it becomes a value (BuildResult).
  /// </summary>
  internal abstract class LazySubquery: AliasedTable {
    private ExprWrapper subquery;
    private IConnectionContext connectionContext;
    private ExecModelBase execModel;
    /// <summary>
    /// Null until the first evaluation succeeds. When cacheable is false, it is reset before every
    /// evaluation.
    /// </summary>
    private INodeItem cachedResult;
    private string subqueryAlias;
    private bool cacheable;
    private bool keyed;

    /// <summary>
    /// Factory used by CloneInstance. A clone is built from the same constructor arguments and
    /// starts with no cached result.
    /// </summary>
    protected abstract ColumnBase CreateSubquery(ExprWrapper expression, string alias, IElementNode parent, bool keyed, ExecModelBase execModel, IConnectionContext connectionContext);
    protected abstract bool IsValidResult(IResultSet resultSet);
    protected abstract INodeItem BuildResult(IResultSet resultSet);

    internal LazySubquery(ExprWrapper expression, string alias, IElementNode parent, bool keyed, ExecModelBase execModel, IConnectionContext connectionContext, bool cacheable): base((ITerm)expression, parent, alias, alias) {
      this.subquery = expression;
      this.execModel = execModel;
      this.connectionContext = connectionContext;
      subqueryAlias = alias;
      this.cacheable = cacheable;
      this.keyed = keyed;
    }

    /// <summary>
    /// Fallback column definition named after this node's qualified name and the subquery alias.
    /// Every other argument is fixed.
    /// </summary>
    private ColumnDefinition CreateDefaultColumn(int index) {
      ColumnDefinition definition = new ColumnInfo2(index, "", "", this.GetQualifiedName(), this.GetQualifiedName(), subqueryAlias, subqueryAlias, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
      return definition;
    }

    /// <summary>
    /// Subclasses may return a richer definition. CreateColumnRef falls back to CreateDefaultColumn
    /// if this throws or returns null.
    /// </summary>
    protected virtual ColumnDefinition GetPlaceholder(int index, int position) {
      ColumnDefinition definition = CreateDefaultColumn(index);
      return definition;
    }

    /// <summary>
    /// Turns each parameter marker of the query into a QueryParameter2 built from the marker's M(),
    /// U() and C(), and appends it to parameters. The null return means no record loader is passed;
    /// CorrelatedSubquery overrides this to return its loader.
    /// </summary>
    protected virtual IRecordLoader FillColumnList(ColumnDef query, ParameterList parameters) {
      using (IReferenceEnumerator<ParameterMarker> markers = query.vR().S()) {
        while (markers.MoveNext()) {
          ParameterMarker marker = markers.Current;
          QueryParameter2 parameter = new QueryParameter2(marker.M(), marker.U(), marker.C());
          parameters.Add(parameter);
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the cached value if present. Otherwise it gathers parameters and an optional loader,
    /// runs the query from index 0, checks the result, builds and caches the value, and returns it.
    /// BuildResult runs before the finally block closes the result set, so it must read everything
    /// it needs while the set is still open.
    /// </summary>
    protected INodeItem EvaluateOnce() {
      if (cachedResult != null) {
        return cachedResult;
      }
      ParameterList parameters = new ParameterList();
      IRecordLoader loader = FillParameters(parameters);
      IResultSet resultSet = null;
      try {
        ColumnDef query = this.subquery.S();
        if (ExecModel.tracingEnabled) {
          System.Console.Out.WriteLine("*** Executing correlated or scalar sub-query *** ");
        }
        resultSet = execModel.ExecuteQuery(query, parameters, 0, loader, null);
        // A rejected result ends evaluation with an exception whose message holds the query
        // rendered as SQL by SqlDialect2.B().
        if (!CheckResult(resultSet)) {
          SqlDialect2 dialect = SqlDialect2.B();
          string sql = dialect.Qv(query);
          throw new System.Exception("Sub-query is wrong or not supported: " + sql);
        }
        cachedResult = MakeResult(resultSet);
        return cachedResult;
      }
      finally {
        if (resultSet != null) {
          resultSet.Close();
        }
      }
    }

    /// <summary>
    /// Before any evaluation there is no cached value, so -99 is returned instead of the result's
    /// sentinel.
    /// </summary>
    override public int GetSentinel() {
      int sentinel = cachedResult != null ? cachedResult.GetSentinel() : -99;
      return sentinel;
    }

    /// <summary>
    /// Counts as a key if the parent is a key or the node was built with keyed set.
    /// </summary>
    override public bool IsKey() {
      bool isKey = this.GetParent() != null && this.GetParent().IsKey() || this.keyed;
      return isKey;
    }

    /// <summary>
    /// Has no links to rewrite and no dependencies here; CorrelatedSubquery overrides both.
    /// </summary>
    override public void Link(ChainLink oldLink, ChainLink newLink) {
    }

    override public Off<ChainLink> GetDependencies() {
      Off<ChainLink> dependencies = null;
      return dependencies;
    }

    override public bool HasExpression() {
      bool hasExpression = true;
      return hasExpression;
    }

    /// <summary>
    /// Only reports equality, and only when both nodes hold the very same expression object. Every
    /// other case, including an exception during the check, gives -1, so 1 is never returned.
    /// </summary>
    override public int CompareWith(INodeItem other) {
      try {
        if (other is LazySubquery) {
          if ((object)GetExpression() == (object)((LazySubquery)other).GetExpression()) {
            return 0;
          }
        }
        return -1;
      }
      catch (System.Exception) {
        return -1;
      }
    }

    override public void Resolve(ISchemaTable table) {
    }

    /// <summary>
    /// The key is not used here. Clearing the cache for a non-cacheable subquery forces
    /// EvaluateOnce to run the query again for each call.
    /// </summary>
    override public INodeItem GetValueFromRow(ValueKey key) {
      if (!cacheable) {
        cachedResult = null;
      }
      INodeItem result = EvaluateOnce();
      return result;
    }

    override public INodeItem GetValueAt(ValueKey key) {
      INodeItem result = this.GetValueFromRow(key);
      return result;
    }

    /// <summary>
    /// The clone comes from the subclass factory, not a copy constructor, so cached state is not
    /// carried over.
    /// </summary>
    override protected ColumnBase CloneInstance() {
      ColumnBase column = this.CreateSubquery(this.subquery, subqueryAlias, this.GetParent(), keyed, execModel, connectionContext);
      return column;
    }

    /// <summary>
    /// Exceptions from GetPlaceholder are swallowed, and the default column takes over.
    /// </summary>
    override public ColumnDefinition CreateColumnRef(int index, int position) {
      ColumnDefinition definition = null;
      try {
        definition = GetPlaceholder(index, position);
      }
      catch (System.Exception) {
      }
      ColumnDefinition result = definition == null ? CreateDefaultColumn(index) : definition;
      return result;
    }

    /// <summary>
    /// Exceptions from FillColumnList, IsValidResult and BuildResult pass through these wrappers
    /// unchanged.
    /// </summary>
    private IRecordLoader FillParameters(ParameterList parameters) {
      try {
        return this.FillColumnList(this.subquery.S(), parameters);
      }
      catch (System.Exception) {
        throw;
      }
    }

    private bool CheckResult(IResultSet resultSet) {
      try {
        return this.IsValidResult(resultSet);
      }
      catch (System.Exception) {
        throw;
      }
    }

    private INodeItem MakeResult(IResultSet resultSet) {
      try {
        return this.BuildResult(resultSet);
      }
      catch (System.Exception) {
        throw;
      }
    }
  }

  /// <summary>
  /// Subquery that depends on outer-row columns. For each row it reads those columns' values,
  /// stores them in a record loader, and runs the query again.
  /// </summary>
  internal class CorrelatedSubquery: LazySubquery {
    /// <summary>
    /// Outer columns feeding the subquery. Each one is re-parented to this node in the constructor.
    /// </summary>
    private Off<ChainLink> correlatedColumns;
    /// <summary>
    /// Parallel to correlatedColumns; entry i is filled by Resolve and read by GetValueFromRow. It
    /// is only allocated when a column list is given.
    /// </summary>
    private ColumnDefinition[] columnInfos;
    /// <summary>
    /// Exists only when there are no correlated columns. It holds one "dummy" WindowedColumn so
    /// that GetDependencies still returns a list.
    /// </summary>
    private Off<ChainLink> dummyColumns;
    /// <summary>
    /// Created on the first GetValueFromRow and reused after that. Each row's values are stored
    /// into the same loader.
    /// </summary>
    private IRecordLoader recordLoader;

    /// <summary>
    /// The base cacheable flag is true only when columns is null or empty. So a subquery with
    /// correlated columns runs again on every value request.
    /// </summary>
    public CorrelatedSubquery(Off<IAttributeNode> columns, ExprWrapper expression, string alias, IElementNode parent, bool keyed, ExecModelBase execModel, IConnectionContext connectionContext): base(expression, alias, parent, keyed, execModel, connectionContext, columns == null || columns.S() == 0) {
      correlatedColumns = new Off<ChainLink>();
      if (columns != null) {
        columnInfos = new ColumnDefinition[columns.S()];
        using (ItemEnumerator<IAttributeNode> items = columns.d()) {
          while (items.MoveNext()) {
            IAttributeNode column = items.Current;
            column.SetParent(this);
            correlatedColumns.Add(column);
          }
        }
      }
      if (correlatedColumns.S() == 0) {
        dummyColumns = new Off<ChainLink>();
        dummyColumns.Add(new WindowedColumn(new IGroupTerm("dummy", new IReferenceList<ITerm>()), (IElementNode)this, new IQueryClause("dummy")));
      }
    }

    /// <summary>
    /// Copies the correlated columns into a fresh list for the clone factories. Because the
    /// constructor calls SetParent on each one, passing them to a new instance makes that instance
    /// their parent.
    /// </summary>
    protected Off<IAttributeNode> GetChildQueries() {
      Off<IAttributeNode> result = new Off<IAttributeNode>();
      if (correlatedColumns != null) {
        using (ItemEnumerator<ChainLink> links = correlatedColumns.d()) {
          while (links.MoveNext()) {
            ChainLink link = links.Current;
            result.Add((IAttributeNode)(object)link);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Links are replaced only by attribute nodes. The first matching slot in correlatedColumns
    /// wins; the dummy list is searched only if none matched.
    /// </summary>
    public override void Link(ChainLink oldLink, ChainLink newLink) {
      if (!(newLink is IAttributeNode)) {
        return;
      }
      for (int i = 0; i < correlatedColumns.S(); ++i) {
        if (oldLink == correlatedColumns.PQ(i)) {
          correlatedColumns.i(i, newLink);
          return;
        }
      }
      if (dummyColumns != null) {
        for (int i = 0; i < dummyColumns.S(); ++i) {
          if (oldLink == dummyColumns.PQ(i)) {
            dummyColumns.i(i, newLink);
            return;
          }
        }
      }
    }

    /// <summary>
    /// Correlated columns when there are any, otherwise the dummy list.
    /// </summary>
    override public Off<ChainLink> GetDependencies() {
      Off<ChainLink> dependencies = correlatedColumns.S() > 0 ? correlatedColumns : dummyColumns;
      return dependencies;
    }

    override protected ColumnBase CreateSubquery(ExprWrapper expression, string alias, IElementNode parent, bool keyed, ExecModelBase execModel, IConnectionContext connectionContext) {
      ColumnBase column = new CorrelatedSubquery(GetChildQueries(), expression, alias, parent, keyed, execModel, connectionContext);
      return column;
    }

    /// <summary>
    /// Always required, so TableReference.Accept returns immediately when given one of these.
    /// </summary>
    override public bool IsRequired() {
      bool required = true;
      return required;
    }

    /// <summary>
    /// With a null table, only the base step runs and columnInfos stays unfilled. Otherwise each
    /// correlated column gets a definition from CreateColumnRef(-1, position), and the table's
    /// columns from Pm(null) are scanned for one whose name and qualifier both match through
    /// TextUtil.e.
    /// </summary>
    override public void Resolve(ISchemaTable table) {
      base.Resolve(table);
      if (table == null) {
        return;
      }
      int position = 0;
      for (int i = 0; i < correlatedColumns.S(); ++i) {
        IElementNode column = correlatedColumns.PQ(i);
        columnInfos[i] = column.CreateColumnRef(-1, position);
        string columnName = column.GetColumnName();
        string qualifiedName = column.GetQualifiedName();
        bool found = true;
        using (ItemEnumerator<IAttributeNode> candidates = table.Pm(null).d()) {
          while (candidates.MoveNext()) {
            IAttributeNode candidate = candidates.Current;
            string candidateName = candidate.GetColumnName();
            string candidateQualifier = candidate.GetQualifiedName();
            if (TextUtil.e(columnName, candidateName) && TextUtil.e(qualifiedName, candidateQualifier)) {
              found = true;
              columnInfos[i] = column.CreateColumnRef(-1, position);
              break;
            }
          }
        }
        if (!found) {
          throw new System.Exception("Unknown correlated column '" + qualifiedName + "." + columnName + "'");
        }
      }
    }

    /// <summary>
    /// Relies on Resolve having filled columnInfos. Each correlated column's value for this row is
    /// wrapped with its definition's G() in a CacheEntry2 and stored against the column. The base
    /// call then clears the cache and runs the query, and FillColumnList hands the filled loader to
    /// ExecuteQuery.
    /// </summary>
    override public INodeItem GetValueFromRow(ValueKey key) {
      if (correlatedColumns != null) {
        if (recordLoader == null) {
          recordLoader = new IRecordLoader();
        }
        for (int i = 0; i < correlatedColumns.S(); ++i) {
          IElementNode column = correlatedColumns.PQ(i);
          INodeItem value = column.GetValueFromRow(key);
          ColumnDefinition definition = columnInfos[i];
          CacheEntry2 entry = new CacheEntry2(definition.G(), value.GetPayload(), (string)null);
          recordLoader.Store(column, entry);
        }
      }
      INodeItem result = base.GetValueFromRow(key);
      return result;
    }

    /// <summary>
    /// The base step still adds the query's marker parameters; only the returned loader differs.
    /// </summary>
    protected override IRecordLoader FillColumnList(ColumnDef query, ParameterList parameters) {
      base.FillColumnList(query, parameters);
      IRecordLoader loader = this.recordLoader;
      return loader;
    }

    /// <summary>
    /// Any non-null result set is accepted.
    /// </summary>
    protected override bool IsValidResult(IResultSet resultSet) {
      bool valid = !(resultSet == null);
      return valid;
    }

    /// <summary>
    /// Returns LogicalRules.H when the result set reports IsClosed and LogicalRules.s otherwise.
    /// NegatedExpression.ClassifyResult maps between these same two values.
    /// </summary>
    protected override INodeItem BuildResult(IResultSet resultSet) {
      if (resultSet.IsClosed()) {
        INodeItem result = LogicalRules.H;
        return result;
      }
      else {
        INodeItem result = LogicalRules.s;
        return result;
      }
    }
  }

  /// <summary>
  /// Correlated subquery that keeps the value of the first column instead of a two-way outcome.
  /// Whether it is required is set per instance.
  /// </summary>
  internal sealed class ScalarSubquery: CorrelatedSubquery {
    private bool required;

    public ScalarSubquery(bool required, Off<IAttributeNode> columns, ExprWrapper expression, string alias, IElementNode parent, bool keyed, ExecModelBase execModel, IConnectionContext connectionContext): base(columns, expression, alias, parent, keyed, execModel, connectionContext) {
      this.required = required;
    }

    override protected ColumnBase CreateSubquery(ExprWrapper expression, string alias, IElementNode parent, bool keyed, ExecModelBase execModel, IConnectionContext connectionContext) {
      ColumnBase column = new ScalarSubquery(required, GetChildQueries(), expression, alias, parent, keyed, execModel, connectionContext);
      return column;
    }

    /// <summary>
    /// When IsClosed reports true, the value at column 0 is wrapped with the first column's G();
    /// otherwise the result is EmptyFilter.I. This runs before EvaluateOnce closes the set.
    /// </summary>
    override protected INodeItem BuildResult(IResultSet resultSet) {
      INodeItem result;
      if (resultSet.IsClosed()) {
        result = new RecordValue(resultSet.GetValueAt(0), resultSet.GetColumns()[0].G());
      }
      else {
        result = EmptyFilter.I;
      }
      return result;
    }

    /// <summary>
    /// Unlike CorrelatedSubquery, which is always required, this follows the constructor flag.
    /// </summary>
    override public bool IsRequired() {
      return required;
    }
  }


  /// <summary>
  /// Grouping or ordering node whose evaluation, dependencies and column layout come from a
  /// FuncNode. That node is only created by the first Link call, so members reading function need
  /// Link to have run first.
  /// </summary>
  internal sealed class SortGroupOperator: OfG, ChainLink, IElementNode, IValueNode, INodeItem {
    /// <summary>
    /// The label depends only on whether groupTerms is null, while isGrouping also needs at least
    /// one term. An empty group list gives the "GROUP" label with isGrouping false.
    /// </summary>
    public SortGroupOperator(IReferenceList<ITerm> groupTerms, IReferenceList<IOrderItem> orderItems): base(groupTerms == null ? "ORDER BY" : "GROUP", null) {
      isGrouping = groupTerms != null && groupTerms.H() > 0;
      // Order items are copied only when there is at least one. An empty list leaves orderItems
      // null, which IsAutoIncrement checks.
      if (orderItems != null) {
        if (orderItems.H() > 0) {
          this.orderItems = new IReferenceList<IOrderItem>();
          using (IReferenceEnumerator<IOrderItem> items = orderItems.S()) {
            while (items.MoveNext()) {
              IOrderItem orderItem = items.Current;
              this.orderItems.Add(orderItem);
            }
          }
        }
      }
      // Visits the order items first, then the group terms.
      if (this.IsAutoIncrement()) {
        using (IReferenceEnumerator<IOrderItem> items = this.orderItems.S()) {
          while (items.MoveNext()) {
            IOrderItem orderItem = items.Current;
            this.Visit(orderItem);
          }
        }
      }
      if (isGrouping) {
        using (IReferenceEnumerator<ITerm> terms = groupTerms.S()) {
          while (terms.MoveNext()) {
            ITerm term = terms.Current;
            this.Visit(term);
          }
        }
      }
    }

    public IReferenceList<IOrderItem> GetGroupKeys() {
      IReferenceList<IOrderItem> items = this.orderItems;
      return items;
    }

    override public Off<ChainLink> GetDependencies() {
      Off<ChainLink> dependencies = function.GetDependencies();
      return dependencies;
    }

    override protected ColumnDefinition GetInnerPlaceholder(int index, int position) {
      ColumnDefinition definition = function.CreateColumnRef(index, position);
      return definition;
    }

    override protected INodeItem EvaluateInner(ValueKey key) {
      INodeItem value = function.GetValueFromRow(key);
      return value;
    }

    /// <summary>
    /// Creates the function on the first call from isGrouping, this node's key and the node itself,
    /// then passes on the link change. If a key map is set, an order item stored under the old link
    /// is moved to the new link.
    /// </summary>
    override public void Link(ChainLink oldLink, ChainLink newLink) {
      if (function == null) {
        function = FuncNode.m(isGrouping, GetKey(), this, null, null);
      }
      function.Link(oldLink, newLink);
      if (oldLink != null && keyMap != null) {
        if (keyMap.ContainsKey(oldLink)) {
          IOrderItem orderItem = keyMap.Get(oldLink);
          keyMap.Remove(oldLink);
          keyMap.Replace((IElementNode)newLink, orderItem);
        }
      }
    }

    /// <summary>
    /// For ordered nodes, each order item becomes a direction (Descending gives -1, else 1) and a
    /// null order (k() true gives 1, else -1), and both go to function.F before resolving. Example:
    /// DESC with k true, then ascending with k false, gives directions [-1,1] and nulls [1,-1].
    /// </summary>
    override public void Resolve(ISchemaTable table) {
      if (this.IsAutoIncrement()) {
        int[] directions = new int[orderItems.H()];
        int[] nullOrders = new int[orderItems.H()];
        int index = 0;
        using (IReferenceEnumerator<IOrderItem> items = orderItems.S()) {
          while (items.MoveNext()) {
            IOrderItem orderItem = items.Current;
            directions[index] = orderItem.y().Equals(ytk.Descending) ? -1 : 1;
            nullOrders[index++] = orderItem.k() ? 1 : -1;
          }
        }
        function.F(directions, nullOrders);
      }
      function.Resolve(table);
    }

    override public INodeItem GetValueAt(ValueKey key) {
      INodeItem value = function.x(key);
      return value;
    }

    override public bool HasExpression() {
      bool hasExpression = function.HasExpression();
      return hasExpression;
    }

    /// <summary>
    /// Nullable if the parent is, or if this node groups.
    /// </summary>
    override public bool IsNullableFlag() {
      bool result = this.GetParent() != null && this.GetParent().IsNullableFlag() || isGrouping;
      return result;
    }

    /// <summary>
    /// Ordered if the parent is, or if this node still holds order items; RemoveColumn can make
    /// this false by nulling the list.
    /// </summary>
    override public bool IsAutoIncrement() {
      bool result = this.GetParent() != null && this.GetParent().IsAutoIncrement() || orderItems != null;
      return result;
    }

    override public bool IsReadOnly() {
      bool result = this.GetParent() != null && this.GetParent().IsReadOnly() || function != null && function.IsReadOnly();
      return result;
    }

    override public void ApplyOptions(ITreeIndex options) {
      if (function != null) {
        function.PT(options);
      }
    }

    override public string GetColumnName() {
      return null;
    }

    override public string GetQualifiedName() {
      return null;
    }

    /// <summary>
    /// Has no column position or length of its own, so both report int.MaxValue.
    /// </summary>
    override public int GetSortOrdinal() {
      return int.MaxValue;
    }

    override public int GetLength() {
      return int.MaxValue;
    }

    /// <summary>
    /// For each function item in order, walks up from link through its ancestors, stopping at the
    /// node with no parent, which is not compared. The first item found on that chain moves to
    /// index 0: items [a,b,c] with c an ancestor become [c,a,b].
    /// </summary>
    internal void MoveToFront(ChainLink link) {
      if (function == null) {
        return;
      }
      for (int i = 0; i < ((Off<INodeItem>)function).S(); ++i) {
        INodeItem item = function.PQ(i);
        IElementNode current = link;
        for (; current.GetParent() != null; current = current.GetParent()) {
          if ((object)item == (object)current) {
            INodeItem moved = function.PQ(i);
            function.RemoveAt(i);
            function.B(0, moved);
            return;
          }
        }
      }
    }

    override public IElementNode[] AsArray() {
      IElementNode[] nodes = function.AsArray();
      return nodes;
    }

    /// <summary>
    /// Acts only for an ordered node with a key map that knows the link. The column leaves the
    /// function and its order item leaves orderItems, and when the last item goes the list becomes
    /// null. The item is then passed to q.
    /// </summary>
    public void RemoveColumn(ChainLink link) {
      if (!this.IsAutoIncrement() || keyMap == null) {
        return;
      }
      if (!keyMap.ContainsKey(link)) {
        return;
      }
      IOrderItem orderItem = keyMap.Get(link);
      function.Remove(link);
      orderItems.Remove(orderItem);
      if (orderItems.H() == 0) {
        orderItems = null;
      }
      this.q(orderItem);
    }

    /// <summary>
    /// Maps column nodes to their order items. Without it, Link skips its key rewrite and
    /// RemoveColumn does nothing.
    /// </summary>
    public void SetKeyMap(AliasMap<IElementNode, IOrderItem> map) {
      keyMap = map;
    }

    public bool IsPseudoColumn() {
      bool result = false;
      return result;
    }

    public bool IsPseudoCore() {
      bool result = false;
      return result;
    }

    bool isGrouping;
    FuncNode function;
    IReferenceList<IOrderItem> orderItems;
    AliasMap<IElementNode, IOrderItem> keyMap;
  }

  /// <summary>
  /// Sorted map whose key order comes from KeyComparer instead of the keys' default comparison.
  /// </summary>
  internal class OrderedKeyMap<TKey, TValue>: SourceMap<TKey, TValue>, ONl<TKey, TValue>
      where TKey: OfJ {
    public OrderedKeyMap(): base(new OrderedKeyMap<TKey, TValue>.KeyComparer()) {
    }

    public System.Collections.Generic.ICollection<TKey> GetKeys() {
      var keys = this.Keys;
      return keys;
    }

    public System.Collections.Generic.ICollection<TValue> GetValues() {
      var values = this.Values;
      return values;
    }

    /// <summary>
    /// Two null keys are equal, and a null first key sorts before a non-null one (int.MinValue +
    /// 1). Any non-null first key is compared by its own Pl method, even against null.
    /// </summary>
    public sealed class KeyComparer: System.Collections.Generic.IComparer<TKey> {
      public int Compare(TKey x, TKey y) {
        int result = x == null ? (y == null ? 0 : int.MinValue + 1) : x.Pl(y);
        return result;
      }
    }
  }

  /// <summary>
  /// Map from node lists to column sets, where a null key is stored under one shared NullKey row.
  /// </summary>
  internal class ColumnDefinitionMap: OrderedKeyMap<INodeList, ONf>, ITreeIndex {
    private static RecordRow nullKey = new ColumnDefinitionMap.NullKey();

    /// <summary>
    /// The first value added for a key is kept; later adds for the same key are ignored.
    /// </summary>
    public void AddIfMissing(INodeList key, ONf value) {
      if (key == null) {
        key = nullKey;
      }
      if (!this.ContainsKey(key)) {
        this.Add(key, value);
      }
    }

    public ONf GetOrDefault(INodeList key) {
      if (key == null) {
        key = nullKey;
      }
      return fu(key);
    }

    /// <summary>
    /// A null list clears the whole map. Otherwise each listed key is removed; null entries are
    /// passed to Remove as they are, not turned into nullKey.
    /// </summary>
    public void RemoveAll(Off<INodeList> keys) {
      if (keys == null) {
        this.Clear();
      }
      else {
        using (ItemEnumerator<INodeList> items = keys.d()) {
          while (items.MoveNext()) {
            INodeList key = items.Current;
            Remove(key);
          }
        }
      }
    }

    public bool IsEmpty() {
      return Count == 0;
    }

    /// <summary>
    /// Sentinel row with a constant hash of 0.
    /// </summary>
    private sealed class NullKey: RecordRow {
      public NullKey(): base("pseudonull", (IElementNode)null) {
      }

      override public int GetHashCode() {
        int hash = 0;
        return hash;
      }
    }
  }

  /// <summary>
  /// Column list with a preset capacity, the key list that owns it, and a required flag. The flag
  /// can only go from true to false after construction.
  /// </summary>
  internal class TypedColumnList: OfN, ONf {
    private bool required;
    private INodeList owner;

    public TypedColumnList(int capacity, bool required, INodeList owner): base(capacity) {
      this.required = required;
      this.owner = owner;
    }

    public bool IsRequired() {
      return required;
    }

    public void ClearRequired() {
      required = false;
    }

    public INodeList GetOwner() {
      var key = owner;
      return key;
    }
  }

  /// <summary>
  /// Uses string.Compare with ignoreCase, so the current culture decides the order: "abc" and "ABC"
  /// compare as 0.
  /// </summary>
  internal class CaseInsensitiveComparer: System.Collections.Generic.IComparer<string> {
    public int Compare(string x, string y) {
      int result = string.Compare(x, y, true);
      return result;
    }
  }

  /// <summary>
  /// Two-level index from a group number to entries keyed by an id built from the ValueKey.
  /// </summary>
  internal class NestedExpressionIndex: System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ValueKey>> {
    public void AddEntry(int group, ValueKey key) {
      System.Collections.Generic.Dictionary<int, ValueKey> entries;
      // The id is fQ() + fh() * 10000000: fQ 5 and fh 3 give 30000005. In an unchecked context,
      // fh() above 214 overflows and wraps. An id already in the group keeps its first key, and
      // the later one is dropped.
      int id = key.fQ() + key.fh() * 10000000;
      if (ContainsKey(group)) {
        entries = this[group];
        if (entries.ContainsKey(id)) {
          return;
        }
      }
      else {
        entries = new System.Collections.Generic.Dictionary<int, ValueKey>();
        this.Add(group, entries);
      }
      entries.Add(id, key);
    }

    /// <summary>
    /// Flattens all groups into one list in the dictionaries' enumeration order, without sorting.
    /// </summary>
    public Off<ValueKey> GetAllValues() {
      Off<ValueKey> result = new Off<ValueKey>();
      foreach (System.Collections.Generic.Dictionary<int, ValueKey> entries in this.Values) {
        foreach (ValueKey key in entries.Values) {
          result.Add(key);
        }
      }
      return result;
    }
  }

  /// <summary>
  /// Median by selection: values are split around an approximate median (a median of medians over
  /// chunks of nine) until the k-th smallest is found.
  /// </summary>
  internal class MedianAggregate {
    /// <summary>
    /// Sorts a copy with CompareWith. An odd count returns the middle item. An even count combines
    /// the items at count/2-1 and count/2 through RuntimeHost.H and then RuntimeHost.B with 2L. An
    /// empty list fails when indexing the empty array.
    /// </summary>
    private INodeItem SortedMedian(Off<INodeItem> values) {
      int count = values.S();
      INodeItem[] items = values.a(typeof(INodeItem));
      System.Array.Sort<INodeItem>(items, 0, items.Length, this.comparer);
      INodeItem middle = items[count / 2];
      if (count % 2 == 1) {
        return middle;
      }
      else {
        INodeItem lower = items[count / 2 - 1];
        INodeItem average = RuntimeHost.B(RuntimeHost.H(lower, middle), 2L);
        return average;
      }
    }

    /// <summary>
    /// Fewer than chunkSize values are handled directly by sorting. Otherwise each chunk's sorted
    /// median is taken, and SelectMedian picks the median of those. 20 values give chunks of 9, 9
    /// and 2, so 3 medians.
    /// </summary>
    private INodeItem ApproximateMedian(Off<INodeItem> values) {
      int count = values.S();
      if (count < chunkSize) {
        INodeItem median = this.SortedMedian(values);
        return median;
      }
      Off<Off<INodeItem>> chunks = this.Partition(values, chunkSize);
      Off<INodeItem> medians = new Off<INodeItem>();
      using (ItemEnumerator<Off<INodeItem>> items = chunks.d()) {
        while (items.MoveNext()) {
          Off<INodeItem> chunk = items.Current;
          medians.Add(this.SortedMedian(chunk));
        }
      }
      INodeItem result = this.SelectMedian(medians);
      return result;
    }

    /// <summary>
    /// Consecutive slices of size items; only the last may be shorter.
    /// </summary>
    private Off<Off<INodeItem>> Partition(Off<INodeItem> values, int size) {
      Off<Off<INodeItem>> result = new Off<Off<INodeItem>>();
      for (int start = 0; start < values.S(); start += size) {
        Off<INodeItem> chunk = new Off<INodeItem>();
        for (int offset = 0; offset < size; ++offset) {
          int index = start + offset;
          if (index < values.S()) {
            chunk.Add(values.PQ(index));
          }
        }
        result.Add(chunk);
      }
      return result;
    }

    /// <summary>
    /// k is zero-based. The values are split three ways around the approximate median, and the
    /// search recurses into the lower or higher part. Example [5,1,4,1,3], k=2: the pivot is 3,
    /// lower is [1,1] and equal is [3]. Since 2 is not below 2 but is below 3, the result is 3. An
    /// empty list is not handled by the single-item case and fails in SortedMedian.
    /// </summary>
    private INodeItem SelectKth(Off<INodeItem> values, int k) {
      if (values.S() == 1) {
        INodeItem result = values.PQ(0);
        return result;
      }
      INodeItem pivot = this.ApproximateMedian(values);
      Off<INodeItem> lower = new Off<INodeItem>();
      Off<INodeItem> higher = new Off<INodeItem>();
      Off<INodeItem> equal = new Off<INodeItem>();
      using (ItemEnumerator<INodeItem> items = values.d()) {
        while (items.MoveNext()) {
          INodeItem value = items.Current;
          int comparison = value.CompareWith(pivot);
          if (comparison < 0) {
            lower.Add(value);
          }
          else if (comparison > 0) {
            higher.Add(value);
          }
          else {
            equal.Add(value);
          }
        }
      }
      int lowerCount = lower.S();
      if (k < lowerCount) {
        INodeItem result = this.SelectKth(lower, k);
        return result;
      }
      int equalCount = equal.S();
      if (k < lowerCount + equalCount) {
        INodeItem result = equal.PQ(0);
        return result;
      }
      else {
        INodeItem result = this.SelectKth(higher, k - lowerCount - equalCount);
        return result;
      }
    }

    /// <summary>
    /// Combines the value through RuntimeHost.H with a decimal zero when typeCode is 7, and with a
    /// double zero otherwise.
    /// </summary>
    private static INodeItem ToScale(INodeItem value, int typeCode) {
      INodeItem result = RuntimeHost.H(new RecordValue(typeCode == 7 ? (object)new decimal(0) : (object)0.0d), value);
      return result;
    }

    /// <summary>
    /// Same median rule as SortedMedian but found by selection: 6 values select k=3 and k=2, then
    /// combine those two.
    /// </summary>
    private INodeItem SelectMedian(Off<INodeItem> values) {
      int count = values.S();
      INodeItem upper = this.SelectKth(values, count / 2);
      if (count % 2 == 1) {
        INodeItem result = upper;
        return result;
      }
      INodeItem lower = this.SelectKth(values, count / 2 - 1);
      INodeItem average = RuntimeHost.B(RuntimeHost.H(lower, upper), 2L);
      INodeItem median = average;
      INodeItem resultValue = median;
      return resultValue;
    }

    /// <summary>
    /// Public entry. Each selected value is passed through ToScale before being combined, and the
    /// combined result is passed through it once more.
    /// </summary>
    public INodeItem ComputeScaledMedian(Off<INodeItem> values, int typeCode) {
      int count = values.S();
      INodeItem upper = this.SelectKth(values, count / 2);
      upper = MedianAggregate.ToScale(upper, typeCode);
      if (count % 2 == 1) {
        INodeItem result = upper;
        return result;
      }
      INodeItem lower = this.SelectKth(values, count / 2 - 1);
      lower = MedianAggregate.ToScale(lower, typeCode);
      INodeItem average = RuntimeHost.B(RuntimeHost.H(lower, upper), 2L);
      average = MedianAggregate.ToScale(average, typeCode);
      INodeItem median = average;
      INodeItem resultValue = median;
      return resultValue;
    }

    private MedianAggregate.ExpressionComparer comparer = new MedianAggregate.ExpressionComparer();
    /// <summary>
    /// Both the size below which values are just sorted and the size of each chunk in
    /// ApproximateMedian.
    /// </summary>
    private static int chunkSize = 9;

    public sealed class ExpressionComparer: System.Collections.Generic.IComparer<INodeItem> {
      public int Compare(INodeItem x, INodeItem y) {
        int result = x.CompareWith(y);
        return result;
      }
    }
  }

  /// <summary>
  /// Looks up column metadata through the connection context, keeping every fetched layout in a
  /// cache keyed by a lowercase table/column/schema/catalog string.
  /// </summary>
  internal class Emitter {
    private IConnectionContext connectionContext;
    private AliasMap<string, ColumnDefinition> metadataCache = new AliasMap<string, ColumnDefinition>();

    public Emitter(IConnectionContext connectionContext) {
      this.connectionContext = connectionContext;
    }

    private string BuildColumnKey(IAttributeNode column) {
      IQueryClause table = column.GetOrdering();
      TextBuilder builder = new TextBuilder(table.a()).Ys(".").Ys(column.GetAlias());
      string schema = table.L();
      if (StringUtil.y(schema)) {
        return builder.ToString().ToLower();
      }
      builder.Ys("@").Ys(schema);
      string catalog = table.t();
      if (StringUtil.y(catalog)) {
        return builder.ToString().ToLower();
      }
      builder.Ys("@").Ys(catalog);
      return builder.ToString().ToLower();
    }

    /// <summary>
    /// The schema and catalog arguments decide which parts are added, but the text added comes from
    /// the definition's a() and o(). Keys match BuildColumnKey only when those fields agree with
    /// the table's.
    /// </summary>
    private string BuildMetadataKey(ColumnDefinition definition, string catalog, string schema) {
      TextBuilder builder = new TextBuilder(definition.d()).Ys(".").Ys(definition.H());
      if (StringUtil.y(schema)) {
        return builder.ToString().ToLower();
      }
      builder.Ys("@").Ys(definition.a());
      if (StringUtil.y(catalog)) {
        return builder.ToString().ToLower();
      }
      builder.Ys("@").Ys(definition.o());
      return builder.ToString().ToLower();
    }

    /// <summary>
    /// Columns without an ordering give null. A cache hit returns the stored definition without
    /// querying. On a miss, every returned layout is cached, and the one whose key matches is
    /// chosen. A second match returns null at once, leaving later layouts uncached. With no match,
    /// null is returned, and the next call queries again.
    /// </summary>
    public ColumnDefinition FindMetaTable(IAttributeNode column) {
      IQueryClause table = column.GetOrdering();
      if (table == null) {
        return null;
      }
      string key = BuildColumnKey(column);
      ColumnDefinition definition = null;
      if (this.metadataCache.ContainsKey(key)) {
        definition = this.metadataCache.Get(key);
      }
      else {
        if (ExecModel.tracingEnabled) {
          System.Console.Out.WriteLine("[*] Querying meta-data of table '" + table.a() + "'");
        }
        ColumnDefinition[] layouts = connectionContext.GetLayouts(table.t(), table.L(), table.a());
        bool found = false;
        foreach (ColumnDefinition layout in layouts) {
          string layoutKey = this.BuildMetadataKey(layout, table.t(), table.L());
          this.metadataCache.Replace(layoutKey, layout);
          if (StringUtil.d(layoutKey, key)) {
            if (found) {
              return null;
            }
            definition = layout;
            found = true;
          }
        }
      }
      return definition;
    }
  }

  /// <summary>
  /// Holds a query and its clause and runs them through the execution model. The caller provides
  /// the parameters and start index, and no record loader is passed.
  /// </summary>
  internal class Generator {
    private ColumnDef query;
    private ExecModelBase execModel;
    private IQueryClause clause;

    public Generator(ExecModelBase execModel, ColumnDef query, IQueryClause clause) {
      this.query = query;
      this.clause = clause;
      this.execModel = execModel;
    }

    public IResultSet Execute(ParameterList parameters, int index) {
      if (ExecModel.tracingEnabled) {
        System.Console.Out.WriteLine("*** Executing mocked query *** " + this.query + "");
      }
      IResultSet resultSet = execModel.ExecuteQuery(query, parameters, index, null, clause);
      return resultSet;
    }
  }

  /// <summary>
  /// NOT node over one operand. Values are classified by ClassifyResult, and the node is always
  /// required.
  /// </summary>
  internal class NegatedExpression: OvC {
    private bool keyed;
    private IWrapTerm operand;
    private IReferenceCondition condition;

    /// <summary>
    /// The operand is visited before the fields are stored.
    /// </summary>
    public NegatedExpression(IWrapTerm operand, IElementNode parent, IReferenceCondition condition, bool keyed): base("NOT", parent) {
      this.keyed = keyed;
      this.Visit(operand);
      this.operand = operand;
      this.condition = condition;
    }

    public IReferenceCondition GetLookup() {
      IReferenceCondition result = this.condition;
      return result;
    }

    public OrderSpec GetOperand() {
      OrderSpec result = this.operand;
      return result;
    }

    /// <summary>
    /// After resolving, the value is taken from the child returned by p(), if there is one.
    /// </summary>
    public override void Resolve(ISchemaTable table) {
      base.Resolve(table);
      IElementNode child = p();
      if (child != null) {
        SetValueCore(child.GetValueOrNull());
      }
    }

    /// <summary>
    /// An empty value gives LogicalRules.o. A value equal to LogicalRules.H gives LogicalRules.s,
    /// and anything else gives LogicalRules.H.
    /// </summary>
    protected override INodeItem ClassifyResult(INodeItem value) {
      INodeItem result;
      if (value.IsEmpty()) {
        result = LogicalRules.o;
      }
      else {
        result = value.CompareWith(LogicalRules.H) == 0 ? LogicalRules.s : LogicalRules.H;
      }
      return result;
    }

    public override bool IsRequired() {
      bool required = true;
      return required;
    }

    public override bool IsKey() {
      bool isKey = base.IsKey() || keyed;
      return isKey;
    }

    /// <summary>
    /// Having a condition is enough to be writable, whatever the base reports.
    /// </summary>
    public override bool IsWritable() {
      bool writable = condition != null || base.IsWritable();
      return writable;
    }

    /// <summary>
    /// The condition's C().p(), or null when either the condition or its C() is null.
    /// </summary>
    public override string GetQualifiedName() {
      string name = condition == null ? null : condition.C() == null ? null : condition.C().p();
      return name;
    }

    /// <summary>
    /// Uses the same mapping as ClassifyResult.
    /// </summary>
    protected override INodeItem ClassifyValue(INodeItem value) {
      INodeItem result = this.ClassifyResult(value);
      return result;
    }
  }
}
