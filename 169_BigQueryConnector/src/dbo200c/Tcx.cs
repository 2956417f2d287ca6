/*
 * Fetches one table's metadata and schema. It requires TableId, resolves the project, dataset and
 * table through THB.g with the legacy-SQL flag, and requests the table resource with a bearer
 * token. It outputs one row per schema field, along with the table's kind, etag, type,
 * description, partition filter requirement and time or range partitioning settings.
 */
namespace dbo200c
{
    using evdefen.ds2.core;

    class Tcx : THB, Jq {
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
                throw new Bu("GoogleBigQuery", "TableId required to get table schema");
            }

            bool useLegacySql = DZ.th(this.eft.Kj("UseLegacySQL"), true);
            // The request uses the names g resolves, not the raw properties; an empty project or
            // dataset is not rejected here.
            string[] parts = THB.g(projectId, datasetId, tableId, useLegacySql);
            projectId = parts[0];
            datasetId = parts[1];
            tableId = parts[2];

            string accessToken = DZ.tE(this.eft.Kj("OAuthAccessToken"), "");

            string response = "";

            TN request = new TN(this.eft.il());
            string url = "https://www.googleapis.com/bigquery/v2/projects/" + DZ.Kz(projectId)
                                                          + "/datasets/" + DZ.Kz(datasetId) + "/tables/"
                                                          + DZ.Kz(tableId) + "";
            request.Qu(url);
            request.LL("Bearer " + accessToken);
            fw client = new fw(request);
            fZ reader = new fZ();

            try {
                response = reader.d(client, "GET");
            }
            catch (Bu ex) {
                // A missing table ends the operation with no rows and no error; any other Bu is
                // rethrown, and client.k runs in every case.
                if(client.S() == 404) {
                    return;
                }
                else {
                    throw ex;
                }
            }
            finally {
                client.k();
            }

            Te parser = new Te(this.eft);

            fwY mappings = new fwY();

            mappings.v("/json/kind", "Table_Kind");
            mappings.v("/json/etag", "Table_Etag");
            mappings.v("/json/type", "Table_Type");
            mappings.v("/json/description", "TableDescription");
            mappings.v("/json/requirePartitionFilter", "FilterRequired");
            mappings.v("/json/timePartitioning/field", "TimePartitionField");
            mappings.v("/json/timePartitioning/type", "TimePartitionType");
            mappings.v("/json/rangePartitioning/field", "RangePartitionField");
            mappings.v("/json/rangePartitioning/range/start", "RangePartitionStart");
            mappings.v("/json/rangePartitioning/range/end", "RangePartitionEnd");
            mappings.v("/json/rangePartitioning/range/interval", "RangePartitionInterval");

            parser.c(response, mappings, "/json/schema/fields", true);
        }
    }
}
