/*
 * Tests a connection. After resolving the data source, it opens the first schema the connection
 * lists, and falls back to the cached schema list when the live list is null or empty. With no
 * schemas at all, a URI must be set. Success pushes one row with success set to true.
 */
using System;

namespace XmlDataProvider {
	internal class TestConnectionOperation : XmlProviderOps, ICommand {
		public string GetBody() {
			string body = "";
			return body;
		}
		public void Run(IExecutionContext context) {
			Initialize(context);
			DataSourceHelper.ResolveDataSource(Context, Schema, Delimiter, WildCard);
			string uri = Schema.GetAt("uri", 0);
			try {
				ColumnPathSpec[] schemas = Connection.ListSchemas(Connection.GetCatalog(), Connection.GetSchemaName(), null);
				if (schemas == null || schemas.Length == 0) {
					schemas = Connection.ListCachedSchemas(Connection.GetCatalog(), Connection.GetSchemaName(), null);
				}
				if (schemas != null && schemas.Length > 0) {
					Connection.OpenSchema(schemas[0].GetCatalog(), schemas[0].GetName(), schemas[0].GetPath());
				} else if (StringHelper.IsEmpty(uri)) {
					throw new ProviderException("TestConnection", "URI or DataSource must be set if schemas are not available in " + Connection.GetLocation());
				}
			} catch (Exception ex) {
				throw new ConnectorException(ex);
			}
			Context.SetOutput("success", "true");
			Context.PushRow();
		}
	}
}
