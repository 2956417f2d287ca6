/*
 * Turns a single-source query whose columns are all MIN or MAX over one plain column into an outer
 * query over a one-row inner query. Rewrite returns null for any query with joins, select items, a
 * where condition, more than one field, a primary field with no reference, or any other kind of
 * column. Otherwise it builds an inner clone sorted by the aggregated column, ascending for MIN
 * and descending for MAX, and limited to one row. An outer block then reapplies the same aggregate
 * to each inner alias. CreateTarget rejects unsupported mappings and conditional ones whose
 * resolver cannot finalize.
 */
using QueryEngine;

namespace QueryEngine
{
  internal sealed class MinMaxRewriter : GroupingRewriter
  {
    /// <summary>
    /// Filled by IsMinOrMax during Rewrite's column scan and read back when the inner columns are
    /// built. It is never cleared here, so entries build up across Rewrite calls on the same
    /// instance.
    /// </summary>
    private TypedList<RoutineReference> matchedAggregates = new TypedList<RoutineReference>();
    private static string MinName = "MIN";
    private static string MaxName = "MAX";

    public MinMaxRewriter(ConnectionHandle connection, Lookup lookup)
      : base(connection, lookup)
    {
    }

    private bool IsMinOrMax(ExpressionBase expression)
    {
      FunctionDefinition function = this.ResolveFunction(expression);
      // Either name qualifies, compared through IdentifierComparer. The non-short-circuit |
      // evaluates both comparisons.
      if (function == null || !(IdentifierComparer.NamesEqual(function.GetName(), MinMaxRewriter.MinName) | IdentifierComparer.NamesEqual(function.GetName(), MinMaxRewriter.MaxName)))
        return false;
      RoutineReference routine = (RoutineReference) expression;
      ColumnList<ExpressionBase> arguments = routine.GetArguments();
      // Only a single ResultColumn argument qualifies, so a call with no arguments, two arguments
      // or a computed argument is rejected.
      if (arguments == null || arguments.GetCount() != 1 || !(arguments.ItemAt(0) is ResultColumn))
        return false;
      if (!this.IsSupported(function))
        this.matchedAggregates.Add(routine);
      return true;
    }

