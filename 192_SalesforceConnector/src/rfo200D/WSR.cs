/*
 * Runs a query job against a REST bulk query endpoint and streams its CSV results one page per
 * call. HM builds the jobs URL from csn and the API version. It then either creates a job with
 * CreateJob (a POST, then WaitForJob polling until the state is jobcomplete) or resumes a job from
 * a stored "jobId|locator" token, and ReadResults fetches one page. ResultRequest watches the
 * response headers: when a next-page locator arrives, it saves a new token through the page
 * provider and clears deleteJob. The finally block in HM then keeps the job instead of deleting
 * it.
 */
namespace rfo200D {
  using tem030c;
  using tem001E;
  using tem026D;
  using tem0018;
  using tem002B;
  using tem0101;
  using tem0293;
  using tem00DC;
  using System;
  using System.Data.Common;
  
  class WSR : WtN, jM {
    private fRY input;
    private string jobsUrl;
    private ei logger;
    private string jobId;

    /// <summary>
    /// Always returns null.
    /// </summary>
    public string HP() {
                 string result = null;
                 return result;
    }

    public void HM(fRY FR) {
      input = FR;
      Q(input);
      var iy = (Yg)input.ek("connection");
      string apiVersion = "v" + iy.qH("apiversion");
      logger = iy.qj();
      // Keeps csn up to but not including "/Soap/", so "X/services/Soap/u/50" becomes "X/services"
      // and, with apiversion "50", jobsUrl becomes "X/services/data/v50/jobs/query".
      string serviceUrl = fjR.g(csn, 0,
            csn.IndexOf("/Soap/"));
      this.jobsUrl = Dz.hX(
              "{0}/data/{1}/jobs/query",
              serviceUrl,
              apiVersion);
      // The defaults are 500 for the poll interval and 25 for the timeout. The timeout is
      // multiplied by 60 and by 10,000,000, so 25 gives 15,000,000,000, which WaitForJob compares
      // against differences of gv.v().E().
      int pollInterval = Dz.z(FR.eq("BulkPollingInterval"), 500);
      long timeout = Dz.lf(FR.eq("BulkQueryTimeout"), 25) * 60L * 10000000;
      int batchSize = iy.Nt("BulkPageSize", 2000);

      try {
        // rows@next holds the token stored by ResultRequest, made of jobId, "|" and a locator; an
        // empty value means this is the first page.
        var lb = input.eq("rows@next");
        if (Dz.CT(lb)) {
          // create a job for this request
          this.CreateJob(pollInterval, timeout);
          this.ReadResults(null, batchSize);
        }
        else {
          // there is already a job. No need to make another.
          // just get the next data resume from the last locator
          var z = Dz.hl(lb, "|");
          this.jobId = z[0];
          this.ReadResults(z[1], batchSize);
        }
      }
      finally {
        // delete the job if it has been created and a job ID has been acquired.
        if (this.deleteJob && this.jobId != null) {
          this.DeleteJob(this.jobId, false);
        }
      }
    }
    /// <summary>
    /// Issues one GET for a results page; UA parses the CSV body and ResultRequest.u sees the
    /// response headers.
    /// </summary>
    private void ReadResults(string locator, int batchSize) {
      WX request = new WX(input.dH());
      request.aC("NONE");
      string url = Dz.hX(
              "{0}/{1}/results?",
              this.jobsUrl,
              this.jobId);
      // A page size of zero or less falls back to 2000.
      if (batchSize < 1) {
        batchSize = 2000;
      }
      // The URL always gets "maxRecords=N&" and gets a locator only when resuming, for example
      // "{jobsUrl}/J1/results?maxRecords=2000&locator=L1".
      url = url + "maxRecords=" + batchSize + "&";
      if (!Dz.CT(locator)) {
        url = url + "locator=" + Dz.Cu(locator);
      }
      request.iB(url);
      request.aK("text/csv");
      request.aa("Bearer " + h);
      // The job ID and page provider must be set before U sends the GET, because the header
      // callback uses both while the response is read.
      var resp = new ResultRequest(request, new UA((Ug)new UD(input)), this);
      resp.SetJobId(jobId);
      resp.SetPageProvider((pL)input.ek("pageprovider"));
      resp.U();
    }

