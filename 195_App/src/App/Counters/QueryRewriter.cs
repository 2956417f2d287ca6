/*
 * Rewrites a parsed query through three passes in fixed order. A query that selects only counts
 * becomes an outer query over a subquery computing COUNT(*) as inner_count; a COUNT > 0 or 0 <
 * COUNT condition is removed and replaced by X(true); and column bindings with a non-null N() are
 * qualified with their table. Each pass returns its input when the pattern does not match, and an
 * exception in one pass is caught so the next pass works on the last successful result. Helper
 * predicates recognise count-like aggregates, zero literals and aggregates nested in function
 * arguments.
 */
using System;

namespace App.Counters {
internal class QueryRewriter {
  public static FromClause Rewrite(FromClause query) {
    FromClause rewritten_query = query;
    Exception last_ex = null;

    // WrapCountQuery runs first, so the later passes see the wrapped outer query when it applied;
    // a failed pass leaves rewritten_query as the previous pass left it.
    try { rewritten_query = WrapCountQuery(rewritten_query); } catch (Exception ex) { last_ex = ex; }
    try { rewritten_query = RemoveTrivialCriteria(rewritten_query); } catch (Exception ex) { last_ex = ex; }
    try { rewritten_query = QualifyTableColumns(rewritten_query); } catch (Exception ex) { last_ex = ex; }

    return rewritten_query;
  }

  private static FromClause QualifyTableColumns(FromClause query) {
    bool changed;
    FromTableQuery tableQuery;
    ColumnCollection<ColumnRef> columns;
    ColumnRef column;
    bool isBinding;
    ColumnBinding binding;
    TableReference table;
    string qualifiedName;

    // Queries for which cs() returns false come back untouched.
    bool flag = query.cs();
    if (!flag) {
      return query;
    }

    changed = false;
    tableQuery = (FromTableQuery)query;

    columns = new ColumnCollection<ColumnRef>();
    foreach (ColumnRef item in tableQuery.cc()) {
      column = item;

      // Only a ColumnBinding with a non-null N() is rewritten: the resolved table's H() and a dot
      // are prefixed, e.g. table "t" and N() "x" give "t.x".
      isBinding = column is ColumnBinding && ((ColumnBinding)column).N() != null;
      flag = isBinding;
      if (!flag) {
        columns.Add(column);
        continue;
      };

      changed = true;
      binding = (ColumnBinding)column;
      table = CouchbaseContext.ResolveTableOrDefault((SchemaSource)query, binding.cf());
      qualifiedName = table.H() + "." + binding.N();
      columns.Add(new ColumnBinding(binding.cf(), binding.y(), qualifiedName, binding.cV(), true));
    }

    // The clone from cw() is made only when some column changed, so an unchanged query is returned
    // as the same object.
    flag = changed;
    if (!flag) {
      return query;
    };

    tableQuery = (FromTableQuery)tableQuery.cw();
    tableQuery.wV(columns);
    return tableQuery;
  }

  /// <summary>
  /// Applies only to a FromTableQuery with no Qh() entries and no aggregate anywhere in its select
  /// list, and clones the query before changing it.
  /// </summary>
  private static FromClause RemoveTrivialCriteria(FromClause query) {
    FromTableQuery tableQuery;
    ColumnRef column;
    Condition criteria;
    EqualityCriteria equality;
    bool matches;
    ColumnValue left;
    ColumnValue right;

    bool flag = query is FromTableQuery;
    if (!flag) {
      return query;
    }

    tableQuery = (FromTableQuery)query;
    flag = tableQuery.Qh() == null || !(tableQuery.Qh().m() > 0);
    if (!flag) {
      return tableQuery;
    }

    foreach (ColumnRef item in tableQuery.cc()) {
      column = item;
      // Any aggregate in the select list, even nested inside another function call, stops the
      // rewrite.
      flag = !ContainsAggregate((ColumnValue)column, true);
      if (!flag) {
        return tableQuery;
      }
    }

    criteria = tableQuery.E();
    flag = !(criteria == (Condition)null);
    if (!flag) {
      return tableQuery;
    }

    flag = criteria is EqualityCriteria;
    if (!flag) {
      return tableQuery;
    }

    equality = (EqualityCriteria)criteria;
    matches = false;

    left = equality.k();
    right = equality.o();

    // Each orientation needs its own operator: a count on the left needs GreaterThan and a count
    // on the right needs LessThan, so 0 < COUNT(x) matches but 0 > COUNT(x) does not.
    flag = !IsCountAggregate(left) || !IsZeroLiteral(right);
    if (!flag) {
      matches = equality.m() == ComparisonOperator.GreaterThan;
    }
    else {
      flag = !IsZeroLiteral(left) || !IsCountAggregate(right);
      if (!flag) {
        matches = equality.m() == ComparisonOperator.LessThan;
      }
    }

    flag = matches;
    if (!flag) {
      return tableQuery;
    }

    tableQuery = (FromTableQuery)tableQuery.cw();
    tableQuery.X(true);
    tableQuery.E((Condition)null);
    return tableQuery;
  }

