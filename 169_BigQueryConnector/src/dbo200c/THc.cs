/*
 * Lists the BigQuery projects visible to the access token, one page at a time. It GETs the
 * projects collection with maxResults and an optional pageToken. Each entry under /json/projects
 * becomes a row, while kind, etag, nextPageToken and totalItems are mapped to List_* values.
 */
using dbo200c;

namespace dbo200c
{
  internal class THc : THB, Jq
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
      string accessToken = DZ.tE(eft.Kj("OAuthAccessToken"), "");
      string pageToken = DZ.tE(eft.Kj("pageToken"), "");
      // maxResults falls back to "1000" through DZ.tE.
      string maxResults = DZ.tE(eft.Kj("maxResults"), "1000");
      fJk url = new fJk("https://www.googleapis.com/bigquery/v2/projects/").ii("?maxResults=").ii(DZ.Kz(maxResults));
      TN request;
      fw connection;
      fZ client;
      string response;
      Te parser;
      fwY mappings;
      bool flag = DZ.Kn(pageToken);
      if (!flag)
      {
        // Always joined with "&", because the URL already carries "?maxResults=".
        url.ii("&pageToken=").ii(DZ.Kz(pageToken));
      }
      request = new TN(eft.il());
      request.Qu(url.ToString());
      request.LL("Bearer " + accessToken);
      connection = new fw(request);
      client = new fZ();
      response = null;
      try
      {
        response = client.d(connection, "GET");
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
      parser.c(response, mappings, "/json/projects", true);
    }
  }
}
