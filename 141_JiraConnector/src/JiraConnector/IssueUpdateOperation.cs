/*
 * Builds an update request with a body built from the builder's rows: Sprints and Workflows are
 * sent as POST and other tables as PUT. CollectItem keeps each input row.
 */
namespace JiraConnector
{
	internal class IssueUpdateOperation : UpdateOperationBase
	{
		public override void ConfigureUpdate()
		{
			e.t();
			Q = X + e.p();
			k = (ConnectionStringParser.tp(new string[]
			{
				"Sprints",
				"Workflows"
			}, v) ? "post" : "put");
			dhg.Iz("postdata", BuildRequestBody(((JqlSearchBuilder)(object)e).Rows, v, true, o));
			n = true;
		}
		public override void CollectItem(ResultRow d)
		{
			dhi.Add(d);
		}
	}
}
