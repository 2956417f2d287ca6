/*
 * Cancels a BigQuery job. It POSTs to the job's /cancel URL, with an optional location query
 * parameter, and parses the JSON reply into rows rooted at /job, mapping jobReference fields to
 * JobId and Region.
 */
using dbo200c;

namespace dbo200c
{
  internal class THJ : THB, Jq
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
      string projectId = eft.Kj("ProjectId");
      string jobId = eft.Kj("JobId");
      string region = eft.Kj("Region");
      fJk url;
      TN request;
      fw connection;
      fZ client;
      string response;
      Te parser;
      fwY mappings;
      // ProjectId and JobId are validated before any URL is built, so a rejected call makes no
      // request.
      bool flag = !DZ.Kn(projectId);
      if (!flag)
      {
        throw new Bu("BigQuery", "ProjectId must either be set in the connection or specified as the catalog of the table.");
      }
      flag = !DZ.Kn(jobId);
      if (!flag)
      {
        throw new Bu("BigQuery", "A JobId must be provided when using CancelJob");
      }
      url = new fJk("https://www.googleapis.com/bigquery/v2/projects/").ii(DZ.Kz(projectId)).ii("/jobs/").ii(DZ.Kz(jobId)).ii("/cancel");
      flag = DZ.Kn(region);
      if (!flag)
      {
        // Region goes in as a query parameter only when DZ.Kn(region) is false.
        url.ii("?location=").ii(DZ.Kz(region));
      }
      request = new TN(eft.il());
      request.Qu(url.ToString());
      request.LL("Bearer " + accessToken);
      connection = new fw(request);
      client = new fZ();
      response = "";
      parser = new Te(eft);
      parser.AR(false);
      mappings = new fwY();
      mappings.v("/json/job/jobReference/jobId", "JobId");
      mappings.v("/json/job/jobReference/location", "Region");
      try
      {
        response = client.d(connection, "POST");
        parser.c(response, mappings, "/job", true);
      }
      finally
      {
        // Runs in finally, so the connection is handled even when the POST or the parse throws.
        connection.k();
      }
    }
  }
}
