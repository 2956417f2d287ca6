/*
 * Executor whose result step copies every returned row into the request output.
 */
namespace DataProvider {
	internal sealed class SelectExecutor : QueryExecutorBase {
		protected internal override void ProcessResult(ResultSet result) {
			ProcessResultSet(result);
		}
	}
}
