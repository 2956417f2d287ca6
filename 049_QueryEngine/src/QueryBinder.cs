/*
 * Binds one query block into trees of ColumnRef2 nodes and registers each leaf Record in a
 * case-insensitive ColumnDictionary keyed by alias and full name. CollectNodes runs the passes in
 * a fixed order: joins and their conditions, select list, HAVING, group and order items, WHERE,
 * row limit, then correlated columns of nested queries. BindExpression dispatches each expression
 * by type, and ExpandOrderBy collects a bound tree's leaf Records, swapping ordinal or name
 * references for select items. WriteNode then merges the columns into the inner binder's
 * dictionary, rejects ungrouped ORDER BY or HAVING columns, and passes the grouped index and sort
 * flag to the context.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace QueryEngine {
  /// <summary>
  /// Registration clones each Record, so the copy held in the dictionary, not the caller's
  /// reference, is the one that sits in the bound tree afterwards; see ColumnEntry.AddEntry.
  /// </summary>
  internal class QueryBinder : ExpressionBase2<ComparerSource> {
    /// <summary>
    /// Handed unchanged to every subquery node and every nested binder this class creates.
    /// </summary>
    private ExecModelBase execModel;
    /// <summary>
    /// C# runs the columns initializer before any constructor body, so if TryClearChildren reaches
    /// the ClearChildren override, columns.Clear() finds a live dictionary.
    /// </summary>
    internal QueryBinder(ComparerSource source, ExecModelBase model, IQueryNode node, ExpressionBase2<ComparerSource> parent) : base(source, node, parent)  {
      TryClearChildren();
      execModel = model;
    }
    /// <summary>
    /// Every leaf Record this binder registers, grouped into ColumnEntry objects under keys of the
    /// form alias.fullname; WriteNode of an outer binder whose GetInner returns this one merges its
    /// own columns into this dictionary.
    /// </summary>
    private QueryBinder.ColumnDictionary columns = new QueryBinder.ColumnDictionary();
    /// <summary>
    /// Matches by IdentifierComparer.NamesEqual against the fixed aggregate names plus the pivot
    /// aggregation marker; BindColumnExpression passes the name already upper-cased.
    /// </summary>
    public static bool IsAggregateFunction(string name) {
      bool result = IdentifierComparer.NamesEqual(name, AggregateFunction.AverageName) || IdentifierComparer.NamesEqual(name, AggregateFunction.MedianName) || IdentifierComparer.NamesEqual(name, AggregateFunction.CountName) || IdentifierComparer.NamesEqual(name, AggregateFunction.CountBigName) || IdentifierComparer.NamesEqual(name, AggregateFunction.MinName) || IdentifierComparer.NamesEqual(name, AggregateFunction.MaxName) || IdentifierComparer.NamesEqual(name, AggregateFunction.SumName) || IdentifierComparer.NamesEqual(name, AggregateFunction.VarianceName) || IdentifierComparer.NamesEqual(name, AggregateFunction.StdDevName) || IdentifierComparer.NamesEqual(name, AggregateFunction.StdDevPopName) || IdentifierComparer.NamesEqual(name, AggregateFunction.VariancePopName) || IdentifierComparer.NamesEqual(name, "_@@@PIVOT_AGGREGATION@@@_");
      return result;
    }
    /// <summary>
    /// Only these three names count; BindColumnExpression turns a match into a WindowOperatorBase
    /// node unless the call is passed to the server instead.
    /// </summary>
    public static bool IsWindowFunction(string name) {
      bool result = IdentifierComparer.NamesEqual(name, "TumblingWindow") || IdentifierComparer.NamesEqual(name, "HoppingWindow") || IdentifierComparer.NamesEqual(name, "_ROW_NUMBER_");
      return result;
    }
    /// <summary>
    /// Result of BindGroupingAndSorting, stored by BindGroupAndOrder and passed to
    /// context.SetTables in WriteNode; true when the order items could not be folded into the group
    /// items.
    /// </summary>
    private bool orderNeedsSort = false;
    /// <summary>
    /// Both conditions must hold: a field without a group spec never counts, whatever its column
    /// name.
    /// </summary>
    public static bool IsNativeQueryColumn(QueryField field) {
      bool result = field.HasGroupSpec() && IdentifierComparer.NamesEqual(field.GetColumnName(), "NativeQuery");
      return result;
    }
    /// <summary>
    /// Always throws; the ' for ...' suffix appears only when field and its qualified name are both
    /// non-null, so callers may pass null for field.
    /// </summary>
    public static void ThrowAmbiguousColumn(string name, QueryField field) {
      throw new System.Exception("Ambiguous column name '" + name + "' " + (field == null || field.GetQualifiedName() == null ? "" : " for '" + field.GetQualifiedName() + "'"));
    }
    /// <summary>
    /// Climbs from the column's parent to the topmost relation so the message names the enclosing
    /// clause rather than the immediate expression.
    /// </summary>
    private static void ThrowStarNotAllowed(Record column) {
      IRelation root = column == null ? null : column.GetParent();
      while (root != null && root.GetParent() != null) {
        root = root.GetParent();
      }
      throw new System.Exception("* cannot be put into clause " + root.GetName());
    }
    /// <summary>
    /// A null column is reported as '..', and a column without a parent gets a message with no
    /// clause name; otherwise the topmost ancestor names the clause. The inner exception is kept as
    /// the cause.
    /// </summary>
    private static void ThrowUnknownColumn(Record column, System.Exception inner) {
      string name = column == null ? ".." : column.GetColumnName();
      IRelation root = column == null ? null : column.GetParent();
      if (root == null) {
        throw new System.Exception("Unknown column name '" + name + "'", inner);
      }
      while (root.GetParent() != null) {
        root = root.GetParent();
      }
      throw new System.Exception("Unknown column name '" + name + "'in " + root.GetName(), inner);
    }
    /// <summary>
    /// An empty expression means the offending node is itself the top expression, so the message
    /// quotes the column; otherwise it quotes the name of the larger expression that contains the
    /// column.
    /// </summary>
    private static void ThrowNotInGroupBy(string column, string expression, string clause) {
      TextBuilder message = new TextBuilder();
      if (expression.Length == 0) {
        message.Append("Column or expression '").Append(column);
      } else {
        message.Append("Expression '").Append(expression);
      }
      message.Append("' is invalid in the ").Append(clause).Append(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");
      throw new System.Exception(message.ToString());
    }
    /// <summary>
    /// Folds this binder's columns (ownColumns) into the inner binder's dictionary (parentColumns):
    /// star records are replaced by the own columns, named records copy their matching own column,
    /// and constant own columns are appended. The parent records are first copied into parentList
    /// because the loop below adds to and removes from parentColumns while walking them.
    /// </summary>
    private void MergeParentColumns(QueryBinder.ColumnDictionary parentColumns, QueryBinder.ColumnDictionary ownColumns, int depth) {
      if (parentColumns == null) {
        return;
      }
      TypedList<Record> parentList = new TypedList<Record>();
      foreach (QueryBinder.ColumnDictionary.ColumnEntry entry in parentColumns.Values) {
        Cursor2<Record> entryColumns = entry.GetColumns().CreateEnumerator();
        try {
          while (entryColumns.MoveNext()) {
            Record column = entryColumns.Current;
            parentList.Add(column);
          }
        } finally {
          if (entryColumns != null) {
            ((IDisposable)entryColumns).Dispose();
          }
        }
      }
      Cursor2<Record> parentCursor = parentList.CreateEnumerator();
      try {
        while (parentCursor.MoveNext()) {
          Record column = parentCursor.Current;
          string columnName = column.GetColumnName();
          string tableName = column.GetTypeInfo().GetColumnName();
          // A star keeps its value index as the first slot; each own entry contributes its first
          // non-constant record at position, position+1, and so on, in the map's key order.
          // Example: a star at index 9999 over entries t.a and t.b gives t.a at 9999 and t.b at
          // 10000, unless ComputeOrder overrides the slot with int.MaxValue for a constant,
          // grouped or aggregate record.
          if (columnName.Equals("*")) {
            int position = column.GetValueIndex();
            foreach (QueryBinder.ColumnDictionary.ColumnEntry entry in ownColumns.Values) {
              // An entry holding more than one non-constant record cannot fill a single star slot,
              // so it is rejected as ambiguous.
              if (entry.HasMultipleAggregates()) {
                ThrowAmbiguousColumn(column.GetColumnName(), column.GetTypeInfo());
              }
              // Runs once per own entry; RemoveColumn also discards the parent dictionary's cached
              // group index.
              parentColumns.RemoveColumn(column);
              Cursor2<Record> ownCursor = entry.GetColumns().CreateEnumerator();
              try {
                while (ownCursor.MoveNext()) {
                  Record ownColumn = ownCursor.Current;
                  if (ownColumn.IsConstantValue()) {
                    continue;
                  }
                  parentColumns.AddColumn(ownColumn.GetDepth(), position++, ownColumn);
                  // Stops after the first non-constant record, so each own entry fills exactly one
                  // slot.
                  break;
                }
              } finally {
                if (ownCursor != null) {
                  ((IDisposable)ownCursor).Dispose();
                }
              }
            }
          } else {
            // Key built from the type info's column name and the record's column name, looked up
            // against keys that ColumnDictionary.MakeKey formed as alias.fullname.
            string key = tableName + "." + columnName;
            if (ownColumns.ContainsKey(key)) {
              QueryBinder.ColumnDictionary.ColumnEntry entry = ownColumns.GetValue(key);
              if (entry.HasMultipleAggregates()) {
                ThrowAmbiguousColumn(column.GetColumnName(), column.GetTypeInfo());
              }
              Cursor2<Record> ownCursor = entry.GetColumns().CreateEnumerator();
              try {
                while (ownCursor.MoveNext()) {
                  Record ownColumn = ownCursor.Current;
                  if (ownColumn.IsConstantValue()) {
                    continue;
                  }
                  // Because the ambiguity check above throws for more than one non-constant
                  // record, CopyFrom runs at most once per matching entry.
                  column.CopyFrom(ownColumn);
                }
              } finally {
                if (ownCursor != null) {
                  ((IDisposable)ownCursor).Dispose();
                }
              }
            }
          }
        }
      } finally {
        if (parentCursor != null) {
          ((IDisposable)parentCursor).Dispose();
        }
      }
      // Constant own records are appended to the parent last, with order -1, which ComputeOrder
      // turns into int.MaxValue.
      foreach (QueryBinder.ColumnDictionary.ColumnEntry entry in ownColumns.Values) {
        Cursor2<Record> ownCursor = entry.GetColumns().CreateEnumerator();
        try {
          while (ownCursor.MoveNext()) {
            Record ownColumn = ownCursor.Current;
            if (ownColumn.IsConstantValue()) {
              parentColumns.AddColumn(ownColumn.GetDepth(), -1, ownColumn);
            }
          }
        } finally {
          if (ownCursor != null) {
            ((IDisposable)ownCursor).Dispose();
          }
        }
      }
    }
    /// <summary>
    /// Depth comes from CountDepth and order -1 lets ComputeOrder pick the next automatic slot;
    /// AddColumn stores a clone and swaps it into the record's parent, so the passed record itself
    /// leaves the tree.
    /// </summary>
    private void RegisterColumn(Record column) {
      AssertHelper.Assert(column.GetTypeInfo() != null);
      columns.AddColumn(this.CountDepth(), -1, column);
    }
    /// <summary>
    /// Gives an unbound leaf Record its QueryField, then registers it. With no sources it throws;
    /// with one source, or for a pseudo column, it takes the first source; with several, a star is
    /// split into one registered clone per flattened field of every source, and any other name
    /// falls back to the subject's default field, failing as ambiguous if there is none.
    /// </summary>
    protected void BindSelectItem(Record column, TypedList<QueryField> sources) {
      AssertHelper.Assert(column != null);
      AssertHelper.Assert(column.HasSource() || !IdentifierComparer.IsNullOrEmpty(column.GetColumnName()));
      QueryField field = column.GetTypeInfo();
      if (field == null) {
        string name = column.GetColumnName();
        // ThrowUnknownColumn always throws, so the code below only runs with at least one source.
        if (sources.CountItems() == 0) {
          ThrowUnknownColumn(column, null);
        }
        if (sources.CountItems() > 1 && !column.IsPseudo()) {
          if (StringUtil2.AreEqual(name, "*")) {
            Cursor2<QueryField> sourceCursor = sources.CreateEnumerator();
            try {
              while (sourceCursor.MoveNext()) {
                QueryField source = sourceCursor.Current;
                TypedList<QueryField> flattened = FlattenColumns(source);
                Cursor2<QueryField> fieldCursor = flattened.CreateEnumerator();
                try {
                  while (fieldCursor.MoveNext()) {
                    QueryField flatField = fieldCursor.Current;
                    // Each clone gets one flattened field as its type. Example: two plain sources
                    // with no parent field and no aggregate scope yield two clones.
                    Record copy = column.CloneBound();
                    copy.SetType(flatField);
                    RegisterColumn(copy);
                  }
                } finally {
                  if (fieldCursor != null) {
                    ((IDisposable)fieldCursor).Dispose();
                  }
                }
              }
            } finally {
              if (sourceCursor != null) {
                ((IDisposable)sourceCursor).Dispose();
              }
            }
            // The original star record stays unregistered; only its clones enter the dictionary.
            return;
          }
          field = GetSubject().GetDefaultField();
          if (field == null) {
            ThrowAmbiguousColumn(name, null);
          }
          column.SetType(field);
        } else {
          field = sources.GetAt(0);
          column.SetType(field);
        }
      }
      RegisterColumn(column);
    }
    /// <summary>
    /// Appends the fields reachable from field. The table-ref target is expanded first, so for
    /// field A joined to target B (B with no ref, parent or nested query) the result is [B, A]. A
    /// field with a parent field is not appended itself but replaced by that parent and expanded
    /// again; a field with only a nested query is appended and recursion stops there.
    /// </summary>
    private static void AddFlattenedColumns(TypedList<QueryField> result, QueryField field) {
      if (field.HasTableRef()) {
        AddFlattenedColumns(result, field.GetTableRef().GetTarget());
      }
      QueryField parent = field.GetParentField();
      ColumnSource nested = field.GetNestedQuery();
      if (parent == null && nested == null) {
        result.Add(field);
      } else {
        if (parent != null) {
          field = parent;
        } else if (nested != null) {
          result.Add(field);
          return;
        }
        AddFlattenedColumns(result, field);
      }
    }
    /// <summary>
    /// Only a field with a parent field is expanded through AddFlattenedColumns; otherwise the
    /// field alone is taken, without following its table ref. The identifiers of the aggregate-spec
    /// scope chain follow, innermost scope first.
    /// </summary>
    public static TypedList<QueryField> FlattenColumns(QueryField field) {
      TypedList<QueryField> result = new TypedList<QueryField>();
      if (field.GetParentField() != null) {
        AddFlattenedColumns(result, field.GetParentField());
      } else {
        result.Add(field);
      }
      NameScope scope = field.GetAggregateSpec();
      while (scope != null) {
        result.Add(scope.GetIdentifier());
        scope = scope.GetParent();
      }
      return result;
    }
    /// <summary>
    /// Turns a column or routine call into a bound node. Routines are dispatched by upper-cased
    /// name: aggregates, pivot and unpivot markers, DISTINCT, RowValue and context functions get
    /// dedicated nodes; other functions are resolved through the connection settings and become a
    /// NodeLink, a window operator, a TableScanNode or a ServerFunctionNode. Arguments are then
    /// bound as children of the chosen node. Non-routine columns bind their inner expression, or
    /// become a ColumnNode or PlaceholderExpression.
    /// </summary>
    private ColumnRef2 BindColumnExpression(ColumnBase column, IRelation parent, bool inFilter, TypedList<QueryField> sources) {
      if (column is RoutineReference) {
        RoutineReference routine = (RoutineReference)column;
        ColumnRef2 node = null;
        string functionName = routine.GetName();
        if (functionName != null) {
          // Upper-casing here is why IsAggregateFunction and the marker comparisons below see
          // upper-case names; a null name stays null.
          functionName = functionName.ToUpper();
        }
        bool detachArguments = false;
        if (IsAggregateFunction(functionName)) {
          // The exception text treats a windowed parent as an aggregate, so an aggregate call
          // directly under such a parent is rejected.
          if (parent != null && parent.IsWindowed()) {
            throw new System.Exception("Cannot perform an aggregate function on an expression containing an aggregate");
          }
          // Among accepted aggregate names, those starting with the pivot aggregation marker get
          // PivotAggregateExpression; every other one gets a plain AggregateExpression.
          node = functionName.StartsWith("_@@@PIVOT_AGGREGATION@@@_") ? new PivotAggregateExpression(routine, parent) : new AggregateExpression(routine, parent);
        } else if (IdentifierComparer.NamesEqual(functionName, "_@@@UNPIVOT@@@_")) {
          node = new UnpivotIterator(routine, parent, sources);
        } else if (IdentifierComparer.NamesEqual(functionName, "_@@@PIVOT@@@_")) {
          node = new PivotTransform(routine, parent, sources);
        } else if (IdentifierComparer.NamesEqual(functionName, "DISTINCT")) {
          node = new DistinctAggregate(routine, parent);
        } else if (IdentifierComparer.NamesEqual(functionName, RowValue.Tag)) {
          node = new RowValue(functionName, parent, GetSubject());
        } else if (IdentifierComparer.NamesEqual(functionName, ContextFunctionNode.Name)) {
          node = new ContextFunctionNode(functionName, parent, GetSubject());
        } else {
          IConnectionSettings settings = GetSubject().GetConnectionSettings();
          // Any function not matched above is looked up through the resolver returned for this
          // binder's scope; a null definition trips the assertion and then takes neither branch
          // below.
          Lookup resolver = settings.GetFunctionResolver(this.GetScope());
          FunctionDefinition definition = resolver.Resolve(routine);
          AssertHelper.Assert(definition != null);
          bool passThrough = false;
          // For a definition that allows null, the arguments are bound once with no parent only to
          // learn which field aliases they reference; these bindings are not attached to any node.
          if (definition != null && definition.AllowsNull()) {
            SynchronizedTable<string, QueryField> aliases = new SynchronizedTable<string, QueryField>();
            ItemSequence<ExpressionBase> arguments = routine.GetArguments().CreateEnumerator();
            try {
              while (arguments.MoveNext()) {
                ExpressionBase argument = arguments.Current;
                ColumnRef2 boundArgument = BindExpression(argument, routine.GetAlias(), null, null, inFilter, sources);
                this.CollectAliases((IRelation)boundArgument, aliases);
              }
            } finally {
              if (arguments != null) {
                ((IDisposable)arguments).Dispose();
              }
            }
            // Exactly one distinct alias (CollectAliases merges aliases case-insensitively) turns
            // the whole call into a NodeLink to that field and returns before any argument is
            // bound into a node.
            if (aliases.GetCount() == 1) {
              QueryField aliasField = null;
              foreach (QueryField candidate in aliases.GetValueCollection()) {
                aliasField = candidate;
                break;
              }
              return new NodeLink(routine, parent, aliasField);
            }
            // With no aliases but a single source, the call links to that source instead.
            if (aliases.GetCount() == 0 && sources.CountItems() == 1) {
              QueryField aliasField = sources.GetAt(0);
              return new NodeLink(routine, parent, aliasField);
            }
            // Otherwise the call is looked up again with FindFunction(functionName, 1, null);
            // exceptions from that lookup are swallowed, so a failure leaves a null definition and
            // leads to the 'not supported' error below.
            FunctionDefinition localDefinition = null;
            try {
              localDefinition = resolver.FindFunction(functionName, 1, null);
            } catch (System.Exception) {
            }
            int argumentCount = routine.GetArguments().GetCount();
            // Rejects the call when no definition is found or the argument count falls outside
            // GetMinArguments..GetMaxArguments. Example: minimum 1, maximum 2 and three arguments
            // throws.
            if (localDefinition == null || localDefinition.GetMinArguments() > argumentCount || localDefinition.GetMaxArguments() < argumentCount) {
              throw new System.Exception("Statement clause with server-side function is not supported: " + FormulaPrinter.Instance().Print(routine));
            }
            passThrough = true;
          } else if (IsWindowFunction(functionName)) {
            node = WindowOperatorBase.CreateWindow(routine, parent);
            // From here routine is the window function the operator wraps, so the argument loop
            // below binds that function's arguments.
            routine = ((WindowOperatorBase)node).GetWindowFunction();
          }
          if (!passThrough) {
            // A call nested under a RowValue or under a windowed, constant, grouped or aggregate
            // parent is not evaluated locally and becomes a ServerFunctionNode.
            passThrough = parent != null && (parent is RowValue || parent.IsWindowed() || parent.IsConstantValue() || parent.IsGrouped() || parent.IsAggregate());
          }
          if (!passThrough) {
            if (IsWindowFunction(functionName)) {
              node = WindowOperatorBase.CreateWindow(routine, parent);
              routine = ((WindowOperatorBase)node).GetWindowFunction();
            } else {
              // Non-window functions evaluated locally get a compiled expression from
              // BindingCache.Default and the connection's evaluation context.
              Expression2 boundExpression = BindingCache.Default.CreateExpression(routine);
              EvaluationContext context = settings.GetEvaluationContext();
              node = new TableScanNode(routine, boundExpression, functionName, parent, context);
            }
          } else {
            node = new ServerFunctionNode(functionName, parent);
            // Arguments of a server function are bound with no parent, though they are still added
            // as its children below.
            detachArguments = true;
          }
        }
        // Each argument is bound and appended in order through ReplaceChild(null, ...); this runs
        // for every routine kind that did not return early, aggregates and pivots included.
        ItemSequence<ExpressionBase> boundArguments = routine.GetArguments().CreateEnumerator();
        try {
          while (boundArguments.MoveNext()) {
            ExpressionBase argument = boundArguments.Current;
            ColumnRef2 boundArgument = BindExpression(argument, routine.GetAlias(), detachArguments ? null : node, null, inFilter, sources);
            node.ReplaceChild(null, boundArgument);
          }
        } finally {
          if (boundArguments != null) {
            ((IDisposable)boundArguments).Dispose();
          }
        }
        return node;
      } else {
        // A column wrapping an expression is bound as that expression under the column's alias,
        // with the same parent.
        ExpressionBase inner = column.GetExpression();
        if (inner != null) {
          return BindExpression(inner, column.GetAlias(), parent, null, inFilter, sources);
        } else if (column is ResultColumn) {
          // A projection whose table alias starts with the fixed prefix becomes a
          // PlaceholderExpression with ordinal 0 instead of a ColumnNode.
          if (column is ColumnProjection && column.GetTable() != null && column.GetTable().GetAlias() != null && column.GetTable().GetAlias().StartsWith("mq1234567890")) {
            return new QueryBinder.PlaceholderExpression(0, column.GetName(), column.GetTable());
          } else {
            return new ColumnNode(column, parent, column.GetTable());
          }
        } else {
          // Any other ColumnBase without an expression is rejected.
          throw new System.Exception("Not supported clause: " + column.GetName());
        }
      }
    }
    /// <summary>
    /// Gathers field aliases from every Record in the subtree, children first. Keys are upper-cased
    /// and Swap overwrites, so repeated aliases differing only in case count once; the constant
    /// marker alias and records without type info are skipped.
    /// </summary>
    private void CollectAliases(IRelation node, SynchronizedTable<string, QueryField> aliases) {
      if (node.GetChildren() != null) {
        Cursor2<ColumnRef2> children = node.GetChildren().CreateEnumerator();
        try {
          while (children.MoveNext()) {
            IRelation child = children.Current;
            this.CollectAliases(child, aliases);
          }
        } finally {
          if (children != null) {
            ((IDisposable)children).Dispose();
          }
        }
      }
      if (node is Record) {
        QueryField field = ((Record)node).GetTypeInfo();
        if (field != null) {
          string alias = field.GetAlias();
          if (alias != null && !StringUtil2.AreEqual(alias, ColumnNodeBase.ConstantMarker)) {
            aliases.Swap(alias.ToUpper(), field);
          }
        }
      }
    }
    /// <summary>
    /// Binds a condition tree. Binary nodes become a LogicalFilter, leaf comparisons a
    /// FilterExpressionBuilder, wrappers a NotExpression and parent references a ChildrenSubQuery;
    /// each new node is created first so it can be the parent of its bound operands.
    /// </summary>
    private ColumnRef2 BindCondition(Expression condition, string alias, IRelation parent, Binding binding, bool inFilter, TypedList<QueryField> sources) {
      if (condition is BinaryExpression) {
        LogicalFilter filter = new LogicalFilter((BinaryExpression)condition, parent, binding, inFilter);
        // The binding is not passed to the operands of a binary node; only the NotExpression
        // branch forwards it.
        filter.SetLeft(BindExpression(((BinaryExpression)condition).GetLeft(), null, filter, null, inFilter, sources));
        filter.SetRight(BindExpression(((BinaryExpression)condition).GetRight(), null, filter, null, inFilter, sources));
        return filter;
      } else if (condition is LeafExpression) {
        FilterExpressionBuilder comparison = new FilterExpressionBuilder((LeafExpression)condition, parent, binding, inFilter);
        ExpressionBase left = ((LeafExpression)condition).GetLeft();
        ExpressionBase right = ((LeafExpression)condition).GetRight();
        // A comparison missing one side gets a boolean true literal there. Example: a leaf with
        // only a left operand x binds as x paired with true. If both sides are null, both stay
        // null and BindExpression substitutes null literals.
        if (left == null && right != null) {
          left = new ColumnRef(ValueKind.Boolean, "true");
        }
        if (right == null && left != null) {
          right = new ColumnRef(ValueKind.Boolean, "true");
        }
        ColumnRef2 leftNode = BindExpression(left, null, comparison, null, inFilter, sources);
        ColumnRef2 rightNode = BindExpression(right, null, comparison, null, inFilter, sources);
        comparison.SetLeft(leftNode);
        comparison.SetRight(rightNode);
        return comparison;
      } else if (condition is ConditionWrapper) {
        NotExpression negation = new NotExpression((ConditionWrapper)condition, parent, binding, inFilter);
        negation.ReplaceChild(null, BindExpression(((ConditionWrapper)condition).GetInner(), null, negation, binding, inFilter, sources));
        return negation;
      } else if (condition is ParentRef) {
        ColumnSource query = ((ParentRef)condition).GetQuery();
        // Correlated outer columns are found by binding the inner query on its own; see
        // BindCorrelatedColumns.
        TypedList<ColumnProxy> proxies = BindCorrelatedColumns(query, sources);
        SubqueryClause subquery = new SubqueryClause(query);
        ColumnRef2 node = new ChildrenSubQuery(proxies, subquery, alias, parent, inFilter, execModel, GetSubject());
        return node;
      } else {
        throw new System.Exception("Expression is not supported by condition clause: " + condition.ToString());
      }
    }
    /// <summary>
    /// Binds and compiles the inner query with a fresh QueryBinder and QueryCompiler, then returns
    /// a ColumnProxy for every distinct record the compiled inner query reports for each outer
    /// source. Outer sources that are the inner query's own tables are skipped.
    /// </summary>
    private TypedList<ColumnProxy> BindCorrelatedColumns(ColumnSource query, TypedList<QueryField> sources) {
      QueryBinder binder = new QueryBinder(GetSubject(), execModel, query, null);
      ExecutionContext context = new QueryCompiler(GetSubject());
      binder.WriteSql(context);
      SynchronizedTable<string, QueryField> innerFields = new SynchronizedTable<string, QueryField>();
      // Walks the inner query's join chain from its primary field through table-ref targets,
      // indexing fields by lower-cased alias; a later field with the same alias replaces an
      // earlier one, and empty aliases are never indexed.
      QueryField field = query.GetPrimaryField();
      while (field != null) {
        string alias = field.GetAlias();
        if (!IdentifierComparer.IsNullOrEmpty(alias)) {
          innerFields.Swap(field.GetAlias().ToLower(), field);
        }
        Binding binding = field.GetTableRef();
        field = binding == null ? null : binding.GetTarget();
      }
      TypedList<ColumnProxy> proxies = new TypedList<ColumnProxy>();
      Cursor2<QueryField> sourceCursor = sources.CreateEnumerator();
      try {
        while (sourceCursor.MoveNext()) {
          QueryField source = sourceCursor.Current;
          string sourceAlias = source.GetAlias();
          if (!IdentifierComparer.IsNullOrEmpty(sourceAlias)) {
            sourceAlias = sourceAlias.ToLower();
          }
          // An outer source whose alias and column name both match an inner field is treated as
          // the inner query's own table rather than a correlation, so it gets no proxies.
          if (innerFields.ContainsKey(sourceAlias)) {
            QueryField innerField = innerFields.GetItem(sourceAlias);
            if (IdentifierComparer.NamesEqual(source.GetColumnName(), innerField.GetColumnName())) {
              continue;
            }
          }
          // The compile context reports which records of that outer alias the inner query used;
          // each becomes one proxy.
          TypedList<Record> usedColumns = context.GetDistinctResults(source.GetAlias());
          Cursor2<Record> columnCursor = usedColumns.CreateEnumerator();
          try {
            while (columnCursor.MoveNext()) {
              Record column = columnCursor.Current;
              proxies.Add(new ColumnProxy(column));
            }
          } finally {
            if (columnCursor != null) {
              ((IDisposable)columnCursor).Dispose();
            }
          }
        }
      } finally {
        if (sourceCursor != null) {
          ((IDisposable)sourceCursor).Dispose();
        }
      }
      return proxies;
    }
    /// <summary>
    /// Central dispatcher for every expression kind. A null expression binds as a null literal. The
    /// type checks run in this order, so an expression matching several types takes the first
    /// matching branch.
    /// </summary>
    private ColumnRef2 BindExpression(ExpressionBase expression, string alias, IRelation parent, Binding binding, bool inFilter, TypedList<QueryField> sources) {
      if (expression == null) {
        expression = new ColumnRef(ColumnMeta.Null());
      }
      if (expression is ColumnBase) {
        return BindColumnExpression((ColumnBase)expression, parent, inFilter, sources);
      } else if (expression is Expression) {
        return BindCondition((Expression)expression, alias, parent, binding, inFilter, sources);
      } else if (expression is ColumnRef) {
        // Plain ColumnRef values become a PageQuery carrying the alias.
        return new PageQuery((ColumnRef)expression, parent, alias);
      } else {
        if (expression is SubqueryClause) {
          ColumnSource inner = ((SubqueryClause)expression).GetInnerExpression();
          if (inner is QueryBlock || inner is WrappedQuery) {
            // A subquery that is the placeholder operand of a FilterExpressionBuilder is bound as
            // an IN list; its width is the inner query's table-source count, choosing a single- or
            // multi-column list node.
            bool inList = parent != null && parent is FilterExpressionBuilder && ((FilterExpressionBuilder)parent).IsPlaceholderOperand();
            if (inList) {
              int width = inner.GetTableSources().GetCount();
              return width == 1 ? new InListExpression((SubqueryClause)expression, alias, parent, inFilter, execModel, GetSubject()) : new MultiColumnInListExpression((SubqueryClause)expression, alias, parent, inFilter, execModel, GetSubject(), width);
            } else {
              // Otherwise the subquery yields a value. Without correlated columns it is a
              // SingleValueExpression; with them it is a FlaggedSubQuery whose flag is true when
              // the subquery has a parent node.
              TypedList<ColumnProxy> proxies = BindCorrelatedColumns(inner, sources);
              if (proxies == null || proxies.CountItems() == 0) {
                return new SingleValueExpression((SubqueryClause)expression, alias, parent, inFilter, execModel, GetSubject());
              } else {
                bool isRoot = parent == null;
                ColumnRef2 node = new FlaggedSubQuery(!isRoot, proxies, (SubqueryClause)expression, alias, parent, inFilter, execModel, GetSubject());
                return node;
              }
            }
          }
        }
        // Subqueries whose inner query is neither a QueryBlock nor a WrappedQuery fall through to
        // the list check here.
        if (expression is ExpressionList) {
          return this.BindExpressionList((ExpressionList)expression, alias, parent, binding, inFilter, sources);
        } else {
          throw new System.Exception("Expression is not supported: " + expression.ToString());
        }
      }
    }
    /// <summary>
    /// Binds each item of the list as a child of one InTargetsCondition, keeping item order.
    /// </summary>
    private ColumnRef2 BindExpressionList(ExpressionList list, string alias, IRelation parent, Binding binding, bool inFilter, TypedList<QueryField> sources) {
      ExpressionBase[] items = list.GetItems();
      InTargetsCondition condition = new InTargetsCondition(parent);
      foreach (ExpressionBase item in items) {
        condition.ReplaceChild(null, BindExpression(item, alias, condition, binding, inFilter, sources));
      }
      return condition;
    }
    /// <summary>
    /// Returns the leaf Records of a bound tree in post-order, children left to right before the
    /// node. With selectItems set, a leaf that refers to a select item, by integer ordinal or by
    /// matching name, is replaced in its owner by the freshly bound select item and the replacement
    /// is walked instead. ChildrenSubQuery nodes are not returned themselves, though their children
    /// are visited.
    /// </summary>
    protected TypedList<Record> ExpandOrderBy(IRelation node, ColumnList<ColumnBase> selectItems, Binding binding, bool inFilter, TypedList<QueryField> sources) {
      TypedList<Record> result = new TypedList<Record>();
      if (node == null) {
        return result;
      }
      TypedList<ColumnRef2> children = node.GetChildren();
      if (children != null) {
        // Iterates a copy of the children because recursion may replace a child of this node
        // through ReplaceChild.
        foreach (ColumnRef2 child in children.ToTypedArray(typeof(ColumnRef2))) {
          result.AddRange(this.ExpandOrderBy((IRelation)child, selectItems, binding, inFilter, sources));
        }
      }
      if (node is Record && !(node is ChildrenSubQuery)) {
        Record column = (Record)node;
        int position = -1;
        // An ordinal is taken only from an aggregate record with a source, sitting directly under
        // a parentless owner, whose source is an integer literal.
        if (selectItems != null && column.IsAggregate()) {
          if (column.HasSource()) {
            IRelation owner = column.GetParent();
            if (owner != null && owner.GetParent() == null) {
              ExpressionBase source = column.GetSourceColumn();
              if (source != null && source.IsLiteral()) {
                ColumnMeta meta = source.GetDefaultFormat();
                if (meta != null && meta.GetKind() == ValueKind.Integer) {
                  position = meta.ToInt32(-1);
                }
              }
            }
            if (position >= 0) {
              // Ordinals are 1-based. Example: with three select items, an ordinal of 2 gives
              // position 1, the second item; 0 or 4 throws.
              if (position == 0 || position > selectItems.GetCount()) {
                throw new System.Exception("The ORDER BY position number " + position + " is out of range of the number of items in the select list.");
              }
              position--;
            }
          }
        }
        // Without an ordinal, aggregate, grouped and ContainsNulls records are looked up by name
        // among the select items; FindSelectIndex returns -1 when selectItems is null.
        if (position < 0 && (column.IsAggregate() || column.IsGrouped() || column.ContainsNulls())) {
          position = this.FindSelectIndex(column, selectItems);
        }
        if (position >= 0) {
          ColumnBase item = selectItems.ItemAt(position);
          IRelation owner = node.GetParent();
          // The replacement is bound under the column's own owner; with no owner it is built but
          // not attached anywhere.
          ColumnRef2 replacement = BindExpression(item, item.GetAlias(), owner, binding, inFilter, sources);
          if (owner != null) {
            owner.ReplaceChild(column, replacement);
          }
          // Walking the replacement with selectItems null blocks a second substitution, since both
          // the ordinal path and FindSelectIndex need select items, so a select item that refers
          // to its own alias is not expanded again.
          return this.ExpandOrderBy((IRelation)replacement, (ColumnList<ColumnBase>)null, binding, inFilter, sources);
        }
        result.Add(column);
      }
      return result;
    }
    /// <summary>
    /// Delegates to the virtual WrapRootColumn.
    /// </summary>
    private QueryField WrapRoot(IQueryNode node, QueryField root) {
      QueryField result = WrapRootColumn(node, root);
      return result;
    }
    /// <summary>
    /// Stores the sort flag that WriteNode later hands to the context.
    /// </summary>
    private void BindGroupAndOrder(IQueryNode node, TypedList<QueryField> sources, ExecutionContext context) {
      orderNeedsSort = this.BindGroupingAndSorting(GetGroupItems(node), GetOrderItems(node), sources, GetSelectList(node), context);
    }
    /// <summary>
    /// Group items come from GetSourceTables, which in this class returns the block's join list;
    /// subclasses can supply another list.
    /// </summary>
    private ColumnList<ExpressionBase> GetGroupItems(IQueryNode node) {
      ColumnList<ExpressionBase> result = GetSourceTables(node);
      return result;
    }
    /// <summary>
    /// Order items come from GetSourceSchemas, which here returns the block's select items as
    /// OrderItem entries.
    /// </summary>
    private ColumnList<OrderItem> GetOrderItems(IQueryNode node) {
      ColumnList<OrderItem> result = GetSourceSchemas(node);
      return result;
    }
    /// <summary>
    /// The list used for ordinal and name lookup comes from GetSourceRows, here the node's table
    /// sources.
    /// </summary>
    private ColumnList<ColumnBase> GetSelectList(IQueryNode node) {
      ColumnList<ColumnBase> result = GetSourceRows(node);
      return result;
    }
    private void BindFrom(IQueryNode node, TypedList<QueryField> sources) {
      BindFromClause(node, sources);
    }
    private void ApplyLimit(IQueryNode node, ExecutionContext context) {
      ApplyLimitClause(node, context);
    }
    /// <summary>
    /// Skipped on an empty list because ExpandStarColumns asserts exactly one source.
    /// </summary>
    private void ExpandStars(TypedList<QueryField> sources) {
      if (sources.CountItems() > 0) {
        this.ExpandStarColumns(sources);
      }
    }
    private void BindOrderByColumns(ExecutionContext context, TypedList<QueryField> sources) {
      this.BindOrderBy(context, sources);
    }
    private void ExpandSelectSources(IQueryNode node, TypedList<QueryField> sources) {
      ExpandSources(node.GetTableSources(), sources);
    }
    /// <summary>
    /// Finds the select item whose alias equals the record's full name. When the record's field has
    /// an alias and the item's table has a non-empty alias, equal aliases return that index at once
    /// and different ones skip the item; other name matches count as candidates, and a second
    /// candidate throws as ambiguous. Returns -1 when nothing matches.
    /// </summary>
    private int FindSelectIndex(Record column, ColumnList<ColumnBase> selectItems) {
      if (selectItems == null) {
        return -1;
      }
      string name = column.GetFullName();
      QueryField field = column.GetTypeInfo();
      string alias = field == null ? null : field.GetAlias();
      int index = -1;
      int found = -1;
      ItemSequence<ColumnBase> items = selectItems.CreateEnumerator();
      try {
        while (items.MoveNext()) {
          ColumnBase item = items.Current;
          index++;
          // Example: items aliased x from tables t and u, record x whose field alias is u: item 0
          // is skipped, item 1 returns 1. With no field alias both would be candidates and the
          // second throws.
          if (IdentifierComparer.NamesEqual(name, item.GetAlias())) {
            if (alias != null) {
              QueryField table = item.GetTable();
              if (table != null) {
                string tableAlias = table.GetAlias();
                if (!IdentifierComparer.IsNullOrEmpty(tableAlias)) {
                  if (IdentifierComparer.NamesEqual(tableAlias, alias)) {
                    return index;
                  }
                  continue;
                }
              }
            }
            if (found >= 0) {
              ThrowAmbiguousColumn(name, field);
            }
            found = index;
          }
        }
      } finally {
        if (items != null) {
          ((IDisposable)items).Dispose();
        }
      }
      return found;
    }
    /// <summary>
    /// Binds order items, then group items, registering their leaf records, and returns whether a
    /// separate sort is needed. When group items exist and every order item is equivalent to some
    /// group item, the order items are dropped and the group items are rearranged to follow the
    /// order list, so no sort is needed. Returns false when both lists are empty.
    /// </summary>
    private bool BindGroupingAndSorting(ColumnList<ExpressionBase> groupItems, ColumnList<OrderItem> orderItems, TypedList<QueryField> sources, ColumnList<ColumnBase> selectItems, ExecutionContext context) {
      if ((groupItems == null || groupItems.GetCount() == 0) && (orderItems == null || orderItems.GetCount() == 0)) {
        return false;
      }
      TypedList<Record> orderColumns = null;
      SortGroupNode orderNode = null;
      SynchronizedTable<IRelation, OrderItem> orderMap = null;
      bool needsSort = false;
      if (orderItems != null && orderItems.GetCount() > 0) {
        orderMap = new SynchronizedTable<IRelation, OrderItem>();
        // The key map links each bound order expression back to its OrderItem so the item can be
        // found from the bound node.
        orderNode = new SortGroupNode(null, orderItems);
        orderNode.SetKeyMap(orderMap);
        ItemSequence<OrderItem> orderCursor = orderItems.CreateEnumerator();
        try {
          while (orderCursor.MoveNext()) {
            OrderItem item = orderCursor.Current;
            ColumnRef2 bound = BindExpression(item.GetExpression(), null, orderNode, null, false, sources);
            orderNode.ReplaceChild(null, bound);
            orderMap.Swap((IRelation)bound, item);
          }
        } finally {
          if (orderCursor != null) {
            ((IDisposable)orderCursor).Dispose();
          }
        }
        // The first walk substitutes ordinals and select-item names, then registers the leaves;
        // registration swaps each leaf in the tree for a clone.
        orderColumns = this.ExpandOrderBy((IRelation)orderNode, selectItems, (Binding)null, false, sources);
        Cursor2<Record> selectCursor = orderColumns.CreateEnumerator();
        try {
          while (selectCursor.MoveNext()) {
            Record column = selectCursor.Current;
            BindSelectItem(column, sources);
          }
        } finally {
          if (selectCursor != null) {
            ((IDisposable)selectCursor).Dispose();
          }
        }
        // The second walk, without substitution, collects the registered clones now in the tree;
        // any windowed one forces a sort.
        orderColumns = this.ExpandOrderBy((IRelation)orderNode, (ColumnList<ColumnBase>)null, (Binding)null, false, sources);
        Cursor2<Record> aggregateCursor = orderColumns.CreateEnumerator();
        try {
          while (aggregateCursor.MoveNext()) {
            Record column = aggregateCursor.Current;
            if (column.IsWindowed()) {
              needsSort = true;
              break;
            }
          }
        } finally {
          if (aggregateCursor != null) {
            ((IDisposable)aggregateCursor).Dispose();
          }
        }
      }
      TypedList<Record> groupColumns = null;
      SortGroupNode groupNode = null;
      if (groupItems != null && groupItems.GetCount() > 0) {
        // When a sort is already needed, the group node gets no order items.
        groupNode = new SortGroupNode(groupItems, needsSort ? null : orderItems);
        ItemSequence<ExpressionBase> groupCursor = groupItems.CreateEnumerator();
        try {
          while (groupCursor.MoveNext()) {
            ExpressionBase item = groupCursor.Current;
            ColumnRef2 bound = BindExpression(item, null, groupNode, null, false, sources);
            groupNode.ReplaceChild(null, bound);
          }
        } finally {
          if (groupCursor != null) {
            ((IDisposable)groupCursor).Dispose();
          }
        }
        // Same two-walk pattern as for order items: the first walk substitutes and registers, the
        // second collects the registered clones.
        groupColumns = this.ExpandOrderBy((IRelation)groupNode, selectItems, (Binding)null, false, sources);
        Cursor2<Record> selectCursor = groupColumns.CreateEnumerator();
        try {
          while (selectCursor.MoveNext()) {
            Record column = selectCursor.Current;
            BindSelectItem(column, sources);
          }
        } finally {
          if (selectCursor != null) {
            ((IDisposable)selectCursor).Dispose();
          }
        }
        groupColumns = this.ExpandOrderBy((IRelation)groupNode, (ColumnList<ColumnBase>)null, (Binding)null, false, sources);
      }
      // Folds the order items into the grouping. Order children are visited last to first and each
      // match is moved to the front of the group node, so the group children end up in order-list
      // sequence. Example: group a, b with order b, a: a moves first giving a, b, then b moves
      // first giving b, a.
      if (!needsSort && orderColumns != null && groupColumns != null) {
        TypedList<ColumnRef2> orderChildren = orderNode.GetChildren();
        TypedList<ColumnRef2> groupChildren = groupNode.GetChildren();
        for (int orderIndex = orderChildren.CountItems() - 1; orderIndex >= 0; orderIndex--) {
          ColumnRef2 orderChild = orderChildren.GetAt(orderIndex);
          bool matched = false;
          for (int groupIndex = 0; groupIndex < groupChildren.CountItems(); groupIndex++) {
            ColumnRef2 groupChild = groupChildren.GetAt(groupIndex);
            if (orderChild.IsEquivalent(groupChild, context)) {
              groupNode.MoveChildFirst(groupChild);
              // The matched order child's registered leaves are removed from the dictionary before
              // the child itself is removed, so they are absent from the table index WriteNode
              // builds.
              Cursor2<Record> removedCursor = this.ExpandOrderBy((IRelation)orderChild, (ColumnList<ColumnBase>)null, (Binding)null, false, sources).CreateEnumerator();
              try {
                while (removedCursor.MoveNext()) {
                  Record removed = removedCursor.Current;
                  columns.RemoveColumn(removed);
                }
              } finally {
                if (removedCursor != null) {
                  ((IDisposable)removedCursor).Dispose();
                }
              }
              orderNode.RemoveChild(orderChild);
              matched = true;
              break;
            }
          }
          // The first order child without an equivalent group child forces a sort and ends the
          // pass; order children already folded stay removed.
          if (!matched) {
            needsSort = true;
            break;
          }
        }
      }
      return needsSort;
    }
    /// <summary>
    /// Binds a condition with no parent, walks it with optional select-item substitution, and
    /// registers every leaf; a null condition binds nothing. The bound root itself is not stored
    /// here, only its registered leaves.
    /// </summary>
    private void BindConditionColumns(Expression condition, TypedList<QueryField> sources, Binding binding, bool inFilter, ColumnList<ColumnBase> selectItems) {
      if (condition == null) {
        return;
      }
      IRelation bound = BindExpression(condition, null, null, binding, inFilter, sources);
      TypedList<Record> boundColumns = this.ExpandOrderBy(bound, selectItems, binding, inFilter, sources);
      Cursor2<Record> columnCursor = boundColumns.CreateEnumerator();
      try {
        while (columnCursor.MoveNext()) {
          Record column = columnCursor.Current;
          BindSelectItem(column, sources);
        }
      } finally {
        if (columnCursor != null) {
          ((IDisposable)columnCursor).Dispose();
        }
      }
    }
    /// <summary>
    /// Checks the grouped table index. Stars are rejected when constant or grouped, and when
    /// windowed unless their top ancestor is a count function. Grouped records put their top
    /// expression into grouped, aggregate records into ordered, and other non-windowed, sourceless
    /// ContainsNulls records into having. Ordered expressions are checked only when some windowed
    /// record or grouping exists; having expressions are always checked.
    /// </summary>
    private static void ValidateGrouping(ComparableOrderedMap<string, TableDefinition> tables, ExecutionContext context) {
      bool hasAggregate = false;
      System.Collections.Generic.HashSet<ColumnRef2> grouped = new System.Collections.Generic.HashSet<ColumnRef2>();
      System.Collections.Generic.HashSet<ColumnRef2> ordered = new System.Collections.Generic.HashSet<ColumnRef2>();
      System.Collections.Generic.HashSet<ColumnRef2> having = new System.Collections.Generic.HashSet<ColumnRef2>();
      foreach (TableDefinition table in tables.Values) {
        Cursor2<Record> tableColumns = table.AsList().CreateEnumerator();
        try {
          while (tableColumns.MoveNext()) {
            Record column = tableColumns.Current;
            if (column.IsWindowed()) {
              hasAggregate = true;
            }
            if (IdentifierComparer.NamesEqual(column.GetColumnName(), "*")) {
              if (column.IsConstantValue() || column.IsGrouped()) {
                ThrowStarNotAllowed(column);
              }
              if (column.IsWindowed()) {
                IRelation root = column;
                while (root.GetParent() != null) {
                  root = root.GetParent();
                }
                // A windowed star passes only when the top of its tree is a count function.
                // Example: a star under a count call is accepted, under any other windowed top it
                // throws.
                if (root.IsWindowed() && !((IIndexed)root).IsCountFunction()) {
                  ThrowStarNotAllowed(column);
                }
              }
            }
            if (column.IsGrouped()) {
              if (column.IsWindowed()) {
                // A grouped record that is also windowed is rejected with the
                // aggregate-in-GROUP-BY error.
                throw new System.Exception("Cannot use an aggregate in GROUP BY clause");
              }
              AddTopExpression(column, grouped);
            } else if (column.IsAggregate()) {
              AddTopExpression(column, ordered);
            } else if (!column.IsWindowed() && !column.HasSource()) {
              if (column.ContainsNulls()) {
                AddTopExpression(column, having);
              }
            }
          }
        } finally {
          if (tableColumns != null) {
            ((IDisposable)tableColumns).Dispose();
          }
        }
      }
      if (hasAggregate || grouped.Count > 0) {
        CheckGroupedColumns(ordered, grouped, "ORDER BY", context);
      }
      CheckGroupedColumns(having, grouped, "HAVING", context);
    }
    /// <summary>
    /// Adds the highest ColumnRef2 below the tree root, climbing while the current node is a
    /// ColumnRef2 with a parent. Example: leaf a inside a+b under a parentless order node adds the
    /// a+b node; a parentless record adds itself.
    /// </summary>
    private static void AddTopExpression(Record column, System.Collections.Generic.HashSet<ColumnRef2> target) {
      ColumnRef2 top = column;
      IRelation current = top;
      while (current is ColumnRef2 && current.GetParent() != null) {
        top = (ColumnRef2)current;
        current = current.GetParent();
      }
      target.Add(top);
    }
    /// <summary>
    /// Windowed top expressions are skipped; for each other one, the first leaf not covered by a
    /// grouped expression is reported.
    /// </summary>
    private static void CheckGroupedColumns(System.Collections.Generic.HashSet<ColumnRef2> expressions, System.Collections.Generic.HashSet<ColumnRef2> grouped, string clause, ExecutionContext context) {
      foreach (ColumnRef2 expression in expressions) {
        if (expression.IsWindowed()) {
          continue;
        }
        IRelation ungrouped = FindGroupedColumn(expression, grouped, context);
        if (ungrouped != null) {
          QueryBinder.ThrowNotInGroupBy(ungrouped.GetName(), (object)expression == (object)ungrouped ? "" : expression.GetName(), clause);
        }
      }
    }
    /// <summary>
    /// Returns null when node is covered: equivalent to some grouped expression, directly under a
    /// SubQueryNodeBase, or every checked child covered; a node with an empty child list also
    /// counts as covered. Children with a source or windowed are not checked. A leaf with null
    /// children that matches nothing is returned. Example: grouped {a} and node a+b: a matches, b
    /// is returned.
    /// </summary>
    internal static IRelation FindGroupedColumn(IRelation node, System.Collections.Generic.HashSet<ColumnRef2> grouped, ExecutionContext context) {
      foreach (ColumnRef2 candidate in grouped) {
        if (node.IsEquivalent(candidate, context)) {
          return null;
        }
      }
      if (node.GetParent() != null && node.GetParent() is SubQueryNodeBase) {
        return null;
      }
      TypedList<ColumnRef2> children = node.GetChildren();
      if (children != null) {
        Cursor2<ColumnRef2> childCursor = children.CreateEnumerator();
        try {
          while (childCursor.MoveNext()) {
            IRelation child = childCursor.Current;
            if (child.HasSource()) {
              continue;
            }
            if (child.IsWindowed()) {
              continue;
            }
            IRelation found = FindGroupedColumn(child, grouped, context);
            if (found != null) {
              return found;
            }
          }
        } finally {
          if (childCursor != null) {
            ((IDisposable)childCursor).Dispose();
          }
        }
        return null;
      } else {
        return node;
      }
    }
    /// <summary>
    /// Returns the cached index until RemoveColumn clears it.
    /// </summary>
    private ComparableOrderedMap<string, TableDefinition> GetColumnTables() {
      ComparableOrderedMap<string, TableDefinition> result = columns.BuildGroupIndex();
      return result;
    }
    /// <summary>
    /// ExpandStars runs first and appends the joined tables to sources, which every later pass
    /// resolves columns against; each pass then binds one clause and registers its leaves in the
    /// shared dictionary.
    /// </summary>
    protected override TypedList<QueryField> CollectNodes(ExecutionContext context, IQueryNode node) {
      TypedList<QueryField> sources = base.CollectNodes(context, node);
      ExpandStars(sources);
      ExpandSelectSources(node, sources);
      BindConditionColumns(node.GetHavingCondition(), sources, (Binding)null, false, (ColumnList<ColumnBase>)null);
      this.BindGroupAndOrder(node, sources, context);
      this.BindFrom(node, sources);
      ApplyLimit(node, context);
      BindOrderByColumns(context, sources);
      return sources;
    }
    /// <summary>
    /// Also empties the column dictionary so a rebind starts with no registered records.
    /// </summary>
    protected override void ClearChildren(TypedList<BinderNode<ComparerSource>> children) {
      base.ClearChildren(children);
      columns.Clear();
    }
    /// <summary>
    /// Merges this binder's columns into the inner binder's dictionary, if there is one, then
    /// validates and publishes its own grouped index; both GetColumnTables calls return the same
    /// cached index unless a column was removed in between.
    /// </summary>
    protected override void WriteNode(int depth, ExecutionContext context) {
      MergeParentColumns(GetInner() == null ? null : ((QueryBinder)GetInner()).columns, columns, depth);
      ValidateGrouping(this.GetColumnTables(), context);
      context.SetTables(this.GetColumnTables(), orderNeedsSort);
    }
    /// <summary>
    /// The base root field may then be rewritten into an inner-join chain by WrapRootColumn.
    /// </summary>
    protected override QueryField CreateRootNode(IQueryNode node) {
      QueryField root = base.CreateRootNode(node);
      QueryField result = WrapRoot(node, root);
      return result;
    }
    /// <summary>
    /// Binds each select item under its alias with no parent and registers its leaves, without
    /// select-item substitution.
    /// </summary>
    protected virtual void ExpandSources(ColumnList<ColumnBase> selectItems, TypedList<QueryField> sources) {
      ItemSequence<ColumnBase> items = selectItems.CreateEnumerator();
      try {
        while (items.MoveNext()) {
          ColumnBase item = items.Current;
          ColumnRef2 bound = BindExpression(item, item.GetAlias(), null, null, false, sources);
          TypedList<Record> boundColumns = this.ExpandOrderBy((IRelation)bound, (ColumnList<ColumnBase>)null, (Binding)null, false, sources);
          Cursor2<Record> columnCursor = boundColumns.CreateEnumerator();
          try {
            while (columnCursor.MoveNext()) {
              Record column = columnCursor.Current;
              BindSelectItem(column, sources);
            }
          } finally {
            if (columnCursor != null) {
              ((IDisposable)columnCursor).Dispose();
            }
          }
        }
      } finally {
        if (items != null) {
          ((IDisposable)items).Dispose();
        }
      }
    }
    /// <summary>
    /// The default implementations cast to QueryBlock, so a node of another type throws
    /// InvalidCastException unless a subclass overrides them.
    /// </summary>
    protected virtual ColumnList<ExpressionBase> GetSourceTables(IQueryNode node) {
      QueryBlock block = (QueryBlock)node;
      ColumnList<ExpressionBase> result = block.GetJoinList();
      return result;
    }
    protected virtual ColumnList<OrderItem> GetSourceSchemas(IQueryNode node) {
      QueryBlock block = (QueryBlock)node;
      ColumnList<OrderItem> result = block.GetSelectItems();
      return result;
    }
    protected virtual ColumnList<ColumnBase> GetSourceRows(IQueryNode node) {
      ColumnList<ColumnBase> result = node.GetTableSources();
      return result;
    }
    /// <summary>
    /// The WHERE condition is bound with inFilter true and the node's table sources as the select
    /// list, so its leaves can be replaced by select items.
    /// </summary>
    protected virtual void BindFromClause(IQueryNode node, TypedList<QueryField> sources) {
      QueryBlock block = (QueryBlock)node;
      BindConditionColumns(block.GetWhereCondition(), sources, (Binding)null, true, node.GetTableSources());
    }
    /// <summary>
    /// Limit and offset are copied from the block onto the execution context.
    /// </summary>
    protected virtual void ApplyLimitClause(IQueryNode node, ExecutionContext context) {
      QueryBlock block = (QueryBlock)node;
      context.SetRowLimit(((ColumnSource)block).GetLimit());
      context.SetRowOffset(block.GetOffset());
    }
    /// <summary>
    /// Starting from the single root source, follows each Binding to its target, appends the target
    /// to sources and binds that join's condition with the Binding; each condition therefore sees
    /// the tables joined so far, its own target included.
    /// </summary>
    protected virtual void ExpandStarColumns(TypedList<QueryField> sources) {
      AssertHelper.Assert(sources.CountItems() == 1);
      QueryField field = sources.GetAt(0);
      Binding binding = field.GetTableRef();
      while (binding != null) {
        field = binding.GetTarget();
        sources.Add(field);
        BindConditionColumns(binding.GetCondition(), sources, binding, false, (ColumnList<ColumnBase>)null);
        binding = field.GetTableRef();
      }
    }
    /// <summary>
    /// Starts at index 1, skipping the root source. For each source with a nested query, the
    /// correlated outer columns are found, each proxy is detached from any parent and its wrapped
    /// record registered, and a FilterWalker over the proxies is recorded for that nested query.
    /// </summary>
    protected virtual void BindOrderBy(ExecutionContext context, TypedList<QueryField> sources) {
      for (int index = 1; index < sources.CountItems(); index++) {
        QueryField source = sources.GetAt(index);
        if (!ExtensionLookup.HasNestedQuery(source)) {
          continue;
        }
        TypedList<ColumnProxy> proxies = BindCorrelatedColumns(source.GetNestedQuery(), sources);
        Cursor2<ColumnProxy> proxyCursor = proxies.CreateEnumerator();
        try {
          while (proxyCursor.MoveNext()) {
            ColumnProxy proxy = proxyCursor.Current;
            Record wrapped = proxy.GetWrappedNode();
            proxy.SetParent(null);
            BindSelectItem(wrapped, sources);
          }
        } finally {
          if (proxyCursor != null) {
            ((IDisposable)proxyCursor).Dispose();
          }
        }
        context.SetSourceInfo(source.GetNestedQuery(), new FilterWalker(proxies));
      }
    }
    /// <summary>
    /// When the root has no table ref and the block lists several fields, rebuilds them into an
    /// inner-join chain from right to left. Example: fields F0, F1, F2 give F1' bound to F2 with
    /// the HAVING condition and F0' bound to F1' with none; F0' becomes the root. Each rebuilt
    /// field keeps schema, table, column, alias, nested query, aggregate and sort specs, passing
    /// null for the other two arguments.
    /// </summary>
    protected virtual QueryField WrapRootColumn(IQueryNode node, QueryField root) {
      QueryBlock block = (QueryBlock)node;
      Expression condition = node.GetHavingCondition();
      ColumnList<QueryField> fields = block.GetFieldList();
      if (root.GetTableRef() == null && fields.GetCount() > 1) {
        QueryField joined = fields.ItemAt(fields.GetCount() - 1);
        for (int index = fields.GetCount() - 2; index >= 0; index--) {
          Binding binding = new Binding(ExecMode.Inner, joined, condition);
          QueryField current = fields.ItemAt(index);
          current = new QueryField(current.GetSchemaName(), current.GetTableName(), current.GetColumnName(), current.GetAlias(), binding, (QueryField)null, current.GetNestedQuery(), (FieldSpec)null, current.GetAggregateSpec(), current.GetSortSpec());
          joined = current;
          condition = null;
        }
        root = joined;
      }
      QueryField result = root;
      return result;
    }
    /// <summary>
    /// Ordered map of ColumnEntry by key alias.fullname with a case-insensitive comparer, so T.A
    /// and t.a share one entry.
    /// </summary>
    public sealed class ColumnDictionary : ComparableOrderedMap<string, QueryBinder.ColumnDictionary.ColumnEntry> {
      public ColumnDictionary() : base((System.Collections.Generic.IComparer<string>)new CaseInsensitiveComparer()) {
      }
      /// <summary>
      /// Automatic orders run 9999, 19999, 29999 and so on, so consecutive star-expansion slots
      /// starting at one automatic order stay below the next one unless there are 10000 or more.
      /// </summary>
      private int nextOrder = -1;
      /// <summary>
      /// Constant, grouped and aggregate records always get int.MaxValue, whatever was requested; a
      /// non-negative request is used as is; otherwise the next automatic order is taken, and only
      /// this case advances the counter.
      /// </summary>
      private int ComputeOrder(int requested, ColumnRef2 column) {
        int order;
        if (column != null && (column.IsConstantValue() || column.IsGrouped() || column.IsAggregate())) {
          order = int.MaxValue;
        } else if (requested >= 0) {
          order = requested;
        } else {
          this.nextOrder += 10000;
          order = this.nextOrder;
        }
        return order;
      }
      /// <summary>
      /// Example: name col and table t give t.col; a null table yields .col because C#
      /// concatenation treats null as empty.
      /// </summary>
      private string MakeKey(string name, string table) {
        string key = table + "." + name;
        return key;
      }
      /// <summary>
      /// Adds a clone of the record to the entry for its key, creating the entry on first use; the
      /// clone replaces the record in its parent.
      /// </summary>
      public void AddColumn(int depth, int order, Record column) {
        if (ContainsKey(MakeKey(column.GetFullName(), column.GetAliasName()))) {
          QueryBinder.ColumnDictionary.ColumnEntry entry = this.GetValue(MakeKey(column.GetFullName(), column.GetAliasName()));
          entry.AddEntry(depth, ComputeOrder(order, column), column);
        } else {
          QueryBinder.ColumnDictionary.ColumnEntry entry = new QueryBinder.ColumnDictionary.ColumnEntry();
          SetValue(MakeKey(column.GetFullName(), column.GetAliasName()), entry);
          entry.AddEntry(depth, ComputeOrder(order, column), column);
        }
      }
      /// <summary>
      /// Removes the record from the entry it reports through GetColumnInfo and drops the map key
      /// once that entry is empty; the key is recomputed from the record, so its full name and
      /// alias must still match those used when it was added. Any removal discards the cached group
      /// index.
      /// </summary>
      public void RemoveColumn(Record column) {
        QueryBinder.ColumnDictionary.ColumnEntry entry = column.GetColumnInfo();
        string key = MakeKey(column.GetFullName(), column.GetAliasName());
        AssertHelper.Assert(entry != null, "Associated node is not assigned");
        entry.GetColumns().Remove(column);
        if (entry.GetColumns().CountItems() == 0) {
          Remove(key);
        }
        groupIndex = null;
      }
      /// <summary>
      /// Cache for BuildGroupIndex; cleared only by RemoveColumn.
      /// </summary>
      private ComparableOrderedMap<string, TableDefinition> groupIndex = null;
      /// <summary>
      /// Groups every registered record by its type info's qualified name into ColumnList tables,
      /// in the map's key order; a record without type info would fail here, which RegisterColumn
      /// guards with an assertion.
      /// </summary>
      public ComparableOrderedMap<string, TableDefinition> BuildGroupIndex() {
        if (groupIndex != null) {
          return groupIndex;
        }
        ComparableOrderedMap<string, TableDefinition> result = new ComparableOrderedMap<string, TableDefinition>((System.Collections.Generic.IComparer<string>)new CaseInsensitiveComparer());
        foreach (QueryBinder.ColumnDictionary.ColumnEntry entry in Values) {
          Cursor2<Record> entryColumns = entry.GetColumns().CreateEnumerator();
          try {
            while (entryColumns.MoveNext()) {
              Record column = entryColumns.Current;
              string key = column.GetTypeInfo().GetQualifiedName();
              TableDefinition table;
              if (result.ContainsKey(key)) {
                table = result.GetValue(key);
              } else {
                table = new QueryBinder.ColumnList();
                result.SetValue(key, table);
              }
              table.AddItem(column);
            }
          } finally {
            if (entryColumns != null) {
              ((IDisposable)entryColumns).Dispose();
            }
          }
        }
        groupIndex = result;
        return result;
      }
      /// <summary>
      /// Holds every registered clone sharing one key, possibly from different depths.
      /// </summary>
      public sealed class ColumnEntry {
        private TypedList<Record> entries = new TypedList<Record>();
        public ColumnEntry() :
            base() {
        }
        /// <summary>
        /// Clones the record with its depth and this entry, stamps the order as its value index,
        /// and swaps the clone into the original's parent so the bound tree refers to the
        /// registered copy; the original itself is not stored.
        /// </summary>
        public void AddEntry(int depth, int order, Record column) {
          AssertHelper.Assert(column != null);
          IRelation parent = column.GetParent();
          Record copy = column.CloneWith(depth, this);
          copy.SetValueIndex(order);
          if (parent != null) {
            parent.ReplaceChild(column, copy);
          }
          entries.Add(copy);
        }
        /// <summary>
        /// Counts non-constant records only; true when there are more than one, which
        /// MergeParentColumns treats as ambiguous.
        /// </summary>
        public bool HasMultipleAggregates() {
          int count = 0;
          Cursor2<Record> entryCursor = entries.CreateEnumerator();
          try {
            while (entryCursor.MoveNext()) {
              Record column = entryCursor.Current;
              if (!column.IsConstantValue()) {
                count++;
              }
            }
          } finally {
            if (entryCursor != null) {
              ((IDisposable)entryCursor).Dispose();
            }
          }
          return count > 1;
        }
        /// <summary>
        /// Returns the live list, so the Remove call in RemoveColumn edits the entry directly.
        /// </summary>
        public TypedList<Record> GetColumns() {
          TypedList<Record> result = entries;
          return result;
        }
      }
    }
    /// <summary>
    /// A TableDefinition that is simply a list of records; BuildGroupIndex creates one per
    /// qualified name.
    /// </summary>
    public sealed class ColumnList : TypedList<Record>, TableDefinition {
      private int ordinal;
      public ColumnList() :
          base() {
        // -1 means no ordinal has been assigned through SetOrdinal.
        ordinal = -1;
      }
      public int GetOrdinal() {
        int result = ordinal;
        return result;
      }
      public void SetOrdinal(int value) {
        ordinal = value;
      }
      public TypedList<Record> AsList() {
        TypedList<Record> result = this;
        return result;
      }
      public void AddItem(Record column) {
        Add(column);
      }
    }
    /// <summary>
    /// A PageQuery built over a string literal holding the column name, with ordinal and row index
    /// set to the same value and its type set to the given field.
    /// </summary>
    internal sealed class PlaceholderExpression : PageQuery {
      /// <summary>
      /// True only while GetRowValue runs; HasSource reads it.
      /// </summary>
      private bool evaluating = false;
      public PlaceholderExpression(int ordinal, string name, QueryField field) : base((ExpressionBase)new ColumnRef(new ColumnMeta(ValueKind.String, name)), (IRelation)null, name, name) {
        SetOrdinal(ordinal);
        SetRowIndex(ordinal);
        SetType(field);
      }
      /// <summary>
      /// The finally resets the flag even when evaluation throws, so HasSource reports true again
      /// afterwards.
      /// </summary>
      public override IValue GetRowValue(IRowVisitor row) {
        try {
          evaluating = true;
          return base.GetRowValue(row);
        } finally {
          evaluating = false;
        }
      }
      /// <summary>
      /// Binding to a context does nothing for this node.
      /// </summary>
      public override void BindTo(ExecutionContext context) {
      }
      /// <summary>
      /// Reports a source except during its own evaluation, so outside evaluation FindGroupedColumn
      /// skips it as a child.
      /// </summary>
      public override bool HasSource() {
        bool result = !evaluating;
        return result;
      }
      /// <summary>
      /// A clone keeps ordinal, column name and type, and starts with the flag false.
      /// </summary>
      protected override ColumnNodeBase CloneEmpty() {
        ColumnNodeBase result = new QueryBinder.PlaceholderExpression(this.GetOrdinal(), this.GetColumnName(), this.GetTypeInfo());
        return result;
      }
    }
  }
}
