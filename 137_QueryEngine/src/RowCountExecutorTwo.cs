/*
 * Dispatches the query result to ReadRowCount, writing only the affected-row count.
 */
namespace QueryEngine {
  internal sealed class RowCountExecutorTwo : QueryExecutorBase {
    protected internal override void Dispatch(DataReader reader) {
      ReadRowCount(reader);
    }
  }
}
