/*
 * Runs a query through the Bulk API v2 and reads its CSV results one page at a time. Pc builds the
 * jobs URL and limits. It then either creates a job, polls it until complete and reads the first
 * page, or resumes a job from a saved 'jobId|locator' token. Each results request goes through
 * ResultPager and ResultReader. When a response carries a further locator, the reader saves the
 * next token to the page provider and keeps the job alive; otherwise Pc deletes the job at the
 * end. Every request uses dla as the bearer token.
 */
using System;
using rfo230H;

namespace rfo230H {
internal class xVt : xJP, VI {
   private AVM queryContext;
   private string jobsUrl;
   private ot logger;
   private string jobId;
   private string formatOption;
   /// <summary>
   /// When set, ResultReader passes decoded characters through xJP.p before the handler sees them.
   /// </summary>
   private bool transformChars;
   public xVt() {
   }

   public string gy() {
      string result = null;
      return result;
   }
   
   public AVM R() {
      AVM context = queryContext;
      return context;
   }
   
   public void Pc(AVM context) {
      string apiVersion, baseUrl, pollingValue, timeoutValue, next;
      int pollingInterval, pageSize;
      long timeout;
      ft connection;
      string[] parts;
      queryContext = context;
      h(queryContext);
      formatOption = xJP.k(context);
      transformChars = xJP.I(context);
      connection = (ft)queryContext.wA("connection");
      apiVersion = "v" + connection.AH("apiversion");
      logger = connection.Ai();
      // Keeps the server URL up to '/Soap/', so '.../services/Soap/u/...' becomes '.../services',
      // followed by '/data/v{apiversion}/jobs/query'.
      baseUrl = xxQ.V(y, 0, y.IndexOf("/Soap/"));
      jobsUrl = Ec.eZ("{0}/data/{1}/jobs/query", new string[] { baseUrl, apiVersion });
      pollingValue = context.yE("BulkPollingInterval");
      timeoutValue = context.yE("BulkQueryTimeout");
      // Defaults are a polling interval of 500, a timeout of 25 minutes and a page size of 2000.
      // The timeout becomes 25 × 60 × 10,000,000 = 15,000,000,000 and is compared against
      // differences of oc.I().e().
      pollingInterval = Ec.Ik(pollingValue, 500);
      timeout = Ec.Ig(timeoutValue, 25L) * 60L * 10000000L;
      pageSize = connection.sE("BulkPageSize", 2000);
      next = queryContext.yE("rows@next");
      try {
         // One branch starts a fresh job and reads from the first page. The other splits rows@next
         // on '|' into the job id and the locator written by ResultReader.Nm.
         if (!Ec.DA(next)) {
            CreateJob(pollingInterval, timeout);
            ReadResults(null, pageSize);
         } else {
            parts = Ec.eA(next, "|");
            jobId = parts[0];
            ReadResults(parts[1], pageSize);
         }
      } catch (Exception ex) {
         // Any failure, os included, is rewrapped as an os with code 500 and its message.
         throw new os("500", Ec.tt(ex));
      } finally {
         // Runs on success and on failure. A close failure of type ER is ignored so it does not
         // hide the outcome.
         if (deleteJobOnFinish && jobId != null) {
            F((ft)context.wA("connection"), jobId, ((Ifs)queryContext.wA("query")).Y().W());
            try {
               CloseJob(jobId, false);
            } catch (ER) {
            }
         }
      }
   }
   /// <summary>
   /// The first error collected by the runner is thrown. os errors keep their code; other
   /// exceptions become code 500.
   /// </summary>
   private void ReadResults(string locator, int pageSize) {
      IyW pager;
      IMI runner;
      IcB<ER> errors;
      bool failed;
      try {
         pager = new xVt.ResultPager(jobsUrl, jobId, dla, locator, pageSize, this);
         runner = new IMI((ft)queryContext.wA("connection"), pager);
         runner.lU();
         errors = runner.F();
         failed = errors.Kw() > 0;
         if (failed) {
            throw errors.lZ(0);
         }
      } catch (Exception ex) {
         bool isDriverError = ex is os;
         if (isDriverError) {
            throw (os)ex;
         }
         throw new os("500", Ec.tt(ex));
      }
   }

