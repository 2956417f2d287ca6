/*
 * Deletes a table. It requires TableId, resolves the project, dataset and table through THB.g with
 * the legacy-SQL flag, and sends a request to the table's URL with a bearer token. It then reports
 * one affected row.
 */
namespace dbo200c
{
    using evdefen.ds2.core;

    class TcP : THB, Jq {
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

            if(DZ.Kn(tableId)) {
                throw new Bu("GoogleBigQuery","TableId required to delete table");
            }

            bool failIfNotFound = DZ.th(this.eft.Kj("FailIfNotFound"), true);

            bool useLegacySql = DZ.th(this.eft.Kj("UseLegacySQL"), true);

            string[] parts = THB.g(projectId, datasetId, tableId, useLegacySql);
            projectId = parts[0];
            datasetId = parts[1];
            tableId = parts[2];

            string accessToken = DZ.tE(this.eft.Kj("OAuthAccessToken"), "");

            TN request = new TN(this.eft.il());
            string url = "https://www.googleapis.com/bigquery/v2/projects/" + DZ.Kz(projectId)
                                                          + "/datasets/" + DZ.Kz(datasetId) + "/tables/"
                                                          + DZ.Kz(tableId);
            request.Qu(url);
            request.LL("Bearer " + accessToken);
            fw client = new fw(request);
            // THD is attached as the client's callback target before T() issues the request.
            client.S(new THD());

            try {
                client.T();
            }
            catch (Bu ex) {
                // FailIfNotFound defaults to true, so a 404 fails unless it is set to false; any
                // other status always rethrows.
                if(client.S() == 404 && !failIfNotFound) {
                    // Not found is not an error unless FailIfNotFound is set
                }
                else {
                    throw ex;
                }
            }
            finally {
                client.k();
            }

            // This line is also reached when a 404 was tolerated, so @affectedrows reads 1 even if
            // no table existed.
            this.eft.lQ("@affectedrows", "1");
            this.eft.ij();
        }
    }
}
