/*
 * Evaluates a sub-query once and serves its result as a constant column value. Evaluate turns each
 * column definition of the sub-query into a query parameter and runs the query through the
 * executor. The subclass then checks the row set with IsValidResult and converts it with
 * ReadResult, and the result is cached. Bind triggers that evaluation, and GetValue then returns
 * the cached value for any row.
 */
using System;

namespace QueryEngine {
  // Correlation Constant
  // Used when we correlate over a sub-query

  internal abstract class SubQueryBase : ConstantColumn {
    private ExpressionWrapper2 expression; // the sub-query expression
    private ITableStore store; // store the sub-query runs against

    private IQueryExecutor executor; // executes the sub-query

    private INodeItem cachedValue; // cached results of constant expression

    private string columnName; // name of this correlation expression

    protected abstract ResultColumn CreateCopy(ExpressionWrapper2 expression, string columnName, INodeBase parent, IQueryExecutor executor, ITableStore store);

    protected abstract bool IsValidResult(IRowSet rows);

    protected abstract INodeItem ReadResult(IRowSet rows);

    internal SubQueryBase(ExpressionWrapper2 expression, string columnName, INodeBase parent, IQueryExecutor executor, ITableStore store) : base((SqlExpression) expression, parent, "", "") {
      this.expression = expression;
      this.executor = executor;
      this.store = store;
      this.columnName = columnName;
    }

    // Implementation of constant expression

    public virtual string GetSqlText(ExpressionClassifier classifier) {
      string text = IDialect.GetCurrent().FormatExpression(expression);
      return text;
    }

    protected INodeItem Evaluate(ExpressionClassifier classifier) {
      INodeItem result;
      // A non-null cachedValue means the sub-query has already run. A null result from ReadResult
      // is not remembered, so the query runs again on the next call.
      if (cachedValue != null) {
        result = cachedValue;
      } else {
        IQueryTarget query = expression.GetQuery();
        ResultList<QueryParameter> queryParameters = new ResultList<QueryParameter>();
        ListEnumerator<ColumnDefinition2> definitions = query.GetColumnDefinitions().GetListEnumerator();
        try {
          while (definitions.MoveNext()) {
            ColumnDefinition2 definition = definitions.Current;
            // Each definition becomes a parameter with the same name, data type and size, in
            // definition order.
            QueryParameter parameter = new QueryParameter(definition.GetName(), definition.GetDataType(), definition.GetSize());
            queryParameters.Add(parameter);
          }
        } finally {
          if (definitions != null) {
            ((IDisposable) definitions).Dispose();
          }
        }

        IRowSet rows = null;
        try {
          rows = executor.Run(query, queryParameters, 0, classifier);
          // A row set the subclass rejects raises an exception carrying the query text in the
          // current dialect. The finally block still resets the row set.
          if (!IsValidResult(rows)) {
            IDialect dialect = IDialect.GetCurrent();
            string text = dialect.FormatQuery(query);
            throw new Exception("Sub-query is wrong or not supported: " + text);
          }
          cachedValue = ReadResult(rows);
          result = cachedValue;
        } finally {
          if (rows != null) {
            rows.Reset();
          }
        }
      }
      return result;
    }

    // Column routines

    public override void Bind(IContainerNode a, IContainerNode b) {
    }

    public override ResultList<IContainerNode> GetChildren() {
      ResultList<IContainerNode> children = null;
      return children;
    }

    public override bool HasSource() {
      bool result = true;
      return result;
    }

    public override void Bind(IResultBatch batch) {
      if (cachedValue == null) {
        cachedValue = Evaluate(batch.GetStatus());
      }
    }

    public override INodeItem GetValue(INodeList row) {
      // Returns null for every row until Bind has evaluated the sub-query.
      INodeItem value = cachedValue;
      return value;
    }

    public override INodeItem GetOtherValue(INodeList row) {
      INodeItem value = null;
      return value;
    }

    protected override ResultColumn CreateClone(int number, SelectQueryBuilder.ColumnMap.ColumnEntry entry) {
      // The copy shares the expression, executor and store but starts with no cached value, so it
      // runs the sub-query again when bound.
      ResultColumn copy = CreateCopy(expression, columnName, GetParent(), executor, store);
      return copy;
    }

    public override ColumnInfo CloneColumnInfo(int number) {
      // If building the column info from columnName throws, the display name and alias are used
      // instead.
      try {
        return new ColumnInfo(columnName, columnName);
      } catch (Exception) {
        return new ColumnInfo(GetDisplayName(), GetAlias2());
      }
    }
  }

}//namespace
