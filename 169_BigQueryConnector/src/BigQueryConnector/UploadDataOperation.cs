/*
 * Loads caller-supplied data into a table by POSTing a multipart job request to the BigQuery
 * upload endpoint. The first part is a hand-written load job configuration that names the
 * destination table and sets NEWLINE_DELIMITED_JSON as the source format. The second part is the
 * UploadData text. The job is created under the billing project, which falls back to the data
 * project. The response's job id and location are reported as JobId and Region.
 */
using System;

namespace BigQueryConnector {
    internal class UploadDataOperation : QueryResponseHandler, IBigQueryActivity  {
        public string GetOperationName() {
            string ret = "";

            return ret;
        }

        public void Execute(ConnectionContext query) {
            this.Connection = query;

            this.RequireBillingProject();

            string billingProjectId = StringUtils.BP(this.Connection.qd("BillingProjectId"), "");

            string dataProjectId = StringUtils.BP(this.Connection.qd("DataProjectId"), "");
            string datasetId = StringUtils.BP(this.Connection.qd("DatasetId"), "");
            string tableId = StringUtils.BP(this.Connection.qd("TableId"), "");

            bool useLegacySql = StringUtils.Bv(this.Connection.qd("UseLegacySQL"), true);

            string[] ids = QueryResponseHandler.SplitTableName(dataProjectId, datasetId, tableId, useLegacySql);
            dataProjectId = ids[0];
            datasetId = ids[1];
            tableId = ids[2];

            // This fallback uses the data project after SplitTableName, so it must stay below the
            // split; it runs before the data project is checked.
            if (StringUtils.bJ(billingProjectId)) {
                billingProjectId = dataProjectId;
            }

            if (StringUtils.bJ(dataProjectId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.");
            }

            if (StringUtils.bJ(datasetId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.");
            }

            if (StringUtils.bJ(tableId)) {
                throw new BigQueryException("GoogleBigQuery", @"TableId required to perform upload");
            }

            // User provided upload source
            string gc = this.Connection.qd("UploadData");

            if (StringUtils.bJ(gc)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "UploadData is required");
            }

            // Without FixedMimeDelimiter, the value passed to multipart.A is built from the
            // current DateTime tick count between two fixed markers, so it changes from call to
            // call.
            string ph = query.qd("FixedMimeDelimiter");
            if (StringUtils.bJ(ph)) {
                ph = "EvdeFen.GoogleBigQuery" + System.Convert.ToString(System.DateTime.Now.Ticks) + ".EvdeFen.GoogleBigQuery";
            }

            string hp = "https://bigquery.googleapis.com/upload/bigquery/v2/projects/";
            // For a PrivateEndpointName of ep, DH receives the base URL, ".googleapis.com" and
            // "-ep.p.googleapis.com".
            if (!StringUtils.bJ(((BigQueryConnection)query.qM("connection")).Sn("PrivateEndpointName"))) {
                string endpointName = ((BigQueryConnection)query.qM("connection")).Sn("PrivateEndpointName");
                hp = StringUtils.DH(hp, ".googleapis.com", "-" + endpointName + ".p.googleapis.com");
            }

            // The job is created under the billing project, while the destination table below uses
            // the data project.
            string url = hp + StringUtils.bM(billingProjectId) + @"/jobs?uploadType=multipart";

            MultipartContent multipart = new MultipartContent();
            multipart.A(ph);
            multipart.p("multipart/related");

            WebRequestInfo sr = this.CreateApiRequest(url, null);

            // Metadata: job configuration
            IndentBuilder opt = new IndentBuilder();

            // The JSON is assembled by hand. Its four opening braces (root, configuration, load,
            // destinationTable) are closed in reverse by the four closing ones below, so a new
            // property must go before the matching brace, with its own comma.
            opt.YH("{");
            opt.YH(@"""kind"":""bigquery#job""");

            opt.YH(",");
            opt.YH(@"""configuration"": {");

            opt.YH(@"""load"": {");

            opt.YH(@"""destinationTable"": {");

            opt.YH(@"""projectId"": ");
            // Each id is passed to StringUtils.Di with true, together with opt.
            StringUtils.Di(dataProjectId, true, opt);
            opt.YH(",");
            opt.YH(@"""datasetId"": ");
            StringUtils.Di(datasetId, true, opt);
            opt.YH(",");
            opt.YH(@"""tableId"": ");
            StringUtils.Di(tableId, true, opt);

            opt.YH("}");

            opt.YH(",");
            opt.YH(@"""sourceFormat"": ""NEWLINE_DELIMITED_JSON""");

            opt.YH("}");
            opt.YH("}");

            opt.YH("}");

            // The metadata part comes first and the data part second, each followed by
            // multipart.m(sr), and both are labeled application/json in UTF-8.
            multipart.U(opt.ToString()).X("Content-Type: application/json; charset=UTF-8");
            multipart.m(sr);

            multipart.U(gc).X("Content-Type: application/json; charset=UTF-8");
            multipart.m(sr);

            HttpClientSession htr = new HttpClientSession(sr);
            JobRequestSender hts = new JobRequestSender();
            // Here hts itself is passed to htr.L.
            htr.L(hts);
            JsonResponseParser ldr = new JsonResponseParser(this.Connection);

            string ret = "";

            try {
                ret = hts.r(htr, "POST");
            } finally {
                htr.Z();
            }

            ConnectionProperties nt = new ConnectionProperties();
            nt.h(@"/json/jobReference/jobId", @"JobId");
            nt.h(@"/json/jobReference/location", @"Region");
            // Only the jobReference jobId and location are mapped, with / as the path.
            ldr.f(ret, nt, @"/", true);
        }
    }
}
