/*
 * Fetches one routine's definition with a GET to projects/datasets/routines. It resolves
 * DataProjectId, DatasetId and RoutineId through SplitTableName, so a qualified RoutineId such as
 * "p.d.r" can supply all three, and each part is required. The response's /json/arguments entries
 * are parsed as rows with an empty mapping set.
 */
using System;

namespace BigQueryConnector {

	internal class GetRoutineSchemaJob : QueryResponseHandler, IBigQueryActivity {
		public string GetDescription() {
			String description = "";
			return description;
		}

		public void Execute(ConnectionContext context) {
			Connection = context;
			this.RequireAccessToken();
			String projectId = StringUtils.BP(Connection.qd("DataProjectId"), "");
			String datasetId = StringUtils.BP(Connection.qd("DatasetId"), "");
			String routineId = StringUtils.BP(Connection.qd("RoutineId"), "");
			bool useLegacySql = StringUtils.Bv(Connection.qd("UseLegacySQL"), true);
			String[] names = QueryResponseHandler.SplitTableName(projectId, datasetId, routineId, useLegacySql);
			projectId = names[0];
			datasetId = names[1];
			routineId = names[2];
			bool flag = !StringUtils.bJ(projectId);
			if (!flag) {
				throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.", new Object[0]);
			}

			flag = !StringUtils.bJ(datasetId);
			if (!flag) {
				throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.", new Object[0]);
			}

			flag = !StringUtils.bJ(routineId);
			if (!flag) {
				throw new BigQueryException("GoogleBigQuery", "RoutineId required to get procedure schema");
			}

			// Each ID goes through StringUtils.bM separately, and the literal separators are added
			// unchanged, so a "/" inside an ID is not read as a path separator.
			String[] parts = new String[5];
			parts[0] = StringUtils.bM(projectId);
			parts[1] = "/datasets/";
			parts[2] = StringUtils.bM(datasetId);
			parts[3] = "/routines/";
			parts[4] = StringUtils.bM(routineId);
			String path = string.Concat(parts);
			WebRequestInfo httpRequest = CreateApiRequest(path, null);
			HttpClientSession call = new HttpClientSession(httpRequest);
			JobRequestSender sender = new JobRequestSender();
			String response = null;

			// The session is closed even if the GET throws, and parsing happens only after a
			// response was received.
			try {
				response = sender.r(call, "GET");
			} finally {
				call.Z();
			}

			JsonResponseParser parser = new JsonResponseParser(Connection);
			ConnectionProperties mappings = new ConnectionProperties();
			parser.f(response, mappings, "/json/arguments", true);
		}
	}
}
