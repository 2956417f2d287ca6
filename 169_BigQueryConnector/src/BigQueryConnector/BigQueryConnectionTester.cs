/*
 * Tests a BigQuery connection before execution. It throws when StringUtils.bJ holds for
 * OAuthAccessToken, sets PerformConnectionTest, then makes one listing call.
 */
namespace BigQueryConnector
{
	internal class BigQueryConnectionTester : BigQueryCommand
	{
		protected internal override void OnBeforeExecute()
		{
			if (StringUtils.bJ(Arguments.qV("OAuthAccessToken")))
			{
				throw new BigQueryException("GoogleBigQueryTestConnection", "You must specify the OAuthAccessToken to connect to Google Big Query.");
			}
			string projectId = Arguments.qV("DataProjectId");
			string datasetId = Arguments.qV("DatasetId");
			// The listing call is tables, datasets or projects, chosen by how DataProjectId and
			// DatasetId fare in the same bJ test.
			Arguments.dV("PerformConnectionTest", "true");
			if (!StringUtils.bJ(projectId) && !StringUtils.bJ(datasetId))
			{
				BigQueryCommand.ListTables(Context, Arguments, projectId, datasetId, true, true);
			}
			else if (!StringUtils.bJ(projectId))
			{
				BigQueryCommand.ListDatasets(Context, Arguments, projectId);
			}
			else
			{
				BigQueryCommand.ListProjects(Context, Arguments);
			}
		}
	}
}
