/*
 * Executor that, after running its statement, stores the affected-row count as @affectedrows.
 */
namespace DataProvider {
	internal sealed class UpdateExecutor : QueryExecutorBase {
		protected internal override void ProcessResult(ResultSet result) {
			ProcessAffectedRows(result);
		}
	}
}
