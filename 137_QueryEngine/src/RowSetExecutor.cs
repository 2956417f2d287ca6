/*
 * Dispatches the query result to ReadRows, streaming every row into the document.
 */
namespace QueryEngine {
  internal sealed class RowSetExecutor : QueryExecutorBase {
    protected internal override void Dispatch(DataReader reader) {
      ReadRows(reader);
    }
  }
}
