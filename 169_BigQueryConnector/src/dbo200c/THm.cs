/*
 * Lists the routines of one BigQuery dataset. It GETs the dataset's routines collection with
 * maxResults (default 1000), and with pageToken and filter when given. Entries under
 * /json/routines become rows, with list-level kind, etag, nextPageToken and totalItems mapped to
 * List_* names. A 404 reply ends the call quietly with no rows.
 */
using dbo200c;

namespace dbo200c
{
  internal class THm : THB, Jq
  {
    public string PV()
    {
      string result = "";
      return result;
    }

    public void PP(fIf parameters)
    {
      eft = parameters;
      y();
      S();
      c();
      string projectId = DZ.tE(eft.Kj("ProjectId"), "");
      string datasetId = DZ.tE(eft.Kj("DatasetId"), "");
      string pageToken = DZ.tE(eft.Kj("pageToken"), "");
      string maxResults = DZ.tE(eft.Kj("maxResults"), "1000");
      string filter = eft.Kj("filter");
      fJk url = new fJk("https://www.googleapis.com/bigquery/v2/projects/").ii(DZ.Kz(projectId)).ii("/datasets/").ii(DZ.Kz(datasetId)).ii("/routines?maxResults=").ii(DZ.Kz(maxResults));
      string accessToken = DZ.tE(eft.Kj("OAuthAccessToken"), "");
      TN request;
      fw connection;
      fZ client;
      string response;
      Te parser;
      fwY mappings;
      bool flag = DZ.Kn(pageToken);
      if (!flag)
      {
        // Both pageToken and filter are joined with "&", because the URL already holds
        // "?maxResults=".
        url.ii("&pageToken=").ii(DZ.Kz(pageToken));
      }
      flag = DZ.Kn(filter);
      if (!flag)
      {
        url.ii("&filter=").ii(DZ.Kz(filter));
      }
      request = new TN(eft.il());
      request.Qu(url.ToString());
      request.LL("Bearer " + accessToken);
      connection = new fw(request);
      client = new fZ();
      response = null;
      try
      {
        try
        {
          response = client.d(connection, "GET");
        }
        catch (Bu error)
        {
          // Only a Bu with status 404 from connection.S() is swallowed. The return still passes
          // through finally, and nothing is parsed. Any other Bu is rethrown.
          flag = !(connection.S() == 404);
          if (!flag)
          {
            return;
          }
          throw error;
        }
      }
      finally
      {
        connection.k();
      }
      parser = new Te(eft);
      mappings = new fwY();
      mappings.v("/json/kind", "List_Kind");
      mappings.v("/json/etag", "List_Etag");
      mappings.v("/json/nextPageToken", "List_NextPageToken");
      mappings.v("/json/totalItems", "List_TotalItems");
      parser.c(response, mappings, "/json/routines", true);
    }
  }
}