    private void CreateJob(int pollInterval, long timeout) {
      WX request = new WX(input.dH());
      request.aC("NONE");
      request.iB(this.jobsUrl);
      request.aK("application/json");
      request.m("application/json");
      request.aa("Bearer " + h);
      string el = input.eq("query");
      string q = el.ToLower();
      bool archiveMode = Dz.lh(input.eq("ArchiveMode"), false);
      // queryAll is chosen when ArchiveMode is true or the lowercased query contains the exact
      // text "isdeleted = true" or "isarchived = true", spaces included.
      string queryType =
          archiveMode ||
          q.Contains("isdeleted = true") ||
          q.Contains("isarchived = true") ?
              "queryAll" : "query";
          
      kW ae = new kW();
      // The JSON body carries the operation and the original query text, not the lowercased copy.
      ae.Y("/json/operation", queryType, Wo<WM>.ake);
      ae.Y("/json/query", el, Wo<WM>.ake);
      var handler = new JobStatusHandler();
      Wh ff = new Wh(input);
      ff.o("/json");
      ff.R(handler);
      var query = new WSS(request, ff);
      query.A(ae.ToString());
      query.R();
      jobId = handler.GetJobId();
      this.WaitForJob(request, ff, handler, pollInterval, timeout);
    }

    /// <summary>
    /// Reuses the POST request object, retargeted to the job's status URL, and the same /json
    /// handler, on which d() is called before each GET.
    /// </summary>
    private void WaitForJob(WX request, Wh responseHandler, JobStatusHandler handler, int pollInterval, long timeout) {
      string state = "UNKNOWN";
      // poll until status is 'JobComplete'.
      string statusUrl = this.jobsUrl + "/" + jobId;
      request.iB(statusUrl);
      long st = gv.v().E();
      // state starts as UNKNOWN so at least one poll happens; states arrive lowercased from
      // JobStatusHandler, and a null state also ends the loop.
      while (state != null && !state.Equals("jobcomplete")) {
        if (gv.v().E() - st > timeout) {
          // On timeout, a job still in progress or upload-complete is aborted by PATCH before the
          // exception is thrown.
          if (state.Equals("inprogress") || state.Equals("uploadcomplete")) {
            // Abort the job
            if (logger != null) {
              logger.aq(2, "QueryBulkV2",
                  "Abort job with jobId=" + jobId);
            }
            this.DeleteJob(jobId, true);
          }
          throw WSj.X("QueryException", "Bulk query timeout expired.");
        }
        if (state.Equals("aborted") || state.Equals("failed")) {
          throw WSj.X("500",
              Dz.hS("Query failed with state: [{0}]", state));
        }
        this.g(pollInterval);
        responseHandler.d();
        var query = new WSS(request, responseHandler);
        query.U();
        state = handler.GetState();
      }
    }
    /// <summary>
    /// With abort true, sends a PATCH whose body sets the state to Aborted; otherwise sends a
    /// DELETE with a null body. No response handler is attached.
    /// </summary>
    private void DeleteJob(string id, bool abort) {
      WX request = new WX(input.dH());
      request.aC("NONE");
      request.iB(this.jobsUrl + "/" + id);
      request.aK("application/json");
      request.m("application/json");
      request.aa("Bearer " + h);
      string body = null;
      if (abort) {
        var json = new kW();
        json.Y("/json/state", "Aborted", Wo<WM>.ake);
        body = json.ToString();
      }
      var query = new WSS(request, null);
      // Abort with a PATCH request, otherwise delete the job.
      query.A(body);
      if (abort) {
        query.E();
      }
      else {
        query.D();
      }      
    }

    /// <summary>
    /// ResultRequest sets this to false when a locator for a further page is returned.
    /// </summary>
    private bool deleteJob = true;
    /// <summary>
    /// Na records the lowercased state and the id of each JSON response row; each later response
    /// overwrites the earlier values.
    /// </summary>
    private sealed class JobStatusHandler : WS {
      private string state = "UNKNOWN";
      private string id = null;
      public string GetState() {
        return state;
      }
      public string GetJobId() {
        return id;
      }
      public void Na(fRY a) {
        state = a.dM().eu("state").ToLower();
        id = a.dM().eu("id");
      }
    }
    private sealed class ResultRequest : WSS {
      private string jobId = null;
      private pL pageProvider = null;
      private WSR owner;
      public void SetJobId(string id) {
        this.jobId = id;
      }
      public void SetPageProvider(pL provider) {
        this.pageProvider = provider;
      }

      public ResultRequest(WX request, Wj handler, WSR owner) : base (request, handler) {
        this.owner = owner;
      }

      /// <summary>
      /// Header names match case-insensitively. An empty locator or the text "null" stores no
      /// token, so the job is deleted; otherwise the token uses the "jobId|locator" form that HM
      /// splits on "|".
      /// </summary>
      public override void u(string s1, string s2) {
        base.u(s1, s2);
        if (s1.ToLower().Equals("sforce-locator") && !Dz.CT(s2) &&
              !s2.ToLower().Equals("null")) {
          this.pageProvider.bH(this.jobId + "|" + s2);
          owner.deleteJob = false;
        }
      }
    }
  }
}
