/*
 * Lists the tables of a dataset. It requests the dataset's tables collection with maxResults,
 * which defaults to 1000, and an optional pageToken. It outputs a row per entry under
 * /json/tables, along with the list's kind, etag, next page token and total count.
 */
namespace dbo200c
{
    using evdefen.ds2.core;

    class TcS : THB, Jq {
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
            string pageToken = DZ.tE(this.eft.Kj("pageToken"), "");
            string maxResults = DZ.tE(this.eft.Kj("maxResults"), "1000");
            string accessToken = DZ.tE(this.eft.Kj("OAuthAccessToken"), "");

            TN request = new TN(this.eft.il());
            // maxResults is always present in the URL, so the optional pageToken is appended with
            // &.
            fJk url = new fJk("https://www.googleapis.com/bigquery/v2/projects/").ii(DZ.Kz(projectId))
                                  .ii("/datasets/").ii(DZ.Kz(datasetId)).ii("/tables?maxResults=").ii(
                                         DZ.Kz(maxResults));

            if(!DZ.Kn(pageToken)) {
                url.ii("&pageToken=").ii(DZ.Kz(pageToken));
            }

            request.Qu(url.ToString());
            request.LL("Bearer " + accessToken);
            fw client = new fw(request);
            fZ reader = new fZ();
            string response = null;

            try {
                response = reader.d(client, "GET");
            }
            catch (Bu ex) {
                // A 404 ends the operation with no rows and no error; any other Bu is rethrown,
                // and client.k runs in every case.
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

            mappings.v("/json/kind", "List_Kind");
            mappings.v("/json/etag", "List_Etag");
            mappings.v("/json/nextPageToken", "List_NextPageToken");
            mappings.v("/json/totalItems", "List_TotalItems");

            parser.c(response, mappings, "/json/tables", true);
        }
    }
}
