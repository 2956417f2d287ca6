/*
 * Writes one row with the Current, Limit and Type values from the LimitInfo map held in the
 * context. When no map is present yet, it first runs a one-row Account query through
 * ContextHelper.K, then reads LimitInfo again.
 */
using System;


namespace SalesforceConnector
{
	internal class LimitInfoWriter : IOperation
	{

		public void Execute(IExecutionContext executionContext) {
			ConnectorTypeMap<string, string> limitInfo;
			IOptionBag row;
			if (ContextHelper.j(executionContext, "LimitInfo") == null) {
				ContextHelper.K("SELECT Id FROM Account LIMIT 1", (ConfigProvider) executionContext.Ar("connection"));
			}
			limitInfo = (ConnectorTypeMap<string, string>) ContextHelper.j(executionContext, "LimitInfo");
			row = executionContext.IN();
			row.Ge(null);
			row.Ts("Current", limitInfo.U("current"));
			row.Ts("Limit", limitInfo.U("limit"));
			row.Ts("Type", limitInfo.U("type"));
			executionContext.IM();
		}
		public string GetWhereClause() {
			string whereClause = null;
			return whereClause;
		}
	}
}
