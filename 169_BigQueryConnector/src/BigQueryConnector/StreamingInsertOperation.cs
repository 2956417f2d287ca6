/*
 * Sends a caller-built JSON body to a table's insertAll endpoint, passes the LoggingBatchId input
 * to sr.dY, and reports any per-row insertErrors from the response. Project, dataset and table
 * come from SplitTableName, and the Request and LoggingBatchId inputs are also checked. When the
 * POST fails, the error body is parsed with message and reason mappings. The error field, which
 * HandleFailure may replace, is what finally gets thrown.
 */
using System;

namespace BigQueryConnector {
	internal class StreamingInsertOperation : QueryResponseHandler, IBigQueryActivity, IDocumentHandler  {
        /// <summary>
        /// Exception to throw after a failed POST; it is set in the catch block and may be replaced
        /// by HandleFailure while the error body is parsed.
        /// </summary>
        BigQueryException error;

		public string GetOperationName() {
			string ret = "";

			return ret;
		}

		public void Execute(ConnectionContext query) {
			this.Connection = query;
            string dataProjectId = StringUtils.BP(this.Connection.qd("DataProjectId"), "");
			string datasetId = StringUtils.BP(this.Connection.qd("DatasetId"), "");
            string tableId = StringUtils.BP(this.Connection.qd("TableId"), "");

            // Request is sent as the body unchanged; this class neither builds nor inspects its
            // JSON.
            string data = query.qd("Request");
            string insertId = query.qd("LoggingBatchId");
            bool useLegacySql = StringUtils.Bv(this.Connection.qd("UseLegacySQL"), true);

			string[] ids = QueryResponseHandler.SplitTableName(dataProjectId, datasetId, tableId, useLegacySql);
			dataProjectId = ids[0];
			datasetId = ids[1];
			tableId = ids[2];

            if (StringUtils.bJ(dataProjectId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.");
            }

            if (StringUtils.bJ(datasetId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.");
            }

            if (StringUtils.bJ(tableId)) {
                throw new BigQueryException("GoogleBigQuery", @"TableId required to perform streaming insert");
            }

            if (StringUtils.bJ(data)) {
                throw new BigQueryException("GoogleBigQuery", @"Request data required to perform streaming insert");
            }

            if (StringUtils.bJ(insertId)) {
                throw new BigQueryException("GoogleBigQuery", @"Logging ID required to perform streaming insert");
            }

            string response = "";
            JsonResponseParser ldr = new JsonResponseParser(this.Connection);

            string url = StringUtils.bM(dataProjectId) + "/datasets/" + StringUtils.bM(datasetId) + "/tables/" + StringUtils.bM(tableId) + "/insertAll";

            WebRequestInfo sr = this.CreateApiRequest(url, "application/json");
            sr.dY(insertId);
            HttpClientSession htr = new HttpClientSession(sr);
            JobRequestSender hts = new JobRequestSender();
            // nt serves both paths, and it gets the insertErrors mappings only on success, because
            // the catch block always throws.
            ConnectionProperties nt = new ConnectionProperties();

            try {
                htr.X(data);
                response = hts.r(htr, "POST");
            } catch(BigQueryException ex) {
                // Stored in the field before parsing, so HandleFailure can keep it as the inner
                // exception of its replacement.
                this.error = ex;
                string errorBody = hts.t();
                ldr.y(this);

                nt.h(@"/json/error/message", @"message");
                nt.h(@"/json/error/errors[0]/reason", @"reason");

                ldr.t(nt);

                // Parsing failures are ignored, so the POST's exception, or HandleFailure's
                // replacement, is still thrown.
                try {
                    ldr.f(errorBody, nt, @"/json/error", true);
                    // We still want to report the output if this failed
                } catch(System.Exception) {
                }

                // Throws the field rather than ex, so any replacement made by HandleFailure during
                // parsing is what the caller sees.
                throw this.error;
            } finally {
                htr.Z();
            }

            nt.h(@"/json/insertErrors/index", @"index");
            nt.h(@"/json/insertErrors/errors/reason", @"reason");
            nt.h(@"/json/insertErrors/errors/location", @"region");
            nt.h(@"/json/insertErrors/errors/message", @"message");

            ldr.t(nt);
            // nt goes only to ldr.t here, and null is passed in its place together with
            // /json/insertErrors as the path.
            ldr.f(response, null, @"/json/insertErrors", true);
		}

        /// <summary>
        /// Unlike the other operations, this never throws; it only replaces error, wrapping the
        /// earlier one as the inner exception except for rate limits.
        /// </summary>
        public void HandleFailure(ConnectionContext node) {
            ConfigRecord err = node.Yu();
            string qvr = err.qV("reason");
            string qvd = err.qV("message");

            if (qvr.Equals("rateLimitExceeded")) {
                error = new BigQueryRateLimitException("BigQuery", qvd);
            } else {
                error = new BigQueryException("BigQuery", qvd, error);
            }
        }

        public void HandleResponse(ConditionBatch<ConfigRecord> dest) {

        }
	}
}
