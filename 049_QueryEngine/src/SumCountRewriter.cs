/*
 * Rewrites a single-source query whose columns are all SUM or COUNT over a numeric value and whose
 * where condition compares one such aggregate with a numeric value. The inner block is a clone
 * with no condition and a single COUNT(*) column. The outer block is another clone: its primary
 * field is the inner query, its columns read the inner count alias under each original alias, and
 * its having condition is the rewritten comparison. Any failed check returns null.
 */
using QueryEngine;

namespace QueryEngine
{
  internal sealed class SumCountRewriter : GroupingRewriter
  {
    private static string SumName = "SUM";
    private static string CountName = "COUNT";
    private TypedList<RoutineReference> matchedAggregates = new TypedList<RoutineReference>();

    public SumCountRewriter(ConnectionHandle connection, Lookup lookup)
      : base(connection, lookup)
    {
    }

    /// <summary>
    /// Each call builds a fresh COUNT routine with a ColumnProjection argument; GetCountAll does
    /// not cache it.
    /// </summary>
    private RoutineReference CreateCountAll()
    {
      ColumnList<ExpressionBase> arguments = new ColumnList<ExpressionBase>();
      arguments.Add((ExpressionBase) new ColumnProjection());
      return new RoutineReference(SumCountRewriter.CountName, arguments);
    }

    private RoutineReference GetCountAll() => this.CreateCountAll();

    private bool IsNumericValue(ExpressionBase expression, bool requireFlag)
    {
      ColumnMeta meta = expression.EvaluateNull();
      // Null metadata fails. Otherwise type code 11 is required, and when requireFlag is set,
      // attribute -1000 must also equal 1.
      return meta != null && meta.GetTypeCode() == (byte) 11 && (!requireFlag || meta.GetAttribute(-1000) == (short) 1);
    }

    private bool IsCountOrSum(ExpressionBase expression)
    {
      FunctionDefinition function = this.ResolveFunction(expression);
      if (function == null || !(IdentifierComparer.NamesEqual(function.GetName(), SumCountRewriter.CountName) | IdentifierComparer.NamesEqual(function.GetName(), SumCountRewriter.SumName)))
        return false;
      RoutineReference routine = (RoutineReference) expression;
      ColumnList<ExpressionBase> arguments = routine.GetArguments();
      if (arguments == null || arguments.GetCount() != 1 || !this.IsNumericValue(arguments.ItemAt(0), true))
        return false;
      // Only routines whose function IsSupported accepts are collected. Others still count as
      // matches but are not recorded.
      if (this.IsSupported(function))
        this.matchedAggregates.Add(routine);
      return true;
    }

    private LeafExpression RewriteComparison(Expression condition)
    {
      // A null or non-leaf condition yields null, so compound conditions stop the rewrite.
      if (!(condition is LeafExpression))
        return (LeafExpression) null;
      LeafExpression comparison = (LeafExpression) condition;
      // The aggregate may sit on either side, and the operator and side order are kept. SUM(q) > 5
      // becomes countAlias > 5; 5 < COUNT(q) becomes 5 < countAlias.
      if (this.IsCountOrSum(comparison.GetLeft()) && this.IsNumericValue(comparison.GetRight(), false))
        return new LeafExpression((ExpressionBase) new ResultColumn(this.GetCountAll().GetAlias()), comparison.GetOperator(), comparison.GetRight());
      if (this.IsCountOrSum(comparison.GetRight()) && this.IsNumericValue(comparison.GetLeft(), false))
        return new LeafExpression(comparison.GetLeft(), comparison.GetOperator(), (ExpressionBase) new ResultColumn(this.GetCountAll().GetAlias()));
      return (LeafExpression) null;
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
      QueryField primary = query.GetPrimaryField();
      if (!primary.HasTableRef() && !primary.HasNestedQuery() && (!primary.HasParent() && !primary.HasGroupSpec()))
        return (ColumnSource) null;
      using (ItemSequence<ColumnBase> columns = query.GetTableSources().Enumerate())
      {
        while (columns.MoveNext())
        {
          if (!this.IsCountOrSum(columns.Current))
            return (ColumnSource) null;
        }
      }
      // The rewritten where condition becomes the outer having condition.
      LeafExpression having = this.RewriteComparison(((QueryBlock) query).GetWhereCondition());
      if (having == null)
        return (ColumnSource) null;
      // If no routine was recorded, for example because IsSupported rejected them all, the query
      // is left alone.
      if (this.matchedAggregates.CountItems() == 0)
        return (ColumnSource) null;
      QueryBlock inner = (QueryBlock) query.Clone();
      // The inner field keeps the original source name and primary alias.
      QueryField innerField = new QueryField((ColumnSource) inner, query.GetSourceName(), query.GetPrimaryField().GetAlias());
      ColumnList<ColumnBase> outerColumns = new ColumnList<ColumnBase>();
      using (ItemSequence<ColumnBase> columns = query.GetTableSources().Enumerate())
      {
        while (columns.MoveNext())
        {
          // Every outer column reads the same count alias and renames it to the original column's
          // alias.
          ResultColumn column = new ResultColumn(innerField, this.GetCountAll().GetAlias(), columns.Current.GetAlias());
          outerColumns.Add((ColumnBase) column);
        }
      }
      QueryBlock outer = (QueryBlock) query.Clone();
      // Both clones drop the where condition; the filter moves into the outer having.
      outer.SetWhereCondition((Expression) null);
      ColumnList<ColumnBase> innerColumns = new ColumnList<ColumnBase>();
      innerColumns.Add((ColumnBase) this.GetCountAll());
      inner.SetWhereCondition((Expression) null);
      inner.SetTableSources(innerColumns);
      outer.SetPrimaryField(innerField);
      outer.SetHavingCondition((Expression) having);
      outer.SetTableSources(outerColumns);
      return (ColumnSource) outer;
    }
  }
}
