/*
 * Builds a tree of nodes for rewritten query columns and evaluates them row by row, plus a helper
 * that combines pushed-down filter terms. A node is first entered with a writer cursor, which
 * stores the cursor and builds its column metadata, and is then evaluated per row through
 * EvaluateCore for scalar use or FindOwner for aggregate use. SqlQueryNode.CreateNode picks a node
 * subclass from the column's name, and each subclass changes how its children's values become the
 * result. PushedCriteria keeps a list of FilterNode terms and combines them by pairwise AND, OR
 * merging, negation and a lazy OR fold that ToString and the IsAlways checks read.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace QueryRewriting
{
/// <summary>
/// Base node that holds the cursor, the cached column info and the child list, and sends scalar and
/// aggregate evaluation to the subclass hooks with the column info built during Enter.
/// </summary>
internal abstract class QueryNodeBase : ValueExpression {
    private ColumnInfo3 columnInfo;

    /// <summary>
    /// Created lazily by GetChildren, so a node that never gets children never allocates a list.
    /// </summary>
    private ResultList<ILeafNode> children;

    /// <summary>
    /// Set only by Enter. GetContext returns null until Enter has run.
    /// </summary>
    private IWriterCursor cursor;

    protected abstract ColumnInfo3 BuildQuery(IWriterCursor cursor);

    protected abstract IObjectHolder2 CompileScalar(IItemList row, ColumnInfo3 column);

    protected abstract IObjectHolder2 CompileAggregate(IItemList row, ColumnInfo3 column);

    internal QueryNodeBase(Expression2 expression, string name, ITreeNode parent) : base(name, parent) {
      PushValue(expression);
    }

    protected IWriterCursor GetContext() {
      return cursor;
    }

    /// <summary>
    /// Reuses the cached info when its S() already equals the requested ordinal. Otherwise it
    /// builds a copy through WithOrdinal, so ordinal changes never touch the earlier instance.
    /// Example: info cached with S() = 2 and a request for ordinal 5 gives a new copy for ordinal
    /// 5.
    /// </summary>
    protected override ColumnInfo3 BuildColumnInfo(int ordinal, int level) {
      if (columnInfo == null) {
        columnInfo = BuildInfo(ordinal);
      } else if (columnInfo.S() != ordinal) {
        columnInfo = ColumnInfo3.WithOrdinal(ordinal, columnInfo);
      }
      return columnInfo;
    }

    public override int GetOrdinal() {
      // Before any column info exists, the ordinal comes from the base class instead of the cached
      // info.
      int ordinal = columnInfo != null ? columnInfo.S() : base.GetOrdinal();
      return ordinal;
    }

    /// <summary>
    /// A null oldChild means "add": newChild goes through Add, which is how the SqlQueryNode
    /// constructor attaches its placeholder child. Otherwise only the first entry that is
    /// reference-equal to oldChild is passed to F. If nothing matches, the list is left unchanged.
    /// </summary>
    public override void Swap(ILeafNode oldChild, ILeafNode newChild) {
      ResultList<ILeafNode> list = GetChildren();
      if (oldChild == null) {
        list.Add(newChild);
        return;
      }
      for (int index = 0; index < list.ra(); index++) {
        if (list.LB(index) == oldChild) {
          list.F(index, newChild);
          return;
        }
      }
    }

    public override ResultList<ILeafNode> GetChildren() {
      if (children == null) {
        children = new ResultList<ILeafNode>();
      }
      return children;
    }

    /// <summary>
    /// True only when every child reports IsRoot. A node with no children counts as root.
    /// </summary>
    public override bool IsRoot() {
      using (RowEnumerator<ILeafNode> enumerator = GetChildren().c()) {
        while (enumerator.MoveNext()) {
          ITreeNode child = enumerator.get_Current();
          if (!child.IsRoot()) {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// The cursor must be stored before BuildQuery runs, because subclasses read it through
    /// GetContext during and after the build. The column info returned here is what EvaluateCore
    /// and FindOwner later pass to the hooks, so Enter has to come before any evaluation.
    /// </summary>
    public override void Enter(IWriterCursor cursor) {
      this.cursor = cursor;
      columnInfo = BuildQuery(cursor);
    }

    protected override IObjectHolder2 EvaluateCore(IItemList row) {
      IObjectHolder2 result = this.CompileScalar(row, columnInfo);
      return result;
    }

    public override IObjectHolder2 FindOwner(IItemList row) {
      IObjectHolder2 result = this.CompileAggregate(row, columnInfo);
      return result;
    }
}

/// <summary>
/// Node that evaluates a function call: each child's value becomes one argument, and the executor's
/// expression is invoked through a provider context that wraps the query context.
/// </summary>
internal class SqlQueryNode : QueryNodeBase {
    private readonly IQueryExecutor executor;

    protected string tableName;

    private readonly ContextBase queryContext;

    private readonly ProviderContext providerContext;

    /// <summary>
    /// Starts at Int32.MaxValue and changes only when SetWidth runs with no Copy() present.
    /// </summary>
    private int width = Int32.MaxValue;

    /// <summary>
    /// The order of checks matters: an AliasedColumn named "_ROW_NUMBER_", one of the JSON function
    /// names, or "CASE" gets its own subclass, and any other name gets a plain SqlQueryNode. A
    /// ColumnDefinition becomes a PassThroughNode. Any other expression yields null, so callers
    /// must handle a missing node.
    /// </summary>
    public static ILeafNode CreateNode(QueryNode query, Expression expression, ConnectionBase connection, ITreeNode parent) {
      AliasedColumn column = expression as AliasedColumn;
      if (column != null) {
        string name = ((Expression2)column).F();
        IQueryExecutor executor = FormulaFactory.I.sx(column);
        ContextBase context = new QueryContext(connection, query, null);
        if (StringUtil.NamesEqual(name, "_ROW_NUMBER_")) {
          return new RowNumberNode(column, executor, parent, context);
        }
        if (StringUtil.ContainsName(JsonFunctionNode.JsonFunctionNames, name)) {
          return new JsonFunctionNode(column, name, executor, parent, context);
        }
        if (StringUtil.NamesEqual(name, "CASE")) {
          return new CaseNode(column, executor, parent, context);
        }
        return new SqlQueryNode(column, executor, name, parent, context);
      }
      ColumnDefinition definition = expression as ColumnDefinition;
      if (definition != null) {
        return new PassThroughNode(definition, parent);
      }
      return null;
    }

    public SqlQueryNode(AliasedColumn column, IQueryExecutor executor, string name, ITreeNode parent, ContextBase context) : base(column, name, parent) {
      // When the column's t() is null or empty, the node's name stands in for the table name in
      // the built column info.
      tableName = column.t();
      if (StringUtil.IsNullOrEmpty(tableName)) {
        tableName = name;
      }
      this.queryContext = context;
      providerContext = new ContextAdapter(context);
      this.executor = executor;
      // When column.U().l() is zero, a placeholder EmptySourceNode is appended as a child.
      // CompileColumns skips it when collecting arguments.
      if (column.U().l() == 0) {
        Swap(null, new EmptySourceNode(this));
      }
    }

    /// <summary>
    /// Leaves the executor and both contexts null. Only subclasses that override both BuildQuery
    /// and CompileColumns, as PassThroughNode does, can use this constructor without reaching those
    /// fields.
    /// </summary>
    public SqlQueryNode(Expression2 expression, ITreeNode parent) : base(expression, expression.F(), parent) {
      tableName = expression.t();
      if (StringUtil.IsNullOrEmpty(tableName)) {
        tableName = expression.F();
      }
      executor = null;
      queryContext = null;
      providerContext = null;
    }

    protected override ColumnInfo3 BuildQuery(IWriterCursor cursor) {
      // Children are entered first so their own metadata exists before the executor resolves the
      // result set against them.
      using (RowEnumerator<ILeafNode> enumerator = GetChildren().c()) {
        while (enumerator.MoveNext()) {
          enumerator.get_Current().Enter(cursor);
        }
      }
      // The scoped context lets column lookups during result-set resolution search this node's
      // children before falling back to the outer query context.
      ScopedContext scope = new ScopedContext(this.queryContext, GetChildren());
      TypeDescriptor descriptor = executor.GetResultSet(scope);
      // The provider context receives the resolved descriptor before any row evaluation invokes a
      // function through it.
      providerContext.SetMetadata(descriptor);
      ColumnInfo3 column = new ColumnInfo3(-1, "", "", null, null, GetKey(), tableName, TypeMapper.I(descriptor.f), 0, descriptor.S, descriptor.I, descriptor.e, false, false, false, true, true, false, false, null, null, null);
      return column;
    }

    /// <summary>
    /// Forwards to Copy() when one exists, so the local width is updated only on a node without a
    /// copy. GetWidth always returns the local value.
    /// </summary>
    public override void SetWidth(int value) {
      if (Copy() != null) {
        Copy().SetWidth(value);
      } else {
        width = value;
      }
    }

    public override int GetWidth() {
      return width;
    }

    protected override IObjectHolder2 CompileScalar(IItemList row, ColumnInfo3 column) {
      return CompileColumns(row, column, false);
    }

    protected override IObjectHolder2 CompileAggregate(IItemList row, ColumnInfo3 column) {
      return CompileColumns(row, column, true);
    }

    /// <summary>
    /// The index passed to CompileItem is the child's position in the full list, counting skipped
    /// placeholders, and JsonFunctionNode relies on index 0 being the first child. For results from
    /// the listed function types only, the value goes through the primary table's
    /// ConvertWithDefault with column.m() and column.U() before it is wrapped.
    /// </summary>
    protected virtual IObjectHolder2 CompileColumns(IItemList row, ColumnInfo3 column, bool aggregate) {
      ResultList<object> arguments = new ResultList<object>();
      ResultList<ILeafNode> list = GetChildren();
      for (int index = 0; index < list.ra(); index++) {
        ILeafNode child = list.LB(index);
        if (!(child is EmptySourceNode)) {
          arguments.Add(this.CompileItem(index, row, child, aggregate));
        }
      }
      IExpression function = executor.GetExpression(this.queryContext);
      object value = function.Invoke(providerContext, arguments.Y(typeof(object)));
      if (function is wdr || function is wGz || function is wMY || function is IsNullFunction2 || function is wLr || function is wLa || function is wrF) {
        value = this.queryContext.GetPrimaryTable().ConvertWithDefault(value, column.m(), column.U(), null);
      }
      return new ValueNode2(value, column.m(), GetContext().IsEmpty());
    }

    /// <summary>
    /// A null holder from the child becomes a null argument rather than an error.
    /// </summary>
    protected virtual object CompileItem(int index, IItemList row, ILeafNode child, bool aggregate) {
      IObjectHolder2 holder = this.SelectItemExpr(child, row, aggregate);
      return holder != null ? holder.GetHeldObject() : null;
    }

    /// <summary>
    /// The aggregate flag picks FindOwner over FindItem, so a whole subtree is evaluated
    /// consistently in one mode.
    /// </summary>
    protected IObjectHolder2 SelectItemExpr(ILeafNode child, IItemList row, bool aggregate) {
      if (aggregate) {
        return child.FindOwner(row);
      }
      return child.FindItem(row);
    }

    protected ContextBase GetSourceContext() {
      return this.queryContext;
    }

    /// <summary>
    /// Maps provider-context queries onto the wrapped ContextBase. The constructor casts the host
    /// to ConnectionBase, which throws InvalidCastException if the host is any other type.
    /// </summary>
    internal sealed class ContextAdapter : DefaultProviderContext {
      private readonly ContextBase context;

      public ContextAdapter(ContextBase context) : base((ConnectionBase)context.GetHost()) {
        this.context = context;
      }

      public override IConnectionHost GetConnection() {
        return context.GetHost();
      }

      public override IValueEvaluator GetSchemaCache() {
        return context.GetQueryFormatter();
      }

      public override IValueConverter2 GetReadStore() {
        return context.GetPrimaryTable();
      }

      public override IValueConverter2 GetWriteStore() {
        return context.GetSecondaryTable();
      }

      public override IFormatter GetSettings() {
        return context.GetConnectionInfo();
      }
    }

    /// <summary>
    /// Placeholder child: binding does nothing, and both empty-scalar and empty-aggregate
    /// resolution yield Literal.Null.
    /// </summary>
    private sealed class EmptySourceNode : GeneratedColumn {
      public EmptySourceNode(ITreeNode parent) : base(new VariableExpression(ValueKind.c, null), parent, null) {
      }

      public override void Bind(IWriterCursor cursor) {
      }

      public override IObjectHolder2 ResolveEmptyScalar(IItemList row) {
        return Literal.Null;
      }

      public override IObjectHolder2 ResolveEmptyAggregate(IItemList row) {
        return Literal.Null;
      }

      protected override ColumnRef2 CreateEmptyClone() {
        // The clone is parented to Copy() rather than to this node's parent.
        ColumnRef2 clone = new EmptySourceNode(Copy());
        return clone;
      }
    }

    /// <summary>
    /// Delegates every query to the inner context except FindFunction, which first looks for a
    /// matching column among the captured children.
    /// </summary>
    private sealed class ScopedContext : ContextBase {
      private readonly ContextBase inner;

      private readonly ResultList<ILeafNode> children;

      public ScopedContext(ContextBase inner, ResultList<ILeafNode> children) {
        this.inner = inner;
        this.children = children;
      }

      public override IConnectionHost GetHost() {
        return inner.GetHost();
      }

      public override IValueConverter2 GetPrimaryTable() {
        return inner.GetPrimaryTable();
      }

      public override IValueConverter2 GetSecondaryTable() {
        return inner.GetSecondaryTable();
      }

      public override IFormatter GetConnectionInfo() {
        return inner.GetConnectionInfo();
      }

      public override IValueEvaluator GetQueryFormatter() {
        return inner.GetQueryFormatter();
      }

      public override ColumnInfo2 FindFunction(Expression2 expression) {
        // The name to match comes from expression.t(), and the qualifier from TB().O() when TB()
        // is non-null. Only when no child column matches is the lookup passed to the inner
        // context.
        ColumnInfo3 column = FindColumn(children, expression.t(), ((expression.TB() == null) ? null : expression.TB().O()));
        ColumnInfo2 result = ((column == null) ? inner.FindFunction(expression) : column);
        return result;
      }

      public override IExpression CompileExpression(AliasedColumn column) {
        return inner.CompileExpression(column);
      }

      public override bool AcceptsDateTimeStrings() {
        return useDateTimeStrings;
      }

      public override PropertyDictionary<string, object> GetSystemVariables() {
        return inner.GetSystemVariables();
      }

      /// <summary>
      /// Depth-first search over each node's ancestors. An ancestor that has a child list is
      /// searched recursively. An ancestor without one matches when it is a non-root
      /// ColumnExpression2 whose label equals the name and, if a qualifier is given, whose caption
      /// equals it. The first match wins, and a null or empty qualifier accepts any caption.
      /// </summary>
      private ColumnInfo3 FindColumn(ResultList<ILeafNode> nodes, string name, string qualifier) {
        using (RowEnumerator<ILeafNode> enumerator = nodes.c()) {
          while (enumerator.MoveNext()) {
            ITreeNode[] ancestors = enumerator.get_Current().GetAncestors();
            for (int index = 0; index < ancestors.Length; index++) {
              ITreeNode node = ancestors[index];
              ResultList<ILeafNode> nested = node.GetChildren();
              if (nested != null) {
                ColumnInfo3 found = FindColumn(nested, name, qualifier);
                if (found != null) {
                  return found;
                }
              } else if (node is ColumnExpression2 && !node.IsRoot() && StringUtil.NamesEqual(node.GetLabel(), name) && (StringUtil.IsNullOrEmpty(qualifier) || StringUtil.NamesEqual(node.GetCaption(), qualifier))) {
                return node.GetRange(-1, 0);
              }
            }
          }
        }
        return null;
      }
    }
}

/// <summary>
/// Numbers rows through aggregate evaluation by writing a running counter into the row's item at
/// this node's ordinal.
/// </summary>
internal sealed class RowNumberNode : SqlQueryNode {
    private int rowNumber;

    public RowNumberNode(AliasedColumn column, IQueryExecutor executor, ITreeNode parent, ContextBase context) : base(column, executor, "_ROW_NUMBER_", parent, context) {
    }

    protected override IObjectHolder2 CompileScalar(IItemList row, ColumnInfo3 column) {
      // Scalar evaluation yields a null value that carries the column's m() type.
      IObjectHolder2 result = new ValueNode2(null, column.m(), false);
      return result;
    }

    protected override IObjectHolder2 CompileAggregate(IItemList row, ColumnInfo3 column) {
      IObjectHolder2 holder = row.GetItemAt(GetOrdinal());
      // Post-increment, so the first aggregate call writes 0, the next 1, and so on. The counter
      // lives on the node and is never reset here.
      holder.SetHeldObject(rowNumber++);
      return Literal.Null;
    }
}

/// <summary>
/// Evaluates CASE over a child layout of one operand at index 0, then condition/result pairs, then
/// an optional trailing else.
/// </summary>
internal sealed class CaseNode : SqlQueryNode {
    public CaseNode(AliasedColumn column, IQueryExecutor executor, ITreeNode parent, ContextBase context) : base(column, executor, "CASE", parent, context) {
    }

    protected override IObjectHolder2 CompileColumns(IItemList row, ColumnInfo3 column, bool aggregate) {
      ResultList<ILeafNode> list = GetChildren();
      int count = list.ra();
      bool matched = false;
      IObjectHolder2 operand = this.SelectItemExpr(list.LB(0), row, aggregate);
      // An operand of Literal.Null means the searched form: each condition is compared with
      // ThreeValuedBoolean.True instead of with the operand.
      bool hasOperand = operand != Literal.Null;
      IWriterCursor cursor = GetContext();
      object value = null;
      int index = 1;
      // The loop stops once fewer than two children remain after index. Example: 6 children [op,
      // c1, r1, c2, r2, else] with no match leave index at 5, and the fallback reads child 5. With
      // 5 children and no match, index reaches 5 and value stays null.
      while (index + 1 < count) {
        ILeafNode condition = list.LB(index++);
        IObjectHolder2 conditionValue = this.SelectItemExpr(condition, row, aggregate);
        if (hasOperand) {
          matched = operand.CompareHeldObject(conditionValue, cursor) == 0;
        } else {
          matched = conditionValue.CompareHeldObject(ThreeValuedBoolean.True, cursor) == 0;
        }
        if (matched) {
          IObjectHolder2 branch = this.SelectItemExpr(list.LB(index), row, aggregate);
          value = branch.GetHeldObject();
          break;
        }
        index++;
      }
      if (!matched && index < count) {
        IObjectHolder2 fallback = this.SelectItemExpr(list.LB(index), row, aggregate);
        value = fallback.GetHeldObject();
      }
      // Only a non-null branch value is converted. A missing match without an else stays null.
      if (value != null) {
        value = GetSourceContext().GetPrimaryTable().ConvertWithDefault(value, column.m(), column.U(), null);
      }
      return new ValueNode2(value, column.m(), cursor.IsEmpty());
    }
}

/// <summary>
/// Wraps a ColumnDefinition and returns its first child's scalar value unchanged, with fixed
/// metadata from TypeDescriptor.p.
/// </summary>
internal sealed class PassThroughNode : SqlQueryNode {
    public PassThroughNode(ColumnDefinition definition, ITreeNode parent) : base(definition, parent) {
    }

    protected override ColumnInfo3 BuildQuery(IWriterCursor cursor) {
      TypeDescriptor descriptor = TypeDescriptor.p;
      ColumnInfo3 column = new ColumnInfo3(-1, "", "", null, null, GetKey(), tableName, descriptor.f, 0, descriptor.S, descriptor.I, descriptor.e, false, false, false, true, true, false, false, null, null, null);
      return column;
    }

    /// <summary>
    /// The base Enter stores the cursor and builds the fixed metadata. This override then enters
    /// only the first child, and it requires that child to exist.
    /// </summary>
    public override void Enter(IWriterCursor cursor) {
      base.Enter(cursor);
      GetChildren().LB(0).Enter(cursor);
    }

    protected override IObjectHolder2 CompileColumns(IItemList row, ColumnInfo3 column, bool aggregate) {
      // Always uses FindItem, so aggregate evaluation also returns the scalar value of the first
      // child.
      IObjectHolder2 result = GetChildren().LB(0).FindItem(row);
      return result;
    }
}

/// <summary>
/// JSON function node whose first argument, when it is a column expression, is passed as a
/// JsonNavigator loaded with that column's text instead of the raw string.
/// </summary>
internal sealed class JsonFunctionNode : SqlQueryNode {
    public static string[] JsonFunctionNames = new string[]{"JSON_EXTRACT", "JSON_COUNT", "JSON_SUM", "JSON_MIN", "JSON_MAX"};

    public JsonFunctionNode(AliasedColumn column, string name, IQueryExecutor executor, ITreeNode parent, ContextBase context) : base(column, executor, name, parent, context) {
    }

    /// <summary>
    /// Builds the key from the printed column reference (owner plus text) behind fixed prefixes.
    /// Every JSON node that reads the same column under the same cursor therefore shares one state
    /// entry.
    /// </summary>
    private static string BuildStateKey(ColumnExpression2 column) {
      ColumnReference reference = new ColumnReference(column.GetNodeOwner(), column.GetNodeText());
      ExpressionList<Expression2> expressions = new ExpressionList<Expression2>();
      expressions.Add(reference);
      string text = Printer.b().Ct(expressions);
      string key = String.Concat("JSONCoreFunc", ":", "QueryContextStateStoreKey", ":", text);
      return key;
    }

    /// <summary>
    /// The text is reloaded only when the row position differs from the one the entry last loaded.
    /// Example: two JSON functions over the same column on row 7 load the text once and both
    /// receive the same navigator. Null or empty text returns Literal.Null without updating the
    /// entry, so the next call for that row evaluates the child again.
    /// </summary>
    protected override object CompileItem(int index, IItemList row, ILeafNode child, bool aggregate) {
      if (index == 0 && child is ColumnExpression2) {
        JsonStateEntry entry = GetState((ColumnExpression2)child);
        int position = row.GetPosition();
        if (!entry.MatchesIndex(position)) {
          string text = (string)base.CompileItem(index, row, child, aggregate);
          if (StringUtil.IsNullOrEmpty(text)) {
            return Literal.Null;
          }
          entry.ApplyConnectionOptions(position, text);
        }
        return entry.connectionBuilder;
      }
      return base.CompileItem(index, row, child, aggregate);
    }

    /// <summary>
    /// State is kept in the cursor's property dictionary. It therefore lives as long as that cursor
    /// and is created on first use for each key.
    /// </summary>
    private JsonStateEntry GetState(ColumnExpression2 column) {
      IWriterCursor cursor = GetContext();
      PropertyDictionary<string, object> properties = cursor.GetProperties();
      JsonStateEntry entry;
      string key = BuildStateKey(column);
      if (properties.ContainsKey(key)) {
        entry = (JsonStateEntry)properties.Y(key);
      }
      else {
        entry = new JsonStateEntry();
        properties.W(key, entry);
      }
      return entry;
    }

    private sealed class JsonStateEntry {
      /// <summary>
      /// Starts at -1 so the first MatchesIndex check fails and the first call loads the text.
      /// </summary>
      private int rowPosition = -1;

      public JsonNavigator connectionBuilder;

      /// <summary>
      /// The navigator is created once and reused through Sc() afterwards. The options and text are
      /// applied on every reload, and the position is recorded last.
      /// </summary>
      public void ApplyConnectionOptions(int position, string text) {
        if (connectionBuilder == null) {
          connectionBuilder = new JsonNavigator(null);
        }
        else {
          connectionBuilder.Sc();
        }
        connectionBuilder.b(true);
        connectionBuilder.bT("CacheContent=False");
        connectionBuilder.bT("FireEventsOnBrackets=True");
        connectionBuilder.bT("StringProcessingOptions=1");
        connectionBuilder.c(text);
        rowPosition = position;
      }

      public bool MatchesIndex(int position) {
        return rowPosition == position;
      }
    }
}

/// <summary>
/// The constructor is private, so instances come only from inside the class. NullInstance is the
/// shared instance, with Kind.None.
/// </summary>
internal class NullExpressionHolder {
    private enum Kind {
      None
    }

    public static NullExpressionHolder NullInstance = new NullExpressionHolder(Kind.None);

    private NullExpressionHolder.Kind kind;

    private NullExpressionHolder(NullExpressionHolder.Kind kind) {
      this.kind = kind;
    }
}

/// <summary>
/// Holds filter terms together with a disjunction flag and the cursor that every combining call
/// passes to FilterNode. The combined clause exists only after Normalize runs.
/// </summary>
internal sealed class PushedCriteria {
    private ResultList<FilterNode> terms;

    private FilterNode combined;

    private readonly IWriterCursor cursor;

    private readonly bool disjunction;

    public PushedCriteria(ResultList<FilterNode> terms, bool disjunction, IWriterCursor cursor) {
      this.terms = terms;
      this.disjunction = disjunction;
      this.cursor = cursor;
    }

    public PushedCriteria(bool e, string f, bool? g, NodeSet nodes, IWriterCursor cursor) : this(e, f, g, nodes, false, cursor) {
    }

    public PushedCriteria(bool e, string f, bool? g, NodeSet nodes, bool disjunction, IWriterCursor cursor) : this(new FilterNode(e, f, g, false, nodes), disjunction, cursor) {
    }

    private PushedCriteria(FilterNode term, bool disjunction, IWriterCursor cursor) {
      this.terms = new ResultList<FilterNode>();
      this.terms.Add(term);
      this.disjunction = disjunction;
      this.cursor = cursor;
    }

    public bool IsDisjunction() {
      return disjunction;
    }

    /// <summary>
    /// Calls AppendAnd for every pair of one term from this object and one from other, collecting
    /// whatever it adds into a new list. Example: 2 terms by 3 terms makes 6 calls. The result is a
    /// disjunction if either input was.
    /// </summary>
    public PushedCriteria CrossJoin(PushedCriteria other) {
      ResultList<FilterNode> result = new ResultList<FilterNode>();
      using (RowEnumerator<FilterNode> outer = this.terms.c()) {
        while (outer.MoveNext()) {
          FilterNode left = outer.get_Current();
          using (RowEnumerator<FilterNode> inner = other.terms.c()) {
            while (inner.MoveNext()) {
              left.AppendAnd(inner.get_Current(), result, cursor);
            }
          }
        }
      }
      return new PushedCriteria(result, disjunction || other.disjunction, cursor);
    }

    /// <summary>
    /// Tries to merge each pair with OrWith. When a pair does not merge, both terms are kept as
    /// they are. The HashSet drops terms that compare equal, and the result follows the set's
    /// enumeration order, not the input order.
    /// </summary>
    public PushedCriteria UnionWith(PushedCriteria other) {
      HashSet<FilterNode> set = new HashSet<FilterNode>();
      using (RowEnumerator<FilterNode> outer = this.terms.c()) {
        while (outer.MoveNext()) {
          FilterNode left = outer.get_Current();
          using (RowEnumerator<FilterNode> inner = other.terms.c()) {
            while (inner.MoveNext()) {
              FilterNode right = inner.get_Current();
              FilterNode merged = left.OrWith(right, false, cursor);
              if (merged == null) {
                set.Add(left);
                set.Add(right);
              }
              else {
                set.Add(merged);
              }
            }
          }
        }
      }
      ResultList<FilterNode> result = new ResultList<FilterNode>();
      foreach (FilterNode node in set) {
        result.Add(node);
      }
      return new PushedCriteria(result, disjunction || other.disjunction, cursor);
    }

    /// <summary>
    /// Negates LB(0) of the terms, then negates each following term and ANDs it into the running
    /// node. Only the first node AppendAnd puts in the buffer is kept, and the buffer is cleared
    /// before the next step. The terms list must not be empty.
    /// </summary>
    public PushedCriteria Simplify() {
      FilterNode current = this.terms.LB(0).Negate(cursor);
      ResultList<FilterNode> buffer = new ResultList<FilterNode>();
      for (int index = 1; index < this.terms.ra(); index++) {
        FilterNode next = this.terms.LB(index).Negate(cursor);
        current.AppendAnd(next, buffer, cursor);
        current = buffer.LB(0);
        buffer.Clear();
      }
      return new PushedCriteria(current, disjunction, cursor);
    }

    /// <summary>
    /// Folds all terms with OrWith into the combined node, false terms included. When any term
    /// reports IsFalse, those terms are then removed from the list. Example: [A, FALSE, B] gives
    /// combined = A OR FALSE OR B and leaves terms [A, B].
    /// </summary>
    public void Normalize() {
      FilterNode current = this.terms.LB(0);
      bool hasFalse = current.IsFalse();
      for (int index = 1; index < this.terms.ra(); index++) {
        FilterNode next = this.terms.LB(index);
        hasFalse = hasFalse || next.IsFalse();
        current = current.OrWith(next, true, cursor);
      }
      if (hasFalse) {
        ResultList<FilterNode> remaining = new ResultList<FilterNode>();
        using (RowEnumerator<FilterNode> enumerator = this.terms.c()) {
          while (enumerator.MoveNext()) {
            FilterNode node = enumerator.get_Current();
            if (!node.IsFalse()) {
              remaining.Add(node);
            }
          }
        }
        this.terms = remaining;
      }
      combined = current;
    }

    /// <summary>
    /// Reads the combined node, so Normalize must run first. Before that, this and IsAlwaysFalse
    /// throw NullReferenceException.
    /// </summary>
    public bool IsAlwaysTrue() {
      return combined.IsUnknown();
    }

    public bool IsAlwaysFalse() {
      return combined.IsFalse();
    }

    public bool HasMultipleTerms() {
      return this.terms.ra() > 1;
    }

    public ResultList<FilterNode> GetTerms() {
      return this.terms;
    }

    /// <summary>
    /// Normalizes lazily on first use and wraps any failure in a system exception that carries an
    /// error record.
    /// </summary>
    public override string ToString() {
      if (combined == null) {
        try {
          Normalize();
        }
        catch (Exception ex) {
          throw ExceptionConverter.ToSystemException(ExceptionConverter.WrapWithRecord(ex, new ErrorRecord("Failed to finalize pushed criteria analysis.")));
        }
      }
      return combined.GetClause();
    }
}
}
