/*
 * Runs a DML statement through the synchronous BigQuery queries endpoint and reports the rows it
 * changed. The job ID is chosen the same way as for inserted jobs: FixedJobId if given, else
 * JobId, else a generated value. The JSON body is written by hand with the query, SQL dialect and
 * default dataset. The reply is parsed without mappings. Its job reference is passed to the THk
 * audit object, and numDmlAffectedRows becomes the @affectedrows output once the job reports
 * complete.
 */
using dbo200c;

namespace dbo200c
{
  internal class THe : THB, Jq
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
      THk audit = (THk)parameters.Ks("bigqueryaudit");
      string projectId = DZ.tE(eft.Kj("ProjectId"), "");
      string datasetId = DZ.tE(eft.Kj("DatasetId"), "");
      string accessToken = DZ.tE(eft.Kj("OAuthAccessToken"), "");
      bool useLegacySql = DZ.th(eft.Kj("UseLegacySql"), true);
      string fixedJobId = parameters.Kj("FixedJobId");
      BA now;
      string query;
      fJk body;
      TN request;
      fw connection;
      fZ client;
      Te parser;
      string response, jobProjectId, jobIdValue, jobLocation, jobComplete;
      bool flag = !DZ.Kn(fixedJobId);
      if (!flag)
      {
        now = BA.r();
        THe self = this;
        string configuredJobId = eft.Kj("JobId");
        object[] idParts = new object[6];
        idParts[0] = "EvdeFen";
        idParts[1] = now.Ae("yyyyMMdd");
        idParts[2] = "T";
        idParts[3] = now.Ae("");
        idParts[4] = "_";
        idParts[5] = System.Threading.Thread.CurrentThread.ManagedThreadId;
        self.h = DZ.tE(configuredJobId, string.Concat(idParts));
      }
      else
      {
        h = fixedJobId;
      }
      query = eft.Kj("Query");
      flag = !DZ.Kn(query);
      if (!flag)
      {
        throw new Bu("GoogleBigQuery", "Query required to execute DML");
      }
      body = new fJk();
      body.ii("{\n");
      body.ii("  \"kind\": \"bigquery#queryRequest\",\n");
      // Only the query text is escaped through DZ.QR; project and dataset IDs are placed between
      // quotes as given.
      body.ii("  \"query\": " + DZ.QR(query) + ",\n");
      body.ii("  \"useLegacySql\": \"" + (useLegacySql ? "true" : "false") + "\",\n");
      body.ii("  \"priority\": \"INTERACTIVE\",\n");
      body.ii("  \"defaultDataset\": {\n");
      body.ii("    \"datasetId\": \"" + datasetId + "\",\n");
      body.ii("    \"projectId\": \"" + projectId + "\"\n");
      body.ii("  }\n");
      body.ii("}\n");
      request = new TN(eft.il());
      request.Qu("https://www.googleapis.com/bigquery/v2/projects/" + DZ.Kz(projectId) + "/queries");
      request.LL("Bearer " + accessToken);
      request.LH("application/json");
      connection = new fw(request);
      client = new fZ();
      parser = new Te(eft);
      try
      {
        connection.T(body.ToString());
        response = client.d(connection, "POST");
        // Passing null mappings means columns are read under their flattened names, such as
        // jobReference_jobId.
        parser.c(response, null, "/", true);
        try
        {
          jobProjectId = parser.S().th(0).Kf("jobReference_projectId");
          jobIdValue = parser.S().th(0).Kf("jobReference_jobId");
          jobLocation = parser.S().th(0).Kf("jobReference_location");
          audit.c(jobProjectId, jobIdValue, jobLocation);
          jobComplete = parser.S().th(0).Kf("jobcomplete");
          // The affected-row count is published only when DZ.tn("true", jobComplete) holds. For
          // unfinished jobs @affectedrows is not set here.
          flag = !DZ.tn("true", jobComplete);
          if (!flag)
          {
            eft.lQ("@affectedrows", parser.S().th(0).Kf("numDmlAffectedRows"));
            eft.ij();
          }
        }
        catch (System.Exception)
        {
        }
      }
      finally
      {
        connection.k();
      }
    }
  }
}
