/*
 * Fetches one table's resource with a GET using the basic view. It then hands the JSON to
 * JsonResponseParser to produce table-level outputs plus repeated output for schema fields and
 * foreign keys. The ids are resolved through SplitTableName and checked before the request is
 * built. The session is closed before parsing, because parsing works only on the returned string.
 */
namespace BigQueryConnector {
	internal class GetTableSchemaOperation : QueryResponseHandler, IBigQueryActivity  {
		public string GetOperationName() {
			string ret = "";

			return ret;
		}

		public void Execute(ConnectionContext query) {
			this.Connection = query;
            string dataProjectId = StringUtils.BP(this.Connection.qd("DataProjectId"), "");
            string datasetId = StringUtils.BP(this.Connection.qd("DatasetId"), "");
			string tableId = StringUtils.BP(this.Connection.qd("TableId"), "");
			bool useLegacySql = StringUtils.Bv(this.Connection.qd("UseLegacySQL"), true);

			string[] ids = QueryResponseHandler.SplitTableName(dataProjectId, datasetId, tableId, useLegacySql);
			dataProjectId = ids[0];
			datasetId = ids[1];
			tableId = ids[2];

            if (StringUtils.bJ(dataProjectId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.");
            }

            if (StringUtils.bJ(datasetId)) {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.");
            }

			if (StringUtils.bJ(tableId)) {
                throw new BigQueryException("GoogleBigQuery", @"TableId required to get table schema");
			}

            string ret = "";
            string url = StringUtils.bM(dataProjectId) + @"/datasets/" + StringUtils.bM(datasetId) + "/tables/" + StringUtils.bM(tableId) + "?view=basic";

            WebRequestInfo sr = this.CreateApiRequest(url, null);
            HttpClientSession htr = new HttpClientSession(sr);
            JobRequestSender hts = new JobRequestSender();

            // Errors from the GET propagate unchanged after htr.Z runs, and no error body is
            // parsed here.
            try {
                ret = hts.r(htr, "GET");
            } finally {
                htr.Z();
            }

            JsonResponseParser ldr = new JsonResponseParser(this.Connection);
            // nt collects table-level pairs of JSON path and output name, such as /json/kind with
            // Table_Kind and the partitioning and primary key paths.
            ConnectionProperties nt = new ConnectionProperties();
			nt.h(@"/json/kind", @"Table_Kind");
			nt.h(@"/json/etag", @"Table_Etag");
			nt.h(@"/json/type", @"Table_Type");
			nt.h(@"/json/description", @"TableDescription");

			nt.h(@"/json/view/useLegacySql", @"Table_IsLegacyView");

			nt.h(@"/json/requirePartitionFilter", @"FilterRequired");

			nt.h(@"/json/timePartitioning/field", @"TimePartitionField");
			nt.h(@"/json/timePartitioning/type", @"TimePartitionType");

			nt.h(@"/json/rangePartitioning/field", @"RangePartitionField");
			nt.h(@"/json/rangePartitioning/range/start", @"RangePartitionStart");
			nt.h(@"/json/rangePartitioning/range/end", @"RangePartitionEnd");
			nt.h(@"/json/rangePartitioning/range/interval", @"RangePartitionInterval");

			nt.h(@"/json/tableConstraints/primaryKey/columns", @"PrimaryKeyCols");
			// z is a separate set holding only the foreign key column reference paths, and it is
			// given to ldr.t on its own.
			ConnectionProperties z = new ConnectionProperties();

			// These referenced-table paths go into nt, not z, even though they come after z is
			// created.
			nt.h(@"/json/tableConstraints/foreignKeys/referencedTable/projectId", @"ForeignKeyRefTableProjectId");
			nt.h(@"/json/tableConstraints/foreignKeys/referencedTable/datasetId", @"ForeignKeyRefTableDatasetId");
			nt.h(@"/json/tableConstraints/foreignKeys/referencedTable/tableId", @"ForeignKeyRefTableTableId");

			z.h(@"/json/tableConstraints/foreignKeys/columnReferences/referencingColumn", @"ForeignKeyColumnRefsReferencing");
			z.h(@"/json/tableConstraints/foreignKeys/columnReferences/referencedColumn", @"ForeignKeyColumnRefsReferenced");

			ldr.t(z);

			// r lists the two repeated paths, schema fields and foreign keys, and is passed to
			// ldr.Q together with the response and nt.
			ConditionBatch<string> r = new ConditionBatch<string>();
			r.Add(@"/json/schema/fields");
            r.Add(@"/json/tableConstraints/foreignKeys");

			ldr.Q(ret, nt, r, true);
		}
	}
}