    protected override ColumnSource Rewrite(ConnectionHandle connection)
    {
      ColumnSource query = connection.GetSessionContext().GetSession().GetQuery();
      if (!(query is QueryBlock))
        return (ColumnSource) null;
      if (query.GetJoinList() != null && query.GetJoinList().GetCount() > 0)
        return (ColumnSource) null;
      if (query.GetSelectItems() != null && query.GetSelectItems().GetCount() > 0)
        return (ColumnSource) null;
      QueryBlock block = (QueryBlock) query;
      if (block.GetWhereCondition() != null)
        return (ColumnSource) null;
      ColumnList<QueryField> fields = block.GetFieldList();
      if (fields == null || fields.GetCount() != 1)
        return (ColumnSource) null;
      QueryField primary = query.GetPrimaryField();
      // The primary field needs at least one of a table reference, nested query, parent or group
      // spec; a field with none of these stops the rewrite.
      if (!primary.HasTableRef() && !primary.HasNestedQuery() && (!primary.HasParent() && !primary.HasGroupSpec()))
        return (ColumnSource) null;
      using (ItemSequence<ColumnBase> columns = query.GetTableSources().Enumerate())
      {
        while (columns.MoveNext())
        {
          // One column that is not a qualifying MIN or MAX aborts the whole rewrite.
          if (!this.IsMinOrMax(columns.Current))
            return (ColumnSource) null;
        }
      }
      ResultColumn firstColumn = (ResultColumn) null;
      RoutineReference firstRoutine = (RoutineReference) null;
      ColumnList<ColumnBase> innerColumns = (ColumnList<ColumnBase>) null;
      using (Cursor2<RoutineReference> cursor = this.matchedAggregates.CreateEnumerator())
      {
        while (cursor.MoveNext())
        {
          RoutineReference routine = cursor.Current;
          ColumnList<ExpressionBase> arguments = routine.GetArguments();
          if (arguments != null && arguments.GetCount() <= 1)
          {
            ExpressionBase argument = arguments.ItemAt(0);
            if (argument is ResultColumn)
            {
              ResultColumn column = (ResultColumn) argument;
              // All collected aggregates must match the first one in both column name and routine
              // name, because one sort order has to serve them all. MIN(x) with MIN(x) passes;
              // MIN(x) with MAX(x), or MIN(x) with MIN(y), returns null.
              if (firstColumn == null)
              {
                firstColumn = column;
                firstRoutine = routine;
              }
              else if (!IdentifierComparer.NamesEqual(firstColumn.GetName(), column.GetName()) || !IdentifierComparer.NamesEqual(firstRoutine.GetName(), routine.GetName()))
                return (ColumnSource) null;
              // Each inner column reads the aggregated column from the primary field's value and
              // takes the routine's alias, so the outer aggregate can refer to it by that alias.
              ResultColumn innerColumn = new ResultColumn((QueryField) primary.GetValue(), column.GetName(), routine.GetAlias());
              if (innerColumns == null)
                innerColumns = new ColumnList<ColumnBase>();
              innerColumns.Add((ColumnBase) innerColumn);
              continue;
            }
            return (ColumnSource) null;
          }
          return (ColumnSource) null;
        }
      }
      // If nothing was collected there is nothing to rewrite.
      if (firstColumn == null)
        return (ColumnSource) null;
      bool isMin = IdentifierComparer.NamesEqual(firstRoutine.GetName(), MinMaxRewriter.MinName);
      // For example, MAX(price) AS m becomes an inner clone that selects price AS m, ordered by
      // price descending, limited to 1. The outer block then computes MAX(m) over it.
      QueryBlock inner = (QueryBlock) query.Clone();
      inner.SetTableSources(innerColumns);
      OrderItem orderItem = new OrderItem((ExpressionBase) new ResultColumn((QueryField) primary.GetValue(), firstColumn.GetName()), isMin ? SortDirection.asc : SortDirection.desc, true, false);
      ColumnList<OrderItem> orderItems = new ColumnList<OrderItem>();
      orderItems.Add(orderItem);
      inner.SetSelectItems(orderItems);
      // The integer literal limit of one lets only the top row after sorting reach the outer
      // query.
      inner.SetLimit((ExpressionBase) new ColumnRef(ValueKind.Integer, "1"));
      ColumnList<ColumnBase> outerColumns = new ColumnList<ColumnBase>();
      using (ItemSequence<ColumnBase> columns = innerColumns.Enumerate())
      {
        while (columns.MoveNext())
        {
          ColumnList<ExpressionBase> arguments = new ColumnList<ExpressionBase>();
          // Each outer aggregate takes the inner column's alias as its argument.
          arguments.Add((ExpressionBase) new ResultColumn(columns.Current.GetAlias()));
          RoutineReference aggregate = new RoutineReference(isMin ? MinMaxRewriter.MinName : MinMaxRewriter.MaxName, arguments);
          outerColumns.Add((ColumnBase) aggregate);
        }
      }
      QueryField innerField = new QueryField((ColumnSource) inner, primary.GetAlias());
      // The outer block shares the original query's owner and uses the inner clone as its primary
      // field.
      QueryBlock outer = new QueryBlock(((IQueryNode) query).GetOwner());
      outer.SetPrimaryField(innerField);
      outer.SetTableSources(outerColumns);
      return (ColumnSource) outer;
    }

    protected override ResolvedTarget CreateTarget(ExecModelBase model, ExecRequest request, bool enabled)
    {
      SessionContext session = request.GetSessionContext();
      IMappingSource mapping = model.GetMapping(session);
      // Unsupported mappings give null. Conditional mappings need a refreshed resolver that can
      // finalize. Every other kind goes straight to the base target.
      switch (mapping.GetKind())
      {
        case CacheDecision.Unsupported:
          return (ResolvedTarget) null;
        case CacheDecision.Conditional:
          Resolver resolver = new Resolver(session.GetSession().GetConnection(), model.GetResolverSource(), model.GetSettings());
          resolver.Refresh(mapping, false);
          if (!resolver.CanFinalize())
            return (ResolvedTarget) null;
          break;
      }
      return base.CreateTarget(model, request, enabled);
    }
  }
}
