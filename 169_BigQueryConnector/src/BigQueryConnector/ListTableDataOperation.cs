/*
 * Reads the rows of one table from its /data endpoint, with optional maxResults, pageToken,
 * startIndex and prettyPrint query parameters. The ids are resolved through SplitTableName and
 * checked first. The instance passes itself to htr.L and to Initialize, and no response string is
 * kept, so any output comes from this handler during htr.e(). An error held in PendingError is
 * thrown only after Finish.
 */
namespace BigQueryConnector {
	internal class ListTableDataOperation : QueryResponseHandler, IBigQueryActivity  {
		public string GetOperationName() {
			string ret = "";

			return ret;
		}

		public void Execute(ConnectionContext query) {
			this.Connection = query;
            string dataProjectId = StringUtils.BP(this.Connection.qd("DataProjectId"), "");
            string datasetId = StringUtils.BP(this.Connection.qd("DatasetId"), "");
            string tableId = StringUtils.BP(this.Connection.qd("TableId"), "");
            string pageToken = StringUtils.BP(this.Connection.qd("pageToken"), "");
            string maxResults = StringUtils.BP(this.Connection.qd("MaxResults"), "");
            string startIndex = StringUtils.BP(this.Connection.qd("StartIndex"), "");
            string prettyPrint = StringUtils.BP(this.Connection.qd("prettyPrint"), "");
            bool useLegacySql = StringUtils.Bv(this.Connection.qd("UseLegacySQL"), true);

			string[] ids = QueryResponseHandler.SplitTableName(dataProjectId, datasetId, tableId, useLegacySql);
			dataProjectId = ids[0];
			datasetId = ids[1];
			tableId = ids[2];

            if (StringUtils.bJ(dataProjectId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine ProjectId for the operation. Please see the documentation for the ProjectId property.");
            }

            if (StringUtils.bJ(datasetId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.");
            }

            if (StringUtils.bJ(tableId)) {
                throw new BigQueryException("GoogleBigQuery", @"TableId required to list table data");
            }

            IndentBuilder url = new IndentBuilder().
                YH(StringUtils.bM(dataProjectId)).YH(@"/datasets/").YH(StringUtils.bM(datasetId)).YH(@"/tables/").YH(StringUtils.bM(tableId)).YH(@"/data");

            // LoadKeyColumns runs before the paging flags and the request are set up.
            this.LoadKeyColumns();

			// When a pageToken is given, ColumnMetadataEnabled is turned off for that page.
			if (!StringUtils.bJ(pageToken)) {
				this.ColumnMetadataEnabled = false;
			}

			// more picks the separator: the first parameter appended gets ? and each later one
			// gets &. For example, with maxResults and startIndex set, the URL ends
			// /data?maxResults=…&startIndex=….
			bool more = false;

            if (!StringUtils.bJ(maxResults)) {
                url.YH(more ? @"&" : @"?").YH(@"maxResults=").YH(StringUtils.bM(maxResults));
                more = true;
            }

			if (!StringUtils.bJ(pageToken)) {
				url.YH(more ? @"&" : @"?").YH(@"pageToken=").YH(StringUtils.bM(pageToken));
				more = true;
			}

			if (!StringUtils.bJ(startIndex)) {
				url.YH(more ? @"&" : @"?").YH(@"startIndex=").YH(StringUtils.bM(startIndex));
				more = true;
			}

			if (!StringUtils.bJ(prettyPrint)) {
				url.YH(more ? @"&" : @"?").YH(@"prettyPrint=").YH(StringUtils.bM(prettyPrint));
				more = true;
			}

			WebRequestInfo sr = this.CreateApiRequest(url.ToString(), null);
			HttpClientSession htr = new HttpClientSession(sr);

			htr.L(this);

			this.Initialize(this, false, false);

			// PendingError is checked after Finish but still inside the try, so htr.Z runs whether
			// or not it is thrown.
			try {
				htr.e();
				this.Finish();
				if (this.PendingError != null) {
					throw this.PendingError;
				}
			} finally {
				htr.Z();
			}
		}
	}
}
