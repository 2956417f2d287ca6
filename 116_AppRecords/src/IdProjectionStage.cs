/*
 * Turns the statement into a grouping query over the target named by its first argument. Every
 * field is projected through a wildcard inside a DOCUMENT stage, and _id is matched against the
 * second argument. The query is then planned by a SelectStatementHandler, whose reader is
 * returned.
 */
using Microsoft.ReportingServices.QueryDesigners;

namespace App.Records
{
	internal sealed class IdProjectionStage : StatementHandlerBase
	{
		protected internal IdProjectionStage(IConnectionContext other, Session srv, PlanNode selstmt, CommandParameters input) : base(other, srv, selstmt, input) { }

		protected internal override DataReader CreatePlan()
		{
			var grouping = new GroupingSpec((NullSource)null);
			var first = Source.H().N(0);
			grouping.bh(new ConnectionTarget(first.MY().H("")));
			var items = new ResultSet<IPipelineItem>();
			items.Add(new WildcardField());
			var document = new DocumentStage("DOCUMENT", "DOCUMENT", items);
			var stages = new ResultSet<IRootStage>();
			stages.Add(document);
			grouping.bt(stages);
			var second = Source.H().N(1);
			IMatchStage match = new FieldMatch(new ExpressionItem("_id"), InclusionFlag.Include, second);
			grouping.bq(match);
			// A fresh CommandParameters is passed, not the one this handler was constructed with.
			StatementHandlerBase handler = new SelectStatementHandler(Config, Session, grouping, new CommandParameters());
			DataReader result = handler.CreatePlan();
			return result;
		}
	}
}
