/*
 * Walks a condition tree recursively and gathers the ResultColumn nodes it reaches into a new
 * list, in visit order. Each kind of node has its own collector: condition, expression, query,
 * column and field. Each collector checks the concrete node type and calls the others, so columns
 * inside subqueries, function arguments, table bindings and HAVING conditions are found too. A
 * node matching no branch, including null since it fails every type test, adds nothing.
 */
namespace QueryEngine {

  internal sealed class ColumnCollector2 {
    public static TypedList<ColumnBase> CollectColumns(Expression condition) {
      TypedList<ColumnBase> columns = new TypedList<ColumnBase>();
      CollectFromCondition(columns, condition);
      return columns;
    }

    /// <summary>
    /// Only a ResultColumn is added itself. A routine reference adds what its arguments yield, and
    /// a FromItem or SchemaNode adds what its value source yields. The tests run in this order, so
    /// a node matching an earlier type never reaches a later one.
    /// </summary>
    private static void CollectFromColumn(TypedList<ColumnBase> columns, ColumnBase column) {
      if (column is RoutineReference) {
        foreach (ExpressionBase argument in ((RoutineReference)column).GetArguments()) {
          CollectFromExpression(columns, argument);
        }
      }
      else if (column is FromItem || column is SchemaNode) {
        CollectFromExpression(columns, column.GetValueSource());
      }
      else if (column is ResultColumn) {
        columns.Add(column);
      }
    }

    /// <summary>
    /// The nested query is always visited. The binding's condition, the bound field (recursively)
    /// and the field's group-spec expressions are visited only when the field has a table binding.
    /// </summary>
    private static void CollectFromField(TypedList<ColumnBase> columns, QueryField field) {
      CollectFromQuery(columns, field.GetNestedQuery());
      Binding binding = field.GetTableRef();
      if (binding != null) {
        CollectFromCondition(columns, binding.GetCondition());
        CollectFromField(columns, binding.GetField());
        foreach (ExpressionBase expression in field.GetGroupSpec().GetExpressions()) {
          CollectFromExpression(columns, expression);
        }
      }
    }

    /// <summary>
    /// A WrappedQuery is split into its inner and right queries. A QueryBlock adds its table
    /// sources, then its HAVING condition, then its field list.
    /// </summary>
    private static void CollectFromQuery(TypedList<ColumnBase> columns, ColumnSource query) {
      if (query is WrappedQuery) {
        WrappedQuery wrapped = (WrappedQuery)query;
        CollectFromQuery(columns, wrapped.GetInnerQuery());
        CollectFromQuery(columns, wrapped.GetRightQuery());
      }
      else if (query is QueryBlock) {
        QueryBlock block = (QueryBlock)query;
        foreach (ColumnBase column in block.GetTableSources()) {
          CollectFromColumn(columns, column);
        }
        CollectFromCondition(columns, block.GetHavingCondition());
        foreach (QueryField field in block.GetFieldList()) {
          CollectFromField(columns, field);
        }
      }
    }

    private static void CollectFromExpression(TypedList<ColumnBase> columns, ExpressionBase expression) {
      if (expression is ColumnBase) {
        CollectFromColumn(columns, (ColumnBase)expression);
      }
      else if (expression is SubqueryClause) {
        CollectFromQuery(columns, ((SubqueryClause)expression).GetInnerExpression());
      }
      else if (expression is global::BinaryExpression) {
        CollectFromExpression(columns, ((global::BinaryExpression)expression).GetLeft());
        CollectFromExpression(columns, ((global::BinaryExpression)expression).GetRight());
      }
      else if (expression is Expression) {
        // Expressions that are conditions are passed back to CollectFromCondition, so the two
        // walkers recurse into each other.
        CollectFromCondition(columns, (Expression)expression);
      }
      else if (expression is ExpressionList) {
        foreach (ExpressionBase item in ((ExpressionList)expression).GetItems()) {
          CollectFromExpression(columns, item);
        }
      }
    }

    private static void CollectFromCondition(TypedList<ColumnBase> columns, Expression condition) {
      if (condition is BinaryExpression) {
        BinaryExpression binary = (BinaryExpression)condition;
        CollectFromExpression(columns, binary.GetLeft());
        CollectFromExpression(columns, binary.GetRight());
      }
      else if (condition is ConditionWrapper) {
        CollectFromExpression(columns, ((ConditionWrapper)condition).GetInner());
      }
      else if (condition is ParentRef) {
        CollectFromQuery(columns, ((ParentRef)condition).GetQuery());
      }
      else if (condition is ChildRef) {
        ChildRef child = (ChildRef)condition;
        CollectFromExpression(columns, child.GetLeft());
        // The left side is always walked, but the subquery only when present. That subquery is
        // cast straight to SubqueryClause, so it must be one.
        ExpressionBase subquery = child.GetSubquery();
        if (subquery != null) {
          CollectFromQuery(columns, ((SubqueryClause)subquery).GetInnerExpression());
        }
      }
      else if (condition is LeafExpression) {
        LeafExpression leaf = (LeafExpression)condition;
        // When a leaf has a left operand, its second operand is skipped for the PREDICT TRUE
        // operator (compared case-insensitively). The right operand is walked in every case.
        if (leaf.GetLeft() != null) {
          CollectFromExpression(columns, leaf.GetLeft());
          if (!StringUtil.EqualsIgnoreCase("PREDICT TRUE", leaf.GetOperator())) {
            CollectFromExpression(columns, leaf.GetSecondOperand());
          }
        }
        CollectFromExpression(columns, leaf.GetRight());
      }
    }
  }
}
