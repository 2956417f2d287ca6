/*
 * Creates a BigQuery table. It resolves the project, dataset and table ids through SplitTableName
 * and checks them along with the column inputs. It then builds the table resource JSON with
 * JsonRequestWriter and POSTs it to the dataset's tables collection. Column definitions come from
 * the ColumnName, ColumnType, ColumnSize, ColumnPrecision and ColumnScale inputs, which are read
 * at the same index for each column. When the POST fails, a 409 is tolerated if IfNotExists is
 * set, and a 403 body is parsed for its message and reason before the exception is rethrown.
 * Success is recorded on the connection context as Success set to True.
 */
using System;

namespace BigQueryConnector {
	internal class CreateTableOperation : QueryResponseHandler, IBigQueryActivity, IDocumentHandler  {
		public string GetOperationName() {
			string ret = "";

			return ret;
		}

		public void Execute(ConnectionContext query) {
			// Connection must be set first, because every qd lookup below reads through it and the
			// JsonResponseParser is built from it.
			this.Connection = query;
            string dataProjectId = StringUtils.BP(this.Connection.qd("DataProjectId"), "");
            string datasetId = StringUtils.BP(this.Connection.qd("DatasetId"), "");
            string tableId = StringUtils.BP(this.Connection.qd("TableId"), "");
            bool useLegacySql = StringUtils.Bv(this.Connection.qd("UseLegacySQL"), true);

			// SplitTableName gets all three raw ids and the SQL mode, and its three results
			// replace the raw values outright, so the checks below see only the split results.
			string[] ids = QueryResponseHandler.SplitTableName(dataProjectId, datasetId, tableId, useLegacySql);
			dataProjectId = ids[0];
			datasetId = ids[1];
			tableId = ids[2];

            string t = this.Connection.qd("ExpirationTime");
            bool rs = StringUtils.Bv(query.qd("IfNotExists"), false);

            // The checks run in the order project, dataset, table, and the first failure throws
            // before any request object is created.
            if (StringUtils.bJ(dataProjectId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.");
            }

            if (StringUtils.bJ(datasetId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.");
            }

            if (StringUtils.bJ(tableId)) {
                throw new BigQueryException("GoogleBigQuery", @"TableId required to perform streaming insert");
            }

            // The qB values for ColumnName and ColumnType must be equal and non-zero, because the
            // loop below reads index r of each list with Bx.
            int columns = query.qB("ColumnName");
            int colTypes = query.qB("ColumnType");

            if (columns != colTypes) {
                throw new BigQueryException("GoogleBigQuery", @"Must have the same number of column names and types");
            }

            if (columns == 0) {
                throw new BigQueryException("GoogleBigQuery", @"New table must have at least one column");
            }

            if (StringUtils.bJ(tableId)) {
                throw new BigQueryException("GoogleBigQuery", @"TableId required to create a table");
            }
            JsonRequestWriter opt = new JsonRequestWriter();

            // WriteEnd closes only tableReference and leaves the root object open, so
            // expirationTime and schema become root properties.
            opt.WriteStartObject().
                WriteProperty("kind").WriteString("bigquery#table").
                WriteProperty("tableReference").
                    WriteStartObject().
                        WriteProperty("projectId").WriteString(dataProjectId).
                        WriteProperty("datasetId").WriteString(datasetId).
                        WriteProperty("tableId").WriteString(tableId).
                WriteEnd();

            // expirationTime is written as the raw ExpirationTime string, and only when bJ does
            // not hold for it.
            if (!StringUtils.bJ(t)) {
                opt.WriteProperty("expirationTime").WriteString(t);
            }

            // The schema object and the fields array stay open here, and CloseOpenScopes after the
            // loop closes the array, schema and root together, so schema must remain the last root
            // property.
            opt.WriteProperty("schema").WriteStartObject().
                WriteProperty("fields").WriteStartArray();

            // Entries
            for (int r = 0; r < columns; r++) { 
                string cn = query.Bx("ColumnName", r);
                string ct = query.Bx("ColumnType", r);
                string cs = query.Bx("ColumnSize", r);
                string cp = query.Bx("ColumnPrecision", r);
                string cc = query.Bx("ColumnScale", r);

                // For a type such as RANGE<DATE>, m gets ct, 6 and 10 (the index after "<" and the
                // index of ">"), the result is kept in rt, and the field type itself is written as
                // just RANGE.
                bool range = StringUtils.DQ(ct, "RANGE", false);
                string rt = "";
                if (range) {
                    rt = StringHelper.m(ct, ct.IndexOf("<") + 1, ct.IndexOf(">"));
                    ct = "RANGE";
                }

                opt.WriteStartObject().
                    WriteProperty("name").WriteString(cn).
                    WriteProperty("type").WriteString(ct);

                // rangeElementType is a nested object holding the element type, and it is closed
                // before the optional size properties are written.
                if (range) {
                    opt.WriteProperty("rangeElementType").
                        WriteStartObject().
                            WriteProperty("type").WriteString(rt).
                    WriteEnd();
                }

                // maxLength, precision and scale are each written as strings, and only for columns
                // where bJ does not hold for the value.
                if (!StringUtils.bJ(cs)) {
                    opt.WriteProperty("maxLength").WriteString(cs);
                }

                if (!StringUtils.bJ(cp)) {
                    opt.WriteProperty("precision").WriteString(cp);
                }

                if (!StringUtils.bJ(cc)) {
                    opt.WriteProperty("scale").WriteString(cc);
                }

                // Closes this column's field object, so the next column starts as a sibling in the
                // fields array.
                opt.WriteEnd();
            }

			opt.CloseOpenScopes();

            // Each path segment goes through bM before joining, and the POST targets the dataset's
            // tables collection.
            string url = StringUtils.bM(dataProjectId) + "/datasets/" + StringUtils.bM(datasetId) + "/tables";

            WebRequestInfo sr = this.CreateApiRequest(url, "application/json");
            HttpClientSession htr = new HttpClientSession(sr);
            JobRequestSender hts = new JobRequestSender();
            JsonResponseParser ldr = new JsonResponseParser(this.Connection);

            // The serialized table JSON is passed to htr.X before the request is sent.
            htr.X(opt.ToString());

			htr.L(new NoOpJsonListener());
            try {
                hts.r(htr, "POST");
            } catch(System.Exception) {
                if (htr.jP() != 409 || !rs) {
			        // For 403, the body saved by hts is parsed with message and reason mapped from
			        // /json/error, and then the original exception is rethrown.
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
                // Runs on every path, including the swallowed 409 and both rethrows.
                htr.Z();
            }

            // Reached only after a successful POST or a tolerated 409.
            this.Connection.BZ("Success", "True");
            this.Connection.YF();
		}

        /// <summary>
        /// Always throws: BigQueryRateLimitException when the reason is rateLimitExceeded, and
        /// BigQueryException otherwise, both carrying the parsed message.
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
