/*
 * Lists the tables of one dataset with a GET on its tables collection. The JSON is parsed into
 * list-level outputs plus one entry per element under /json/tables. Paging is driven by the
 * maxResults and pageToken inputs, and the next page token is reported as List_NextPageToken.
 */
namespace BigQueryConnector {
	internal class ListTablesOperation : QueryResponseHandler, IBigQueryActivity  {
		public string GetOperationName() {
			string ret = "";

			return ret;
		}

		public void Execute(ConnectionContext query) {
			this.Connection = query;
            // Both Require calls run before any input value is read.
            RequireDataProjectId();
            RequireDatasetId();

			string dataProjectId = StringUtils.BP(this.Connection.qd("DataProjectId"), "");
            string datasetId = StringUtils.BP(this.Connection.qd("DatasetId"), "");
            string pageToken = StringUtils.BP(this.Connection.qd("pageToken"), "");
            string maxResults = StringUtils.BP(this.Connection.qd("maxResults"), "1000");

			// maxResults, which is given "1000" as BP's second argument, always starts the query
			// string, so pageToken is joined with &.
			IndentBuilder url = new IndentBuilder().YH(StringUtils.bM(dataProjectId)).YH(@"/datasets/").YH(StringUtils.bM(datasetId)).
                YH(@"/tables?maxResults=").YH(StringUtils.bM(maxResults));

			if (!StringUtils.bJ(pageToken)) {
				url.YH("&pageToken=").YH(StringUtils.bM(pageToken));
			}

            WebRequestInfo sr = this.CreateApiRequest(url.ToString(), null);
            HttpClientSession htr = new HttpClientSession(sr);
            JobRequestSender hts = new JobRequestSender();
            string ret = null;

            try {
                ret = hts.r(htr, "GET");
            } finally {
                htr.Z();
            }

            JsonResponseParser ldr = new JsonResponseParser(this.Connection);

            ConnectionProperties nt = new ConnectionProperties();
			nt.h(@"/json/kind", @"List_Kind");
			nt.h(@"/json/etag", @"List_Etag");
			nt.h(@"/json/nextPageToken", @"List_NextPageToken");
			nt.h(@"/json/totalItems", @"List_TotalItems");
            ldr.f(ret, nt, "/json/tables", true);
		}
	}
}