  /// <summary>
  /// Requires a FromTableQuery with no Qh() or QP() entries, a non-null table for which LH, Li, LF
  /// and LK are all false, and a select list made only of count aggregates; an exception while
  /// checking a column also returns the query unchanged.
  /// </summary>
  private static FromClause WrapCountQuery(FromClause query) {
    FromTableQuery tableQuery;
    TableReference table;
    ColumnRef column;
    EqualityCriteria outerCriteria;
    FromTableQuery innerQuery;
    ColumnCollection<ColumnRef> innerColumns;
    FromTableQuery outerQuery;
    TableReference innerTable;
    ColumnCollection<ColumnRef> outerColumns;

    bool flag = query is FromTableQuery;
    if (!flag) {
      return query;
    }

    tableQuery = (FromTableQuery)query;
    flag = tableQuery.Qh() == null || !(tableQuery.Qh().m() > 0);
    if (!flag) {
      return tableQuery;
    }

    flag = tableQuery.QP() == null || !(tableQuery.QP().m() > 0);
    if (!flag) {
      return tableQuery;
    }

    table = tableQuery.cR();
    flag = !(table == (TableReference)null);
    if (!flag) {
      return tableQuery;
    }

    flag = !table.LH() && !table.Li() && !table.LF() && !table.LK();
    if (!flag) {
      return tableQuery;
    }

    foreach (ColumnRef item in tableQuery.cc()) {
      column = item;
      try {
        flag = IsCountAggregate(column);
        if (!flag) {
          return tableQuery;
        }

      } catch (Exception) {
        return tableQuery;
      }
    }

    // A condition must be rewritable onto inner_count; when RewriteCountCriteria returns null the
    // original query comes back unchanged.
    outerCriteria = null;
    flag = tableQuery.E() == null;
    if (!flag) {
      outerCriteria = RewriteCountCriteria(tableQuery.E(), "inner_count");
      flag = !(outerCriteria == (EqualityCriteria)null);
      if (!flag) {
        return query;
      }
    }

    // The inner query is a clone without the condition, selecting only COUNT(*) aliased
    // inner_count.
    innerQuery = (FromTableQuery)tableQuery.cw();
    innerQuery.E((Condition)null);

    innerColumns = new ColumnCollection<ColumnRef>();
    innerColumns.Add(CreateCountExpression("inner_count"));
    innerQuery.wV(innerColumns);

    // The outer clone reads from the inner query, binds each original column's N() to inner_count,
    // and receives the rewritten condition through wa, which is null when the query had none.
    outerQuery = (FromTableQuery)tableQuery.cw();
    outerQuery.E((Condition)null);

    // The subquery alias adds the table's H() to a fixed prefix, so a table "t" gets the alias
    // "_evdefen_normalizer_t".
    innerTable = TableReference.o(innerQuery).X("_evdefen_normalizer_" + table.H()).j();
    outerQuery.Rl(innerTable);

    outerColumns = new ColumnCollection<ColumnRef>();
    foreach (ColumnRef item in tableQuery.cc()) {
      column = item;
      outerColumns.Add(new ColumnBinding("inner_count", column.N()));
    }

    outerQuery.wV(outerColumns);
    outerQuery.wa(outerCriteria);
    return outerQuery;
  }

  /// <summary>
  /// Builds COUNT with the given alias over a single ColumnReference argument, a shape that
  /// IsCountAggregate accepts directly.
  /// </summary>
  private static ExpressionOperand CreateCountExpression(string alias) {
    ColumnBinding star = new ColumnReference();

    ColumnCollection<ColumnValue> parameters = new ColumnCollection<ColumnValue>();
    parameters.Add(star);

    ExpressionOperand count = new ExpressionOperand("COUNT", alias, parameters);
    return count;
  }

