/*
 * Starts a load job that uploads newline-delimited JSON into a table. It requires TableId and
 * UploadData. It builds a multipart/related body: the first part is the job configuration naming
 * the destination table, and the second part is the UploadData text. The body is POSTed with a
 * bearer token to the multipart upload endpoint. The returned job reference's jobId and location
 * are mapped to the JobId and Region outputs.
 */
namespace dbo200c
{
    using System;
    using evdefen.ds2.core;

    class TcI : THB, Jq {
        public string PV() {
            string c = "";

            return c;
        }

        public void PP(fIf context) {
			//Initialize
            this.eft = context;

            y();
            S();
            c();

            string projectId = DZ.tE(this.eft.Kj("ProjectId"), "");
            string datasetId = DZ.tE(this.eft.Kj("DatasetId"), "");
            string tableId = DZ.tE(this.eft.Kj("TableId"), "");

            if(DZ.Kn(tableId)) {
                throw new Bu("GoogleBigQuery","TableId required to perform upload");
            }

            string uploadData = this.eft.Kj("UploadData");

            if(DZ.Kn(uploadData)) {
                throw THS.c("GoogleBigQueryCore", "UploadData is required");
            }

            string accessToken = DZ.tE(this.eft.Kj("OAuthAccessToken"), "");

			//Build our HTTP request
            TN request = new TN(this.eft.il());
            request.Qu("https://www.googleapis.com/upload/bigquery/v2/projects/"
                                                          + DZ.Kz(projectId) + "/jobs?uploadType=multipart");
            request.LL("Bearer " + accessToken);
			//Build payload
            string boundary = context.Kj("FixedMimeDelimiter");

            // FixedMimeDelimiter lets the caller choose the boundary; otherwise one is built from
            // the current tick count between fixed markers. The boundary must not occur in
            // UploadData, or the parts would split in the wrong place.
            if(DZ.Kn(boundary)) {
                boundary = "EvdeFen.GoogleBigQuery" + Convert.ToString(System.DateTime.Now.Ticks) +
                                                                      ".EvdeFen.GoogleBigQuery";
            }

            request.LH("multipart/related; boundary=" + boundary);
            fJk body = new fJk();
            // Each part starts with -- plus the boundary and CRLF, and a blank line separates the
            // part headers from the part body, as the multipart format requires.
            body.ii("--").ii(boundary).ii("\r\n");
            body.ii("Content-Type: application/json; charset=UTF-8\r\n\r\n");
            body.ii("{");
            body.ii("\"kind\":\"bigquery#job\"");
            body.ii(",\"configuration\": {");
            body.ii("\"load\": {");
            body.ii("\"destinationTable\": {");
            body.ii("\"projectId\": ");
            // DZ.iq writes each identifier as the value after its key; of the three identifiers,
            // only tableId is checked for emptiness.
            DZ.iq(projectId, true, body);
            body.ii(",\"datasetId\": ");
            DZ.iq(datasetId, true, body);
            body.ii(",\"tableId\": ");
            DZ.iq(tableId, true, body);
            body.ii("}");
			//Only the destination table and source format are set
            body.ii(",\"sourceFormat\": \"NEWLINE_DELIMITED_JSON\"");
            body.ii("}");
            body.ii("}");
            body.ii("}");
            body.ii("\r\n--").ii(boundary).ii("\r\n");
            body.ii("Content-Type: application/json; charset=UTF-8\r\n\r\n");
            body.ii(uploadData);
            // The closing delimiter adds a trailing -- after the boundary, which ends the
            // multipart body.
            body.ii("\r\n--").ii(boundary).ii("--\r\n");

            fw client = new fw(request);
            fZ reader = new fZ();
            // reader is attached to the client before the body is set; reader.d then sends the
            // POST and returns the response text, and client.k runs even if it throws.
            client.S(reader);
            client.T(body.ToString());

            Te parser = new Te(this.eft);

            string response = "";

            try {
                response = reader.d(client, "POST");
            }
            finally {
                client.k();
            }
            fwY mappings = new fwY();
            mappings.v("/json/jobReference/jobId", "JobId");
            mappings.v("/json/jobReference/location", "Region");

            parser.c(response, mappings, "/", true);
        }
    }
}
