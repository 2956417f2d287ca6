/*
 * Retrieves one BigQuery routine and turns its argument list into rows. RoutineId is required; it
 * is split by THB.g into project, dataset and routine, with the configured ProjectId and DatasetId
 * passed alongside. The routine is fetched by GET, and each entry under /json/arguments becomes a
 * row through an empty mapping set. A 404 reply ends the call with no rows.
 */
using dbo200c;

namespace dbo200c
{
  internal class THq : THB, Jq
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
      string routineId = DZ.tE(eft.Kj("RoutineId"), "");
      bool useLegacySql;
      string[] nameParts;
      string accessToken, response;
      TN request;
      string url;
      fw connection;
      fZ client;
      Te parser;
      fwY mappings;
      bool flag = !DZ.Kn(routineId);
      if (!flag)
      {
        throw new Bu("GoogleBigQuery", "RoutineId required to get procedure schema");
      }
      useLegacySql = DZ.th(eft.Kj("UseLegacySQL"), true);
      // The split replaces all three values, so the configured project and dataset are used only
      // as far as THB.g keeps them.
      nameParts = THB.g(projectId, datasetId, routineId, useLegacySql);
      projectId = nameParts[0];
      datasetId = nameParts[1];
      routineId = nameParts[2];
      accessToken = DZ.tE(eft.Kj("OAuthAccessToken"), "");
      response = "";
      request = new TN(eft.il());
      string[] urlParts = new string[6];
      urlParts[0] = "https://www.googleapis.com/bigquery/v2/projects/";
      urlParts[1] = DZ.Kz(projectId);
      urlParts[2] = "/datasets/";
      urlParts[3] = DZ.Kz(datasetId);
      urlParts[4] = "/routines/";
      urlParts[5] = DZ.Kz(routineId);
      url = string.Concat(urlParts);
      request.Qu(url);
      request.LL("Bearer " + accessToken);
      connection = new fw(request);
      client = new fZ();
      try
      {
        try
        {
          response = client.d(connection, "GET");
        }
        catch (Bu error)
        {
          // Only a Bu with status 404 from connection.S() is swallowed. The return still runs
          // connection.k() in finally and skips parsing. Any other Bu is rethrown.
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
      // The empty fwY adds no mappings, so only the argument entries themselves are parsed.
      parser.c(response, mappings, "/json/arguments", true);
    }
  }
}