   /// <summary>
   /// POSTs the operation and the query as JSON; queryAll is chosen when xJP.x reports that deleted
   /// rows are included. The job id comes from the response parsed at /json, and the same request
   /// and parser are reused for polling.
   /// </summary>
   private void CreateJob(int pollingInterval, long timeout) {
      xZ request;
      BL body;
      xVt.JobStatusHandler status;
      BP parser;
      xVD call;
      request = new xZ(queryContext.iX(), gI.dn(queryContext));
      request.a("NONE");
      request.vl(jobsUrl);
      request.Yv("application/json");
      request.D("application/json");
      request.S("Bearer " + dla);
      request.Ft(logger);
      bool includeDeleted = xJP.x(queryContext.iX(), (Ifs)queryContext.wA("query"));
      string operation = includeDeleted ? "queryAll" : "query";
      body = new BL();
      body.j("/json/operation", operation, Bt<Bs>.akq);
      body.j("/json/query", queryContext.yE("query"), Bt<Bs>.akq);
      status = new xVt.JobStatusHandler();
      parser = new BP(queryContext);
      parser.j("/json");
      parser.q((BA)status);
      call = xJP.q(request, parser, queryContext);
      call.V(body.ToString());
      call.D();
      jobId = status.GetId();
      WaitForJob(request, parser, status, pollingInterval, timeout);
   }

   /// <summary>
   /// Loops until the lower-cased state is 'jobcomplete'. Each pass first checks the timeout,
   /// aborting a job still in 'inprogress' or 'uploadcomplete' before throwing. It then fails on
   /// 'aborted' or 'failed', and finally waits, resets the parser and GETs the job again. The
   /// starting 'UNKNOWN' state passes both checks, so the first status read happens after one wait.
   /// </summary>
   private void WaitForJob(xZ request, BP parser, xVt.JobStatusHandler status, int pollingInterval, long timeout) {
      string state = "UNKNOWN";
      string jobUrl = jobsUrl + "/" + jobId;
      request.vl(jobUrl);
      long start = oc.I().e();
      while (state != null && !state.Equals("jobcomplete")) {
         if (oc.I().e() - start > timeout) {
            if ("inprogress".Equals(state) || "uploadcomplete".Equals(state)) {
               if (logger != null) {
                  logger.Nf(2, "QueryBulkV2", "Abort job with jobId=" + jobId);
               }
               CloseJob(jobId, true);
            }
            throw xVn.Y("QueryException", "Bulk query timeout expired.", new object[0]);
         }
         if (state.Equals("aborted") || state.Equals("failed")) {
            throw xVn.Y("500", Ec.fW("Query failed with state: [{0}]", state), new object[0]);
         }
         Y(pollingInterval);
         parser.Z();
         xJP.q(request, parser, queryContext).L();
         state = status.GetState();
      }
   }
   /// <summary>
   /// With abort set, it sends a PATCH with state Aborted; otherwise a DELETE with no body removes
   /// the job.
   /// </summary>
   private void CloseJob(string id, bool abort) {
      xZ request;
      BL body;
      xVD call;
      request = new xZ(queryContext.iX(), gI.dn(queryContext));
      request.a("NONE");
      request.vl(jobsUrl + "/" + id);
      request.Yv("application/json");
      request.D("application/json");
      request.S("Bearer " + dla);
      request.Ft(logger);
      string content = null;
      if (abort) {
         body = new BL();
         body.j("/json/state", "Aborted", Bt<Bs>.akq);
         content = body.ToString();
      }
      call = xJP.q(request, null, queryContext);
      call.V(content);
      if (abort) {
         call.a();
      } else {
         call.e();
      }
   }
   public string L() {
      string option = formatOption;
      return option;
   }
   /// <summary>
   /// Collects state and id from each parsed row of a job response. The state is lower-cased to
   /// match the comparisons in WaitForJob.
   /// </summary>
   private sealed class JobStatusHandler : BA {
      public string GetState() {
         string value = state;
         return value;
      }
      public string GetId() {
         string value = id;
         return value;
      }
      public void NQ(AVM row) {
         state = row.iK().wK("state").ToLower();
         id = row.iK().wK("id");
      }
      private string state = "UNKNOWN";
      private string id = null;
      public JobStatusHandler() {
      }
   }

