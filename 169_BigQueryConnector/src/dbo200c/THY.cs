/*
 * Fetches one BigQuery job by JobId, with an optional location, via GET and parses the JSON reply.
 * jobReference.jobId and jobReference.location are mapped to JobId and Region. The job ID and
 * region are kept in the inherited h and efv fields.
 */
using dbo200c;

namespace dbo200c
{
  internal class THY : THB, Jq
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
      string projectId = DZ.tE(eft.Kj("ProjectId"), "");
      h = DZ.tE(eft.Kj("JobId"), "");
      efv = DZ.tE(eft.Kj("Region"), "");
      string accessToken = DZ.tE(eft.Kj("OAuthAccessToken"), "");
      fJk url;
      TN request;
      fw connection;
      fZ client;
      Te parser;
      string response;
      fwY mappings;
      bool flag = !DZ.Kn(h);
      if (!flag)
      {
        throw new Bu("GoogleBigQuery", "JobId required to retrieve a job");
      }
      // ProjectId is not checked here, so the URL is built from whatever DZ.tE returned for it.
      url = new fJk("https://www.googleapis.com/bigquery/v2/projects/").ii(DZ.Kz(projectId)).ii("/jobs/").ii(DZ.Kz(h));
      flag = DZ.Kn(efv);
      if (!flag)
      {
        url.ii("?location=").ii(DZ.Kz(efv));
      }
      request = new TN(eft.il());
      request.Qu(url.ToString());
      request.LL("Bearer " + accessToken);
      connection = new fw(request);
      client = new fZ();
      parser = new Te(eft);
      response = "";
      try
      {
        response = client.d(connection, "GET");
      }
      finally
      {
        // The connection is handled in finally before parsing starts, so a parse failure occurs
        // after the connection is done.
        connection.k();
      }
      mappings = new fwY();
      mappings.v("/json/jobReference/jobId", "JobId");
      mappings.v("/json/jobReference/location", "Region");
      parser.c(response, mappings, "/", true);
    }
  }
}
