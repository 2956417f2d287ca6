/*
 * Deletes one BigQuery table by sending DELETE to its project, dataset and table path, after
 * resolving the ids through SplitTableName and checking each one. A failure where htr.jP() gives
 * 404 is ignored when FailIfNotFound is false. Other failures are rethrown, and a 403 body is
 * first parsed for its message and reason. Success is recorded on the connection context, and
 * HandleFailure turns a parsed error into a rate-limit or general exception.
 */
using System;

namespace BigQueryConnector {
	internal class DeleteTableOperation : QueryResponseHandler, IBigQueryActivity, IDocumentHandler  {
		public string GetOperationName() {
			string ret = "";

			return ret;
		}

		public void Execute(ConnectionContext query) {
			this.Connection = query;
            string dataProjectId = StringUtils.BP(this.Connection.qd("DataProjectId"), "");
            string datasetId = StringUtils.BP(this.Connection.qd("DatasetId"), "");
			string tableId = StringUtils.BP(this.Connection.qd("TableId"), "");

			bool failIfNotFound = StringUtils.Bv(this.Connection.qd("FailIfNotFound"), true);
			bool useLegacySql = StringUtils.Bv(this.Connection.qd("UseLegacySQL"), true);

			// Project and dataset go through BP with the given value first and the split result
			// second, while the table id is always taken from the split.
			string[] ids = QueryResponseHandler.SplitTableName(dataProjectId, datasetId, tableId, useLegacySql);
			dataProjectId = StringUtils.BP(dataProjectId, ids[0]);
			datasetId = StringUtils.BP(datasetId, ids[1]);
			tableId = ids[2];

            if (StringUtils.bJ(dataProjectId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.");
            }

            if (StringUtils.bJ(datasetId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.");
            }

			if (StringUtils.bJ(tableId)) {
                throw new BigQueryException("GoogleBigQuery", @"TableId required to delete table");
			}

			// The path names the table itself, and CreateApiRequest gets null in place of a
			// content type string.
			string url = StringUtils.bM(dataProjectId) + @"/datasets/" + StringUtils.bM(datasetId) + "/tables/" + StringUtils.bM(tableId);

            WebRequestInfo sr = this.CreateApiRequest(url, null);
            HttpClientSession htr = new HttpClientSession(sr);
            JobRequestSender hts = new JobRequestSender();
            JsonResponseParser ldr = new JsonResponseParser(this.Connection);

			htr.L(new NoOpJsonListener());
            try {
                hts.r(htr, "DELETE");
            } catch(BigQueryException) {
			    // With FailIfNotFound false, a 404 is swallowed and the method still records
			    // success, so deleting a missing table does not fail.
			    if (htr.jP() != 404 || failIfNotFound) {
				    if (htr.jP() == 403) {
					    // But still could be a rate limit error. So examine the 403 error, and if so, return a different body.
					    string errorBody = hts.t();
					    ldr.y(this);

					    ConnectionProperties nt = new ConnectionProperties();
					    nt.h(@"/json/error/message", @"message");
					    nt.h(@"/json/error/errors[0]/reason", @"reason");

					    ldr.t(nt);
					    ldr.f(errorBody, nt, @"/json/error", true);

					    throw;
				    }

				    throw;
			    }
			} finally {
				// Runs on every path, including the swallowed 404.
				htr.Z();
			}

            this.Connection.BZ("success", "true");
            this.Connection.YF();
		}

        /// <summary>
        /// Always throws, and picks the rate-limit exception only when the reason equals
        /// rateLimitExceeded.
        /// </summary>
        public void HandleFailure(ConnectionContext node) {
            ConfigRecord err = node.Yu();
            string qvr = err.qV("reason");
            string qvd = err.qV("message");

            if (qvr.Equals("rateLimitExceeded")) {
                throw new BigQueryRateLimitException("BigQuery", qvd);
            }

            throw new BigQueryException("BigQuery", qvd);
        }

        public void HandleResponse(ConditionBatch<ConfigRecord> dest) {

        }
	}
}