   private sealed class ResultPager : IyW {
      private xVt.ResultReader reader;
      private readonly IcB<xRV> rows = new IcB<xRV>();

      public ResultPager(string jobsUrl, string jobId, string sessionId, string locator, int pageSize, xVt owner) {
         xZ request;
         string url;
         bool valid;
         request = new xZ(owner.R().iX(), gI.dn(owner.R()));
         request.a("NONE");
         url = "{0}/{1}/results?";
         url = Ec.eZ(url, new string[] { jobsUrl, jobId });
         // A page size below 1 falls back to 2000. Example: a size of 500 with a locator gives
         // '{jobsUrl}/{jobId}/results?maxRecords=500&locator=...'.
         valid = pageSize >= 1;
         if (!valid) {
            pageSize = 2000;
         }
         url = url + "maxRecords=" + pageSize + "&";
         valid = Ec.DA(locator);
         if (!valid) {
            url += "locator=" + Ec.Dg(locator);
         }
         request.vl(url);
         request.Yv("text/csv");
         request.S("Bearer " + sessionId);
         request.Ft(owner.logger);
         // ResultReader sends the request and passes the CSV text to an EL handler built on the
         // query context.
         reader = new xVt.ResultReader(request, new EL((Ek)new Eg(owner.R())), owner);
         reader.SetJobId(jobId);
         reader.SetPageProvider((IBH)owner.R().wA("pageprovider"));
      }
      public void lU() {
         reader.L();
      }
      public IcB<xRV> lo() {
         IcB<xRV> result = rows;
         return result;
      }
   }

   /// <summary>
   /// Cleared by ResultReader when more pages remain, so the job is not deleted before they are
   /// read.
   /// </summary>
   private bool deleteJobOnFinish = true;
   private sealed class ResultReader : xVD {
      private xVt owner;
      private string jobId = null;
      private IBH pageProvider = null;
      public ResultReader(xZ request, BH handler, xVt owner) : base(request, handler, owner.L()) {
         this.owner = owner;
      }
      public void SetJobId(string jobId) {
         this.jobId = jobId;
      }
      public void SetPageProvider(IBH provider) {
         this.pageProvider = provider;
      }
      /// <summary>
      /// A sforce-locator header that is empty or the text 'null' means there is no further page,
      /// so nothing is saved and the job is deleted as usual.
      /// </summary>
      public override void Nm(string name, string value) {
         base.Nm(name, value);
         bool skip = !name.ToLower().Equals("sforce-locator") || Ec.DA(value) || value.ToLower().Equals("null");
         if (!skip) {
            this.pageProvider.sU(this.jobId + "|" + value);
            owner.deleteJobOnFinish = false;
         }
      }
      /// <summary>
      /// If xJP.p returns the same array, the original slice is forwarded; otherwise the whole
      /// converted array is.
      /// </summary>
      public override void Nd(char[] buffer, int offset, int count) {
         char[] converted;
         bool skip = b == null;
         if (!skip) {
            skip = !owner.transformChars;
            if (!skip) {
               converted = xJP.p(buffer, offset, count);
               skip = !(converted == buffer);
               if (!skip) {
                  b.Ns(buffer, offset, count);
               } else {
                  b.Ns(converted, 0, converted.Length);
               }
            } else {
               b.Ns(buffer, offset, count);
            }
         }
      }
   }
}
}
