using System.Data;


namespace QueryEngine {
  // CONSTANT =(zyx)
  // A single-column correlation expression

  internal class ScalarQuery : SubQueryBase {
    internal ScalarQuery(ExpressionWrapper2 expression, string columnName, INodeBase parent, IQueryExecutor executor, ITableStore store) : base(expression, columnName, parent, executor, store) {
    }

    // Creates a new correlation class

    protected override ResultColumn CreateCopy(ExpressionWrapper2 expression, string columnName, INodeBase parent, IQueryExecutor executor, ITableStore store) {
      ResultColumn copy = new ScalarQuery(expression, columnName, parent, executor, store);
      return copy;
    }

    // Must return one row with no more than one column

    protected override bool IsValidResult(IRowSet rows) {
      // Exactly one row is required. Zero columns is still accepted.
      bool valid = rows.GetRowCount() == 1 && !(rows.GetColumnCount() > 1);
      return valid;
    }

    // Get the constant value
    protected override INodeItem ReadResult(IRowSet rows) {
      // When no row can be read, the value is NullMarker.Instance and not a wrapped null.
      INodeItem value = rows.IsAtEnd() ? (INodeItem) new NullValue(rows.GetValue(0)) : NullMarker.Instance;
      return value;
    }
  }

}//namespace
