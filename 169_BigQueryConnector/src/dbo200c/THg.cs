/*
 * Fetches results of an existing query job from the BigQuery getQueryResults endpoint and streams
 * the reply into this object. JobId and OAuthAccessToken are checked first. The URL is then built
 * with optional paging, timeout, pretty-print and location parameters. The connection is
 * registered with this instance as its fm handler before connection.N() runs. After n(), any
 * exception left in l is rethrown.
 */
using dbo200c;

namespace dbo200c
{
  internal class THg : THB, Jq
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
      F();
      // The hasQuery flag below makes the first optional parameter start with "?" and each later
      // one with "&". For example, pageToken and location alone give ?pageToken=…&location=….
      string projectId, pageToken, startIndex, maxResults, timeout, prettyPrint, accessToken;
      fJk url;
      bool hasQuery;
      int timeoutMs;
      TN request;
      fw connection;
      bool flag = !DZ.Kn(eft.Kj("JobId"));
      if (!flag)
      {
        throw new Bu("GoogleBigQueryOpsGetQueryResultsJobs", "You must specify the JobId for the Google BigQuery job you want to get results for.");
      }
      flag = !DZ.Kn(eft.Kj("OAuthAccessToken"));
      if (!flag)
      {
        throw new Bu("GoogleBigQueryOpsGetQueryResultsJobs", "You must specify the OAuthAccessToken to authenticate with Google BigQuery.");
      }
      projectId = DZ.tE(eft.Kj("ProjectId"), "");
      h = DZ.tE(eft.Kj("JobId"), "");
      efv = DZ.tE(eft.Kj("Region"), "");
      pageToken = DZ.tE(eft.Kj("pageToken"), "");
      startIndex = DZ.tE(eft.Kj("startIndex"), "");
      maxResults = DZ.tE(eft.Kj("maxResults"), "");
      timeout = DZ.tE(eft.Kj("timeout"), "");
      prettyPrint = DZ.tE(eft.Kj("prettyPrint"), "");
      accessToken = DZ.tE(eft.Kj("OAuthAccessToken"), "");
      flag = !DZ.Kn(h);
      if (!flag)
      {
        throw new Bu("GoogleBigQuery", "JobId required to read query results");
      }
      url = new fJk("https://www.googleapis.com/bigquery/v2/projects/").ii(DZ.Kz(projectId)).ii("/queries/").ii(DZ.Kz(h));
      hasQuery = false;
      flag = DZ.Kn(pageToken);
      if (!flag)
      {
        url.ii(hasQuery ? "&" : "?").ii("pageToken=").ii(DZ.Kz(pageToken));
        hasQuery = true;
      }
      flag = DZ.Kn(startIndex);
      if (!flag)
      {
        url.ii(hasQuery ? "&" : "?").ii("startIndex=").ii(DZ.Kz(startIndex));
        hasQuery = true;
      }
      flag = DZ.Kn(maxResults);
      if (!flag)
      {
        url.ii(hasQuery ? "&" : "?").ii("maxResults=").ii(DZ.Kz(maxResults));
        hasQuery = true;
      }
      flag = DZ.Kn(timeout);
      if (!flag)
      {
        // The timeout is given in seconds: the value DZ.z yields, with 30 as its second argument,
        // is multiplied by 1000, so 45 becomes timeoutMs=45000. A result of 0 is replaced by
        // 21600000.
        timeoutMs = DZ.z(timeout, 30) * 1000;
        flag = !(timeoutMs == 0);
        if (!flag)
        {
          timeoutMs = 21600000;
        }
        url.ii(hasQuery ? "&" : "?").ii("timeoutMs=").ii((object)timeoutMs);
        hasQuery = true;
      }
      flag = DZ.Kn(prettyPrint);
      if (!flag)
      {
        url.ii(hasQuery ? "&" : "?").ii("prettyPrint=").ii(DZ.Kz(prettyPrint));
        hasQuery = true;
      }
      flag = DZ.Kn(efv);
      if (!flag)
      {
        url.ii(hasQuery ? "&" : "?").ii("location=").ii(DZ.Kz(efv));
        hasQuery = true;
      }
      request = new TN(eft.il());
      request.Qu(url.ToString());
      request.LL("Bearer " + accessToken);
      connection = new fw(request);
      connection.S((fm)this);
      this.w(this, false, true);
      // Reads the raw pageToken parameter again. When it is present, efy is cleared before
      // streaming starts.
      flag = DZ.Kn(eft.Kj("pageToken"));
      if (!flag)
      {
        efy = false;
      }
      try
      {
        connection.N();
        n();
        // An error caught during streaming is kept in l and rethrown here, inside the try, so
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
