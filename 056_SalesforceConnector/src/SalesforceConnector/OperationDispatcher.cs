/*
 * Runs a named connector operation chosen by the required operationname attribute. Execute copies
 * the attributes into requestOptions and prepares report post data for salesforceGetCustomReport.
 * It sets auth grant options for the auth and refresh names, then picks the operation and invokes
 * it with requestOptions. Under the AzureAD scheme only the auth, refresh and authorization URL
 * names choose an operation. Other schemes map the name through SalesforceCommand.CreateOperation.
 */
using System;

namespace SalesforceConnector
{
	internal class OperationDispatcher : SalesforceCommand, IOperation
	{
		private String operationName = "";

		public void Execute(IExecutionContext context)
		{
			Initialize(context);
			SafeStringUtil.CopyAttributes(context.GetAttributes(), requestOptions, false);
			operationName = context.GetAttribute("operationname");

			if (SafeStringUtil.IsNullOrEmpty(operationName)) {
				throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", "OperationName", "ExecuteOperation");
			}

			requestOptions.Set("connectionobject", connectionObject);
			resultRows.Clear();

			if (operationName.Equals("salesforceGetCustomReport")) {
				// An explicit reportFilter option is turned into query post data. Otherwise a
				// ReportFilter value found in the target table expression is built into JSON,
				// including the target's columns when allcolumns is set.
				if (!(SafeStringUtil.IsNullOrEmpty(requestOptions.Get("reportFilter")))) {
					requestOptions.Set(
						"customReportPostData",
						BuildReportQuery(requestOptions.Get("reportFilter")));
				} else {
					IQueryTable table = query.GetTarget() != null ? query.GetTarget().GetExpression() : null;
					ColumnListBuilder columns = null;
					if (query.GetTarget() != null && requestOptions.Get("allcolumns") != null) {
						// A failed column lookup is only logged, and the JSON is then built with
						// no column list.
						try {
							columns = MetadataHelper.GetColumns(context, query.GetTarget().GetName());
						} catch (System.Exception ex) {
							metadataCache.Log(
								2,
								"300",
								ex);
						}
					}
					String reportFilter = MetadataHelper.FindFilterValue(table, "ReportFilter");
					if (!(SafeStringUtil.IsNullOrEmpty(reportFilter))) {
						requestOptions.Set(
							"ReportFilter",
							reportFilter);
						requestOptions.Set(
							"customReportPostData",
							BuildReportJson(reportFilter, columns));
					}
				}
			}
			IOperation operation = null;
			if ((OperationModeResolver.Resolve(connection) == AuthScheme.AzureAD)) {
				if ((SafeStringUtil.EqualsIgnoreCase(operationName, "SalesforceAuth")) || (SafeStringUtil.EqualsIgnoreCase(operationName, "SalesforceRefreshSession"))) {
					if (SafeStringUtil.EqualsIgnoreCase(operationName, "SalesforceRefreshSession")) {
						requestOptions.Set(
							"AuthMode",
							"WEB");
						requestOptions.Set(
							"GrantType",
							"REFRESH");
					}
					operation = new AzureAdAuthenticator();
				} else {
					if (SafeStringUtil.EqualsIgnoreCase(operationName, "SalesforceGetUserAuthorizationURL")) {
						operation = new UserAuthorizationOperation();
					}
				}
			} else {
				// The operation name is stored on the connection settings under the key given by
				// the ConstraintType attribute.
				if (connection is ConfigProvider) {
					((ConfigProvider) (connection)).SetValue(context.GetAttribute("ConstraintType"), operationName);
				}
				if (SafeStringUtil.EqualsIgnoreCase(operationName, "SalesforceRefreshSession")) {
					requestOptions.Set(
						"AuthMode",
						"WEB");
					requestOptions.Set(
						"GrantType",
						"REFRESH");
				}
				if (SafeStringUtil.EqualsIgnoreCase(operationName, "salesforceAuth")) {
					// Grant type precedence: a GrantType attribute wins, then PASSWORD when the
					// checked setting is OAuthPassword, then the OAuthGrantType setting, then
					// CODE.
					String defaultGrantType = SafeStringUtil.EqualsIgnoreCase(connection.GetSetting(""), "OAuthPassword") ? "PASSWORD" : SafeStringUtil.Coalesce(
						connection.GetSetting("OAuthGrantType"),
						"CODE");
					String grantType = SafeStringUtil.Coalesce(context.GetAttribute("GrantType"), defaultGrantType);
					requestOptions.Set(
						"GrantType",
						grantType);
				}
				operation = SalesforceCommand.CreateOperation(operationName);
			}
			context.Invoke(
				operation,
				requestOptions);
		}

		public String GetEndpointPath()
		{
			String path = null;

			return path;
		}
	}
}
