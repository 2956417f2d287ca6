/*
 * Lists the projects visible to the connection with one GET request. maxResults defaults to
 * "1000", and pageToken is appended only when it is non-empty, so callers page through the results
 * by feeding List_NextPageToken back in. The kind, etag, nextPageToken and totalItems values map
 * to List_* outputs, and each /json/projects entry becomes a row.
 */
using System;

namespace BigQueryConnector {

	internal class ListProjectsJob : QueryResponseHandler, IBigQueryActivity {
		public string GetDescription() {
			String description = "";
			return description;
		}

		public void Execute(ConnectionContext context) {
			Connection = context;
			String pageToken = StringUtils.BP(Connection.qd("pageToken"), "");
			String maxResults = StringUtils.BP(Connection.qd("maxResults"), "1000");
			// The path begins with the query string directly, so the request goes to the projects
			// list root; for example maxResults 50 with token "t" gives
			// "?maxResults=50&pageToken=t".
			IndentBuilder url = new IndentBuilder().YH("?maxResults=").YH(StringUtils.bM(maxResults));
			bool noPageToken = StringUtils.bJ(pageToken);
			if (!noPageToken) {
				url.YH("&pageToken=").YH(StringUtils.bM(pageToken));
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
			parser.f(response, mappings, "/json/projects", true);
		}
	}
}
