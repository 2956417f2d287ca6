/*
 * Builds an OperationRequest from a ScanState prepared from the statement and runs it through a
 * PlanRuntime whose ColumnSource names only the ok and n fields. It then returns a ResultStage
 * over a result set that has no key columns and no rows added.
 */
using Microsoft.ReportingServices.QueryDesigners;

namespace App.Records
{
	internal sealed class EmptyResultStage : StatementHandlerBase
	{
		protected internal EmptyResultStage(IConnectionContext other, Session srv, PlanNode selstmt, CommandParameters input) : base(other, srv, selstmt, input) { }

		protected internal override DataReader CreatePlan()
		{
			Materializer = new ScanState(Config, Settings);
			Materializer.tt(Source);
			var request = new OperationRequest(CollectionName, CollectionInfo.Y, Settings.bug) { t = -1, E = Materializer.tc(), Y = Materializer.tz() };
			var columnSource = new ColumnSource(Settings, FieldName.N("ok, n", "ok, n"));
			var runtime = new PlanRuntime(Session, request, columnSource);
			// qE and qn are called in this order, and the runtime is not kept afterwards.
			runtime.qE();
			runtime.qn();
			var resultSet = new ResultSet2(new KeyInfo[0]);
			var result = new ResultStage(resultSet);
			return result;
		}
	}
}
