/*
 * Rewrites the statement as a FormatSpec built from its first three arguments, then delegates
 * planning to a ScanStatementHandler and returns that handler's reader.
 */
using Microsoft.ReportingServices.QueryDesigners;

namespace App.Records
{
	internal sealed class FormatStage : StatementHandlerBase
	{
		protected internal FormatStage(IConnectionContext other, Session srv, PlanNode selstmt, CommandParameters input) : base(other, srv, selstmt, input) { }

		protected internal override DataReader CreatePlan()
		{
			var list = new ItemList<string>();
			var first = Source.H().N(0);
			list.Add(first.MY().H(""));
			var second = Source.H().N(1);
			var third = Source.H().N(2);
			// The first argument goes into a one-item list, while the second and third are passed
			// as separate values.
			var spec = new FormatSpec(list, second.MY().H("{}"), third.MY().H("{}"));
			StatementHandlerBase handler = new ScanStatementHandler(Config, Session, spec);
			DataReader result = handler.CreatePlan();
			return result;
		}
	}
}