  /// <summary>
  /// Takes an EqualityCriteria with a count aggregate on one side and, on the other, an operand
  /// with cK() true and a Number kind, and returns the same comparison with the aggregate replaced
  /// by a binding to columnName on the same side; shapes that fail these checks give null.
  /// </summary>
  private static EqualityCriteria RewriteCountCriteria(Condition criteria, string columnName) {
    EqualityCriteria equality;
    ExpressionOperand aggregate;
    ColumnValue operand;
    ExpressionInfo info;

    bool flag = criteria is EqualityCriteria;
    if (!flag) {
      return (EqualityCriteria)null;
    }

    equality = (EqualityCriteria)criteria;
    flag = equality.k() is ExpressionOperand;
    if (!flag) {
      aggregate = (ExpressionOperand)equality.o();
      operand = equality.k();
    }
    else {
      aggregate = (ExpressionOperand)equality.k();
      operand = equality.o();
    }

    flag = IsCountAggregate(aggregate);
    if (!flag) {
      return (EqualityCriteria)null;
    }

    flag = operand.cK();
    if (!flag) {
      return (EqualityCriteria)null;
    }

    info = operand.cY();
    flag = info.F() == ValueKind.Number;
    if (!flag) {
      return (EqualityCriteria)null;
    }

    flag = equality.k() is ExpressionOperand;
    if (flag) {
      return new EqualityCriteria((ColumnValue)new ColumnBinding(columnName), equality.m(), operand);
    }

    return new EqualityCriteria(operand, equality.m(), (ColumnValue)new ColumnBinding(columnName));
  }

  /// <summary>
  /// Counts are SUM with one argument whose cK() is true and cY().S(0) equals 1, or COUNT with one
  /// argument: a ColumnReference argument always matches, a nested function never does, and any
  /// other argument needs cK() true and a kind other than Null.
  /// </summary>
  private static bool IsCountAggregate(ColumnValue value) {
    ExpressionOperand function;
    string functionName;
    ColumnCollection<ColumnValue> parameters;
    ColumnValue parameter;
    ExpressionInfo info;

    bool flag = value is ExpressionOperand;
    if (!flag) {
      return false;
    }

    function = (ExpressionOperand)value;
    functionName = function.y().ToUpper();
    parameters = function.L();
    flag = !(functionName == "SUM") || !(parameters.m() == 1);
    if (!flag) {
      parameter = parameters.I(0);
      return parameter.cK() && parameter.cY().S(0) == 1;
    }

    flag = !(functionName == "COUNT") || !(parameters.m() == 1);
    if (!flag) {
      parameter = parameters.I(0);
      flag = !(parameter is ExpressionOperand);
      if (!flag) {
        return false;
      }

      flag = !(parameter is ColumnReference);
      if (!flag) {
        return true;
      }

      flag = parameter.cK();
      if (!flag) {
        return false;
      }

      info = parameter.cY();
      return !(info.F() == ValueKind.Null);
    }

    return false;
  }

  /// <summary>
  /// Matches avg, count, max, min, sum and array_agg in any case; with recursive set, it also
  /// searches the arguments of any other function to any depth.
  /// </summary>
  public static bool ContainsAggregate(ColumnValue value, bool recursive) {
    ExpressionOperand function;
    string functionName;
    bool isAggregate;
    ColumnValue parameter;

    bool flag = value is ExpressionOperand;
    if (!flag) {
      return false;
    }

    function = (ExpressionOperand)value;
    functionName = function.y().ToLower();
    isAggregate = functionName == "avg" || functionName == "count" || functionName == "max" || functionName == "min" || functionName == "sum" || functionName == "array_agg";
    flag = !isAggregate;
    if (!flag) {
      return true;
    }

    flag = !recursive;
    if (!flag) {

      bool found;
      foreach (ColumnValue item in function.L()) {
        parameter = item;
        found = !ContainsAggregate(parameter, true);
        if (!found) {
          return true;
        };
      }
    }

    return false;
  }

  /// <summary>
  /// True only for a value with cK() true, a Number kind and S(0) equal to 0.
  /// </summary>
  private static bool IsZeroLiteral(ColumnValue value) {
    ExpressionInfo info;

    bool flag = value.cK();
    if (!flag) {
      return false;
    }

    info = value.cY();
    flag = info.F() == ValueKind.Number;
    if (!flag) {
      return false;
    }

    return info.S(0) == 0;
  }
}
}
