/*
 * Runs a query through the BigQuery queries endpoint and streams the reply into this object. It
 * settles project and dataset, filling either from a qualified TableId. It picks a timeout in
 * milliseconds and writes the request JSON by hand. This instance is set as the connection's fm
 * handler, then the body is sent and read through connection.f() and n(). Any error left in l is
 * rethrown.
 */
using dbo200c;

namespace dbo200c
{
  internal class THo : THB, Jq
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
      // PreferAsync is stored in the inherited field A; this method does not read it again.
      A = DZ.th(eft.Kj("PreferAsync"), false);
      bool useLegacySql = DZ.th(eft.Kj("useLegacySql"), true);
      string pageToken = DZ.tE(eft.Kj("pageToken"), "");
      string prettyPrint = DZ.tE(eft.Kj("prettyPrint"), "");
      string projectId = DZ.tE(eft.Kj("ProjectId"), "");
      string datasetId = DZ.tE(eft.Kj("DatasetId"), "");
      string tableId = eft.Kj("TableId");
      string[] tableParts;
      int timeoutMs;
      string timeoutValue, accessToken;
      bool useQueryCache;
      string query;
      fJk body, url;
      bool hasQuery;
      TN request;
      fw connection;
      bool flag = DZ.Kn(tableId);
      if (!flag)
      {
        // The table name is split with no defaults. Its project and dataset parts are used only
        // where DZ.Kn flags the configured value and not the part.
        tableParts = THB.g((string)null, (string)null, tableId, useLegacySql);
        flag = !DZ.Kn(projectId) || DZ.Kn(tableParts[0]);
        if (!flag)
        {
          projectId = tableParts[0];
        }
        flag = !DZ.Kn(datasetId) || DZ.Kn(tableParts[1]);
        if (!flag)
        {
          datasetId = tableParts[1];
        }
      }
      flag = !DZ.Kn(projectId);
      if (!flag)
      {
        throw THS.c("GoogleBigQueryCore", "ProjectId must either be set in the connection or specified as the catalog of the table.", new object[0]);
      }
      flag = !DZ.Kn(datasetId);
      if (!flag)
      {
        throw THS.c("GoogleBigQueryCore", "DatasetId must either be set in the connection or specified as the schema of the table.", new object[0]);
      }
      // ApiTimeout is taken as milliseconds. Otherwise Timeout is taken as seconds and multiplied
      // by 1000, or 10000 is used when neither is set. For example, Timeout 30 gives 30000, and
      // ApiTimeout 5000 gives 5000. A result of 0 becomes 21600000, both here and in the body's
      // timeoutMs.
      timeoutValue = eft.Kj("ApiTimeout");
      flag = DZ.Kn(timeoutValue);
      if (!flag)
      {
        timeoutMs = DZ.z(timeoutValue, -1);
      }
      else
      {
        timeoutValue = eft.Kj("Timeout");
        flag = DZ.Kn(timeoutValue);
        if (!flag)
        {
          timeoutMs = DZ.z(timeoutValue, -1) * 1000;
        }
        else
        {
          timeoutMs = 10000;
        }
      }
      flag = !(timeoutMs == 0);
      if (!flag)
      {
        timeoutMs = 21600000;
      }
      accessToken = DZ.tE(eft.Kj("OAuthAccessToken"), "");
      useQueryCache = DZ.th(eft.Kj("UseQueryCache"), true);
      query = eft.Kj("Query");
      flag = !DZ.Kn(query);
      if (!flag)
      {
        throw new Bu("GoogleBigQuery", "Query required to execute query job");
      }
      body = new fJk();
      body.ii("{\n");
      body.ii("  \"kind\": \"bigquery#queryRequest\",\n");
      // Only the query text is escaped through DZ.QR. MaxResults is written as an unquoted number,
      // and dataset and project IDs are placed between quotes as given.
      body.ii("  \"query\": " + DZ.QR(query) + ",\n");
      flag = DZ.Kn(eft.Kj("MaxResults"));
      if (!flag)
      {
        body.ii("  \"maxResults\": " + eft.Kj("MaxResults") + ",\n");
      }
      flag = DZ.Kn(datasetId) || DZ.Kn(projectId);
      if (!flag)
      {
        body.ii("  \"defaultDataset\": {\n");
        body.ii("    \"datasetId\": \"" + datasetId + "\",\n");
        body.ii("    \"projectId\": \"" + projectId + "\"\n");
        body.ii("  },\n");
      }
      body.ii("  \"useLegacySql\": \"" + (useLegacySql ? "true" : "false") + "\",\n");
      body.ii(string.Concat((object)"  \"timeoutMs\": ", (object)timeoutMs, (object)",\n"));
      // useQueryCache is the last member and has no trailing comma, so new optional members must
      // go above it.
      body.ii("  \"useQueryCache\": " + (useQueryCache ? "true" : "false") + "\n");
      body.ii("}");
      url = new fJk("https://www.googleapis.com/bigquery/v2/projects/").ii(DZ.Kz(projectId)).ii("/queries");
      hasQuery = false;
      // The hasQuery flag gives the first parameter "?" and later ones "&".
      flag = DZ.Kn(pageToken);
      if (!flag)
      {
        url.ii(hasQuery ? "&" : "?").ii("pageToken=").ii(DZ.Kz(pageToken));
        hasQuery = true;
      }
      flag = DZ.Kn(prettyPrint);
      if (!flag)
      {
        url.ii(hasQuery ? "&" : "?").ii("prettyPrint=").ii(DZ.Kz(prettyPrint));
        hasQuery = true;
      }
      // F() and w(this, true, true) are called before the connection exists. efy is cleared when a
      // raw pageToken is present, as in the get-results path.
      F();
      this.w(this, true, true);
      flag = DZ.Kn(eft.Kj("pageToken"));
      if (!flag)
      {
        efy = false;
      }
      request = new TN(eft.il());
      request.Qu(url.ToString());
      request.LL("Bearer " + accessToken);
      request.LH("application/json");
      connection = new fw(request);
      connection.S((fm)this);
      try
      {
        connection.T(body.ToString());
        connection.f();
        n();
        // An error recorded during streaming is kept in l and rethrown inside the try, so
        // connection.k() still runs.
        flag = l == null;
        if (!flag)
        {
          throw l;
        }
      }
      finally
      {
        connection.k();
      }
    }
  }
}
