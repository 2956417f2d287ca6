/*
 * Lists the routines of one dataset with a GET request. RequireDataProjectId and RequireDatasetId
 * run before any value is read. The optional pageToken and filter are appended only when
 * non-empty. The list-level fields map to List_* outputs, and each /json/routines entry becomes a
 * row.
 */
using System;

namespace BigQueryConnector {

	internal class ListRoutinesJob : QueryResponseHandler, IBigQueryActivity {
		public string GetDescription() {
			String description = "";
			return description;
		}

		public void Execute(ConnectionContext context) {
			Connection = context;
			RequireDataProjectId();
			RequireDatasetId();
			String projectId = StringUtils.BP(Connection.qd("DataProjectId"), "");
			String datasetId = StringUtils.BP(Connection.qd("DatasetId"), "");
			String pageToken = StringUtils.BP(Connection.qd("pageToken"), "");
			String maxResults = StringUtils.BP(Connection.qd("maxResults"), "1000");
			String filter = Connection.qd("filter");
			// With project p, dataset d and the default page size, the path is
			// "p/datasets/d/routines?maxResults=1000". The optional parameters are then appended
			// with &.
			IndentBuilder url = new IndentBuilder().YH(StringUtils.bM(projectId)).YH("/datasets/").YH(StringUtils.bM(datasetId)).YH("/routines?maxResults=").YH(StringUtils.bM(maxResults));
			bool flag = StringUtils.bJ(pageToken);
			if (!flag) {
				url.YH("&pageToken=").YH(StringUtils.bM(pageToken));
			}

			flag = StringUtils.bJ(filter);
			if (!flag) {
				url.YH("&filter=").YH(StringUtils.bM(filter));
			}

			WebRequestInfo httpRequest = CreateApiRequest(url.ToString(), null);
			HttpClientSession call = new HttpClientSession(httpRequest);
			JobRequestSender sender = new JobRequestSender();
			String response = null;

			try {
				response = sender.r(call, "GET");
			} finally {
				call.Z();
			}

			JsonResponseParser parser = new JsonResponseParser(Connection);
			ConnectionProperties mappings = new ConnectionProperties();
			mappings.h("/json/kind", "List_Kind");
			mappings.h("/json/etag", "List_Etag");
			mappings.h("/json/nextPageToken", "List_NextPageToken");
			mappings.h("/json/totalItems", "List_TotalItems");
			parser.f(response, mappings, "/json/routines", true);
		}
	}
}
