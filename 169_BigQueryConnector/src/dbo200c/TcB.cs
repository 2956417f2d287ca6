/*
 * Performs a streaming insert. It checks that TableId, Request and LoggingBatchId are set, then
 * POSTs the Request text as JSON with a bearer token to the table's insertAll endpoint. The
 * reply's insertErrors are parsed into output rows. When the POST throws Bu, the error body is
 * parsed with this instance passed to the parser through AU. AB, given a context, throws DJ or Bu
 * built from the reason and message of that context's current row.
 */
namespace dbo200c
{
    using System;
    using evdefen.ds2.core;

    class TcB : THB, Jq, TS {
        public string PV() {
            string c = "";

            return c;
        }

        public void PP(fIf context) {
            this.eft = context;

            y();
            S();
            c();

            string projectId = DZ.tE(this.eft.Kj("ProjectId"), "");
            string datasetId = DZ.tE(this.eft.Kj("DatasetId"), "");
            string tableId = DZ.tE(this.eft.Kj("TableId"), "");
            string requestData = context.Kj("Request");
            string batchId = context.Kj("LoggingBatchId");

            if(DZ.Kn(tableId)) {
                throw new Bu("GoogleBigQuery","TableId required to perform streaming insert");
            }

            if(DZ.Kn(requestData)) {
                throw new Bu("GoogleBigQuery","Request data required to perform streaming insert");
            }

            if(DZ.Kn(batchId)) {
                throw new Bu("GoogleBigQuery","Logging ID required to perform streaming insert");
            }

            string accessToken = DZ.tE(this.eft.Kj("OAuthAccessToken"), "");
            string response = "";

            Te parser = new Te(this.eft);

            TN request = new TN(this.eft.il());
            request.LY(batchId);
            string url = "https://www.googleapis.com/bigquery/v2/projects/" + DZ.Kz(projectId)
                                                          + "/datasets/" + DZ.Kz(datasetId) + "/tables/"
                                                          + DZ.Kz(tableId) + "/insertAll";
            request.Qu(url);
            request.LL("Bearer " + accessToken);
            request.LH("application/json");
            fw client = new fw(request);
            fZ reader = new fZ();
            fwY mappings = new fwY();

            try {
                // The body is set before reader.d sends the POST; client.k in finally releases the
                // client on both success and failure.
                client.T(requestData);
                response = reader.d(client, "POST");
            }
            catch (Bu) {
                // The error body's message and first errors reason are mapped to message and
                // reason, the same field names AB reads.
                string errorBody = reader.r();
                parser.AU(this);
                mappings.v("/json/error/message", "message");
                mappings.v("/json/error/errors[0]/reason", "reason");
                parser.Al(mappings);
                parser.c(errorBody, mappings, "/json/error", true);
            }
            finally {
                client.k();
            }

            // Execution continues after a caught error with response still empty; these paths are
            // added to the same mappings object, which may already hold the error entries.
            mappings.v("/json/insertErrors/index", "index");
            mappings.v("/json/insertErrors/errors/reason", "reason");
            mappings.v("/json/insertErrors/errors/location", "region");
            mappings.v("/json/insertErrors/errors/message", "message");

            parser.Al(mappings);
            parser.c(response, null, "/json/insertErrors", true);
        }

        public void AB(fIf context) {
            fvP row = context.iO();

            String reason = row.Kf("reason");
            String message = row.Kf("message");

            // rateLimitExceeded is the only reason raised as DJ; every other reason becomes Bu
            // carrying the same message.
            if(reason.Equals("rateLimitExceeded")) {
                throw new DJ("BigQuery", message);
            }

            throw new Bu("BigQuery", message);
        }

		// Defer top level errors -- handled internally
        public void AD(Nkw<fvP> errors) {
        }
    }
}
