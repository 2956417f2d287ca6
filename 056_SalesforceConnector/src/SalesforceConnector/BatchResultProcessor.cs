/*
 * Downloads, tracks and reports Salesforce bulk query results. BulkBatchTracker turns parsed
 * batchInfo elements into per-batch maps of state, message and counts, decides when batches are
 * finished and writes one status row per batch. BulkResultDownloader takes "batch|result|url"
 * entries from a BlockingStringQueue and streams each result body into a numbered CSV file, using
 * requests from BulkRequestFactory. BulkQueryJob drives the JSON jobs/query endpoint: it creates a
 * job, polls its state until "jobcomplete", pages results with a locator, then deletes or aborts
 * the job. BulkHttpRequest sends those calls, decodes the body for a result handler and maps
 * failures to connector errors, while QueryMoreStep sends a SOAP queryMore and BulkBatchSubmitter
 * spreads metadata reads over a worker pool.
 */
using System;
using System.Collections.Generic;
using System.Threading;


namespace SalesforceConnector
{
  /// <summary>
  /// Worker that drains a shared queue of result entries; the error field is shared between Execute
  /// and the OnError and OnData callbacks, which run while a download is in progress.
  /// </summary>
  internal sealed class BulkResultDownloader : IOperation, IBulkResponseListener
  {
    /// <summary>
    /// index becomes the first part of every file name this instance writes, and resultCount,
    /// starting at zero, becomes the second part.
    /// </summary>
    public BulkResultDownloader(int index, BlockingStringQueue queue, string folder, BulkRequestFactory requestFactory)
    {
      this.index = index;
      resultCount = 0L;
      this.queue = queue;
      this.folder = folder;
      this.requestFactory = requestFactory;
    }
    
    public string GetErrorText()
    {
      string text = null;
      return text;
    }
    
    private void Log(string message)
    {
      // Log is a no-op until Execute has taken the logger from the connection.
      bool skip = logger == null;
      if (!skip) {
        logger.er(2, "[Salesforce|Batch] ", message);
      }
    }

    public void Execute(IExecutionContext context)
    {
      // The connection must be stored under "connection" in the context before Execute runs,
      // because the logger is taken from it.
      IConnection connection = (IConnection)context.Ar("connection");
      logger = connection.TM();
      // Each Dequeue waits at most 250, so the completion flag is checked again after every empty
      // wait; a null entry only means that the wait ended with nothing queued.
      while (!queue.IsComplete()) {
        string entry = queue.Dequeue(250L);
        string[] parts;
        string batchId, resultId, resultUrl, fileName;
        HttpBodyWriter request;
        System.Exception error;
        bool found = !(entry == null);
        if (!found) {
          continue;
        }
        // Parts 0, 1 and 2 of the entry are read as batch id, result id and result URL, so every
        // entry must carry at least three '|'-separated fields.
        parts = SafeStringUtil.kf(entry, "|");
        batchId = parts[0];
        resultId = parts[1];
        resultUrl = parts[2];
        string target = folder;
        // The name part is index, "_", resultCount and ".csv"; for example, downloader 2 names its
        // first result 2_0.csv and its second 2_1.csv.
        object[] nameParts = new object[] { index, "_", resultCount, ".csv" };
        fileName = SafeStringUtil.n(target, string.Concat(nameParts));
        Log("Starting download of result " + resultUrl + " into file " + fileName);
        // The writer field is replaced for each entry, so OnData always writes into the file that
        // belongs to the current result.
        this.writer = (IFileReader)FileBytes.m(context, fileName, 0, false);
        try {
          request = requestFactory.CreateRequest(resultUrl, null, context.IY());
          // The downloader passes itself as the IBulkResponseListener; OnError and OnData below
          // store any failure in the error field that is checked after the request.
          request.d((IBulkResponseListener)this);
          try {
            request.U();
          }
          catch (System.Exception ex) {
            // Only the first failure is kept: an error already recorded by a callback is not
            // overwritten by a later exception.
            error = ex;
            bool hasError = !(this.error == null);
            if (!hasError) {
              this.error = error;
            }
          }
          finally {
            request.O();
          }
        }
        finally {
          // Exceptions from this writer call are ignored, so they cannot replace the error from
          // the download itself.
          try {
            this.writer.IJ();
          }
          catch (System.Exception) {
          }
        }
        // Any recorded error ends Execute with an exception, so a later loop pass only runs after
        // an error-free download and the field never needs resetting.
        bool ok = this.error == null;
        if (!ok) {
          // Connector errors are rethrown unchanged, and any other exception is wrapped with the
          // download message.
          bool isConnectorError = this.error is ConfigurationError;
          if (isConnectorError) {
            throw (ConfigurationError)this.error;
          }
          throw new ConfigurationError("Salesforce", "Could not download bulk query response data: " + SafeStringUtil.qP(this.error), this.error);
        }
        // The counter advances only after a successful download, so file numbers stay contiguous.
        resultCount++;
        Log("Result " + resultId + " written into file " + fileName);
        // The file name, batch id and result id are set in the context before context.IM() is
        // called for this result.
        context.su("filename", fileName);
        context.su("batchid", batchId);
        context.su("resultid", resultId);
        context.IM();
      }
    }
    /// <summary>
    /// Code 0 is ignored, and only the first error is kept, so a later callback cannot hide the
    /// original cause.
    /// </summary>
    public void OnError(int code, string message)
    {
      bool skip = code == 0 || this.error != null;
      if (!skip) {
        this.error = new ConfigurationError("Salesforce", "Could not download bulk query response data: " + message);
      }
    }

    /// <summary>
    /// Only kind 1 carries body bytes. Once an error is set, later bytes are dropped, and a failed
    /// write becomes the error that Execute raises.
    /// </summary>
    public void OnData(int kind, byte[] data, int offset, int length)
    {
      bool ok = this.error == null;
      if (!ok) {
      }
      else {
        ok = !(kind == 1);
        if (!ok) {
          try {
            this.writer.K(data, offset, length);
          }
          catch (System.Exception ex) {
            this.error = ex;
          }
        }
      }
    }

    /// <summary>
    /// The remaining listener callbacks are left empty; the downloader reacts only to errors and
    /// body data.
    /// </summary>
    public void OnInfo(int code, string message)
    {
    }

    public void OnStart(string name, int code, string value)
    {
    }

    public void OnStatus(int code, string message)
    {
    }

    public void OnResponseHeader(string name, string value)
    {
    }

    public void OnRecord(int index, string name, string value)
    {
    }

    public void OnFlags(string name, bool[] flags)
    {
    }

    public void OnColumn(string name, string type, string value, string format, string extra, bool nullable)
    {
    }

    public void OnBinary(byte[] data, string name, string type, string value, bool[] flags)
    {
    }

    public void OnText(string text)
    {
    }

    public void OnFlag(int value)
    {
    }
    
    public void OnCount(int count)
    {
    }
    
    public void OnNamedValue(string name, int code, string value)
    {
    }

    private BlockingStringQueue queue;
    private BulkRequestFactory requestFactory;
    private string folder;
    /// <summary>
    /// Set per entry in Execute and written from OnData.
    /// </summary>
    private IFileReader writer;
    /// <summary>
    /// Shared by Execute and the callbacks; the first failure wins.
    /// </summary>
    private System.Exception error;
    private IMetadataCache logger;
    private int index;
    private long resultCount;
  }

  /// <summary>
  /// Builds per-batch state from batchInfo elements. The scratch fields collect one element's
  /// children, and OnElementEnd commits them into maps keyed by batch id.
  /// </summary>
  internal sealed class BulkBatchTracker : IBatchTracker
  {
    internal BulkBatchTracker(IExecutionContext context, BulkRequestFactory requestFactory, string batchesUrl)
    {
      this.syncRoot = new object();
      this.context = context;
      this.requestFactory = requestFactory;
      this.batchesUrl = batchesUrl;
      // The tracker is passed to BulkJobClient for both arguments; the element callbacks below
      // fill the batch maps.
      jobClient = new BulkJobClient(this, this);
    }
    
    private readonly object syncRoot;
    private IExecutionContext context;
    private BulkRequestFactory requestFactory;
    private string batchesUrl;
    private BulkJobClient jobClient;
    /// <summary>
    /// Latest text value given by SetCurrentValue, consumed when a child element closes.
    /// </summary>
    private string currentValue;
    /// <summary>
    /// batchId through processedCount are scratch values for the batchInfo element being parsed;
    /// they are reset at its start and committed at its end.
    /// </summary>
    private string batchId;
    private string batchState;
    private string stateMessage;
    private string failedCount;
    private string processedCount;

    private ConnectorTypeMap<string, string> batchStates = new ConnectorTypeMap<string, string>();
    private ConnectorTypeMap<string, string> batchMessages = new ConnectorTypeMap<string, string>();
    /// <summary>
    /// A value of -1 means the batch's results have not been counted yet; otherwise it is the
    /// number of results still to download.
    /// </summary>
    private ConnectorTypeMap<string, int> resultCounts = new ConnectorTypeMap<string, int>();
    private ConnectorTypeMap<string, int> processedCounts = new ConnectorTypeMap<string, int>();
    private ConnectorTypeMap<string, int> failedCounts = new ConnectorTypeMap<string, int>();
    
    /// <summary>
    /// Returns the first Completed batch whose result count is still -1, so each batch is handed
    /// out once; after SetBatchResultCount stores, for example, 2, the batch is skipped. Returns
    /// null when no batch qualifies.
    /// </summary>
    public string FindCompletedBatch()
    {
      DictionaryCursor cursor = SafeStringUtil.qW<string, string>(this.batchStates);
      while (cursor.oJ()) {
        string id = (string)cursor.ow();
        string state = this.batchStates.U(id);
        bool completed = state.Equals("Completed");
        if (completed) {
          int count = this.resultCounts.U(id);
          if (count == -1) {
            return id;
          }
        }
      }
      return null;
    }

    public void SetBatchResultCount(string id, int count)
    {
      this.resultCounts.hA(id, count);
    }

    /// <summary>
    /// Reads the stored count and writes it back one lower; with 3 results, three calls bring it to
    /// 0, which AllBatchesComplete requires for a Completed batch.
    /// </summary>
    public void DecrementBatchResultCount(string id)
    {
      this.resultCounts.hA(id, this.resultCounts.U(id) - 1);
    }

    /// <summary>
    /// Polls batchesUrl + id every interval until the parsed state of that batch is NotProcessed. A
    /// timeout of -1 disables the deadline; otherwise the deadline is the clock value at entry plus
    /// timeout.
    /// </summary>
    public void WaitForPkChunkingStart(string id, int timeout, int interval)
    {
      long deadline = SystemClock.U() + timeout;
      this.jobClient.a();
      this.jobClient.t(false);
      string url = this.batchesUrl + id;
      bool chunked = false;
      while (!chunked && (timeout == -1 || !(SystemClock.U() > deadline))) {
        SafeStringUtil.y(this.syncRoot, interval);
        HttpBodyWriter request = this.requestFactory.CreateRequest(url, null, this.context.IY());
        try {
          ISamlHttpClient client = new ISamlHttpClient();
          this.jobClient.L(client.j(request));
          // The ContainsKey check covers responses that have not yet produced a state for this id.
          bool notProcessed = this.batchStates.ContainsKey(id) && this.batchStates.U(id).Equals("NotProcessed");
          if (notProcessed) {
            chunked = true;
          }
        }
        finally {
          request.O();
        }
      }
      // Reached only when the deadline passed before the batch showed NotProcessed.
      if (!chunked) {
        throw new ConfigurationError("Salesforce", "Timed out waiting PK chunking to initialize.");
      }
    }

    /// <summary>
    /// Sends one request to batchesUrl and hands the response to the job client, the same sequence
    /// as one polling round above but for the whole batch list instead of one batch id.
    /// </summary>
    public void SubmitChunkingJob()
    {
      this.jobClient.a();
      this.jobClient.t(false);
      HttpBodyWriter request = this.requestFactory.CreateRequest(this.batchesUrl, null, this.context.IY());
      try {
        ISamlHttpClient client = new ISamlHttpClient();
        this.jobClient.L(client.j(request));
      }
      finally {
        request.O();
      }
    }

    /// <summary>
    /// True only when every batch is Completed, Failed or NotProcessed and every Completed batch
    /// has a result count of 0. A Completed batch still at -1, or with results left, keeps this
    /// false. An empty map gives true.
    /// </summary>
    public bool AllBatchesComplete()
    {
      DictionaryCursor cursor = SafeStringUtil.qW<string, string>(this.batchStates);
      while (cursor.oJ()) {
        string id = (string)cursor.ow();
        string state = this.batchStates.U(id);
        bool finished = state.Equals("Completed") || state.Equals("Failed") || state.Equals("NotProcessed");
        if (!finished) {
          return false;
        }
        if (state.Equals("Completed")) {
          int count = this.resultCounts.U(id);
          if (count != 0) {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Writes one nine-column row per tracked batch and counts Completed and NotProcessed batches
    /// as successes; when none succeeded, including when no batches are tracked, the query fails as
    /// a whole.
    /// </summary>
    public void ReportBatchStatuses(IBulkSession session, string jobId, string objectName)
    {
      IStatusReporter reporter = session.v();
      int successCount = 0;
      DictionaryCursor cursor = SafeStringUtil.qW<string, string>(this.batchStates);
      while (cursor.oJ()) {
        string id = (string)cursor.ow();
        string state = this.batchStates.U(id);
        // Batches without a stored message or count fall back to null and 0.
        string message = this.batchMessages.ContainsKey(id) ? this.batchMessages.U(id) : null;
        int processed = this.processedCounts.ContainsKey(id) ? this.processedCounts.U(id) : 0;
        int failed = this.failedCounts.ContainsKey(id) ? this.failedCounts.U(id) : 0;
        ResultList row = new ResultList(9);
        string suffix;
        bool flag = !state.Equals("Completed");
        if (!flag) {
          successCount++;
          // A Completed batch with no failed rows is reported as READ with its processed count.
          flag = !(failed == 0);
          if (!flag) {
            row.Add("true");
            row.Add("0");
            row.Add("");
            row.Add("READ");
            row.Add(string.Concat((object)processed));
            row.Add(id);
            row.Add(objectName);
            row.Add(jobId);
            row.Add("");
          }
          else {
            // With failed rows the batch is reported as DROPPED; for example, 3 failures give "3
            // failed rows", followed by ": " and the message when the Pd check allows it.
            suffix = SafeStringUtil.Pd(message) ? ": " + message : "";
            row.Add("false");
            row.Add("1");
            row.Add(string.Concat((object)failed, (object)" failed rows", (object)suffix));
            row.Add("DROPPED");
            row.Add(string.Concat((object)processed));
            row.Add(id);
            row.Add(objectName);
            row.Add(jobId);
            row.Add("");
          }
        }
        else {
          // NotProcessed counts as a success but is reported as CANCELED with zero processed rows.
          flag = !state.Equals("NotProcessed");
          if (!flag) {
            successCount++;
            row.Add("true");
            row.Add("0");
            row.Add("Batch was canceled by Salesforce");
            row.Add("CANCELED");
            row.Add("0");
            row.Add(id);
            row.Add(objectName);
            row.Add(jobId);
            row.Add("");
          }
          else {
            // Every other state, Failed or still unfinished, becomes a FAILED row with code 2 and
            // the stored message.
            row.Add("false");
            row.Add("2");
            row.Add(message);
            row.Add("FAILED");
            row.Add("0");
            row.Add(id);
            row.Add(objectName);
            row.Add(jobId);
            row.Add("");
          }
        }
        // Connector errors from the reporter pass through unchanged; anything else is wrapped with
        // the bulk query message.
        try {
          reporter.S(row);
        }
        catch (ConfigurationError) {
          throw;
        }
        catch (System.Exception ex) {
          throw new ConfigurationError("Salesforce", "Could not report status of bulk query: " + SafeStringUtil.qP(ex), ex);
        }
      }
      bool anySuccess = !(successCount == 0);
      if (!anySuccess) {
        throw new ConfigurationError("Salesforce", "Could not execute bulk query, all batches were unsuccessful. Check LastResultInfo#TEMP for more information.");
      }
    }

    /// <summary>
    /// The remaining parser callbacks are left empty; only element start, element end and
    /// SetCurrentValue affect the maps.
    /// </summary>
    public void OnBatchStart(string value)
    {
    }

    public void OnBatchEnd(string value)
    {
    }

    public void OnBatchError(int code, string message)
    {
    }

    public void OnBatchList(string name, string[] values)
    {
    }

    public void OnWhitespace(string value)
    {
    }

    public void OnEvdeFen(string value)
    {
    }

    public void OnComment(string value)
    {
    }

    public void OnAttribute(string name, string value)
    {
    }

    public void OnNamespace(string prefix, string uri)
    {
    }

    public void SetCurrentValue(string value)
    {
      this.currentValue = value;
    }

    public void OnElementStart(string namespaceUri, string name, string qualifiedName, bool isEmpty)
    {
      // Clearing the scratch values at each batchInfo start stops values from the previous batch
      // leaking into a batch that omits a child element.
      bool flag = !name.Equals("batchInfo");
      if (!flag) {
        this.batchId = "";
        this.batchState = "";
        this.stateMessage = "";
        this.processedCount = "";
        this.failedCount = "";
      }
    }

    public void OnElementEnd(string namespaceUri, string name, string qualifiedName, bool isEmpty)
    {
      bool flag = !name.Equals("batchInfo");
      if (!flag) {
        // -1 is stored only for a new batch id, so a count that was already set or decremented
        // survives later refreshes of the same batch.
        flag = this.resultCounts.ContainsKey(this.batchId);
        if (!flag) {
          this.resultCounts.hA(this.batchId, -1);
        }
        this.batchStates.hA(this.batchId, this.batchState);
        this.batchMessages.hA(this.batchId, SafeStringUtil.yi(this.stateMessage, ""));
        // A processed or failed count that cannot be parsed is stored as 0 instead of aborting the
        // parse.
        try {
          this.processedCounts.hA(this.batchId, SafeStringUtil.yk(this.processedCount, 0));
        }
        catch (System.Exception) {
          this.processedCounts.hA(this.batchId, 0);
        }
        try {
          this.failedCounts.hA(this.batchId, SafeStringUtil.yk(this.failedCount, 0));
        }
        catch (System.Exception) {
          this.failedCounts.hA(this.batchId, 0);
        }
      }
      else {
        // Child elements copy the latest text value into the matching scratch field; elements with
        // any other name are ignored.
        flag = !name.Equals("id");
        if (!flag) {
          this.batchId = this.currentValue;
        }
        else {
          flag = !name.Equals("state");
          if (!flag) {
            this.batchState = this.currentValue;
          }
          else {
            flag = !name.Equals("stateMessage");
            if (!flag) {
              this.stateMessage = this.currentValue;
            }
            else {
              flag = !name.Equals("numberRecordsProcessed");
              if (!flag) {
                this.processedCount = this.currentValue;
              }
              else {
                flag = !name.Equals("numberRecordsFailed");
                if (!flag) {
                  this.failedCount = this.currentValue;
                }
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// String queue guarded by syncRoot. The completion flag is volatile and set without the lock, so
  /// consumers can see Complete while items are still queued.
  /// </summary>
  internal sealed class BlockingStringQueue
  {    
    public void Complete()
    {
      this.completed = true;
    }

    public bool IsComplete()
    {
      bool result = this.completed;
      return result;
    }
    
    public void Enqueue(string item)
    {
      // Monitor.Enter with lockTaken ensures Exit is called only when the lock was actually
      // acquired.
      bool lockTaken = false;
      object lockObject = default(object);
      try {
        System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
        this.items.Enqueue(item);
      }
      finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(lockObject);
        }
      }
    }

    /// <summary>
    /// Waits under the lock until an item arrives or the clock passes now + timeout; with timeout
    /// 250, an empty queue returns null once 250 has elapsed. Items come out in FIFO order.
    /// </summary>
    public string Dequeue(long timeout)
    {
      object lockObject = default(object);
      long deadline = SystemClock.U() + timeout;
      bool lockTaken = false;
      string item;
      try {
        System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
        while (SystemClock.U() <= deadline && this.items.Count == 0) {
          try {
            // ConfigurationError from this wait step is ignored, so the loop simply checks the
            // deadline and count again.
            SafeStringUtil.S(this.syncRoot, 50, true);
          }
          catch (ConfigurationError) {
          }
        }
        bool empty = this.items.Count == 0;
        if (!empty) {
          item = (string)this.items.Dequeue();
        }
        else {
          item = null;
        }
      }
      finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(lockObject);
        }
      }
      return item;
    }

    private readonly object syncRoot = new object();
    /// <summary>
    /// Volatile, so a Complete call on one thread is seen by IsComplete on another.
    /// </summary>
    private volatile bool completed;
    private System.Collections.Queue items = new System.Collections.Queue();
  }

  internal sealed class BulkRequestFactory
  {
    public BulkRequestFactory(string sessionId, bool compression, bool pkChunking, string chunkSize)
    {
      this.sessionId = sessionId;
      this.compression = compression;
      this.pkChunking = pkChunking;
      // Built once, so every request from this factory carries the same "chunkSize=" header value.
      this.chunkingHeader = "chunkSize=" + SafeStringUtil.yi(chunkSize, "100000");
    }
    
    private string sessionId;
    private bool pkChunking;
    private bool compression;
    private string chunkingHeader;
    
    public bool IsPkChunkingEnabled()
    {
      bool result = this.pkChunking;
      return result;
    }

    /// <summary>
    /// Every request gets the X-SFDC-Session header. The content type is set only when the Pd check
    /// on it fails, and the PK chunking header is added only when chunking was enabled in the
    /// constructor.
    /// </summary>
    public HttpBodyWriter CreateRequest(string url, string contentType, IOptionBag options)
    {
      HttpRequest builder = new HttpRequest(options);
      builder.XN(url);
      HttpBodyWriter request;
      bool flag = SafeStringUtil.Pd(contentType);
      if (!flag) {
        builder.Ib(contentType);
      }
      builder.E("X-SFDC-Session", this.sessionId);
      flag = !this.pkChunking;
      if (!flag) {
        builder.E("Sforce-Enable-PKChunking", this.chunkingHeader);
      }
      // The compression setting from the constructor is passed to every body writer.
      request = new HttpBodyWriter(builder, this.compression);
      return request;
    }
  }

  internal class BulkQueryJob : SalesforceSoapClient, IOperation
  {
    private IExecutionContext context;
    private string jobsUrl;
    private IMetadataCache log;
    private string jobId;
    /// <summary>
    /// Set in Execute and returned by GetSessionId, which BulkLocatorRequest uses as its
    /// replacement argument.
    /// </summary>
    private string decoderReplacement;

    public string GetErrorText()
    {
      string text = null;
      return text;
    }

    public IExecutionContext GetContext()
    {
      IExecutionContext result = this.context;
      return result;
    }

    public void Execute(IExecutionContext executionContext)
    {
      // The context must be stored before EnsureSession and the helpers below run, because
      // GetContext and StartJob read it.
      context = executionContext;
      EnsureSession(context);
      decoderReplacement = SalesforceSoapClient.GetDecoderReplacement(executionContext);
      ConfigProvider connection = (ConfigProvider)context.Ar("connection");
      string apiVersion = "v" + connection.sG("apiversion");
      this.log = connection.TM();

      // The base URL is taken from ServerUrl at the "/Soap/" index; with apiversion 58.0 the
      // format produces {base}/data/v58.0/jobs/query.
      string baseUrl = ColumnPathHelper.d(ServerUrl, 0, ServerUrl.IndexOf("/Soap/"));
      jobsUrl = SafeStringUtil.kB("{0}/data/{1}/jobs/query", new string[]
      {
          baseUrl, apiVersion
      });

      int pollingInterval = SafeStringUtil.yk(executionContext.AX("BulkPollingInterval"), 500);
      // BulkQueryTimeout is scaled by 60 × 10,000,000, so a setting of 25 becomes 15,000,000,000,
      // compared against the DateFormatter clock difference in WaitForJob.
      long timeout = SafeStringUtil.yt(executionContext.AX("BulkQueryTimeout"), 25L) * 60L * 10000000L;
      int pageSize = connection.YM("BulkPageSize", 2000);
      // A rows@next value is read as a job id and a locator at parts 0 and 1, the same
      // "id|locator" shape that BulkLocatorRequest produces; in that case paging resumes on the
      // existing job instead of starting a new one.
      string nextPage = context.AX("rows@next");
      bool flag;
      try {
        flag = !SafeStringUtil.Pd(nextPage);
        if (!flag) {
          StartJob(pollingInterval, timeout);
          FetchResults(null, pageSize);
        }
        else {
          string[] parts = SafeStringUtil.kf(nextPage, "|");
          jobId = parts[0];
          FetchResults(parts[1], pageSize);
        }
      }
      catch (System.Exception ex) {
        // Every failure leaves Execute as a ConfigurationError with code "500" and the error's
        // message.
        throw new ConfigurationError("500", SafeStringUtil.qP(ex));
      }
      finally {
        // Cleanup runs only while deleteJobOnFinish is true and a job id is known;
        // BulkLocatorRequest clears the flag when a further page exists, so the job is kept for
        // the next call.
        flag = !deleteJobOnFinish || jobId == null;
        if (!flag) {
          SaveSessionState((ConfigProvider)executionContext.Ar("connection"), jobId, ((ExecutionResult)context.Ar("query")).i().b());
          try {
            // A ConnectionException during the final DELETE is ignored, so it cannot replace the
            // outcome of the query.
            EndJob(jobId, false);
          }
          catch (ConnectionException) {
          }
        }
      }
    }
    /// <summary>
    /// Runs one page fetch through PageRunner and raises the first error it collected; connector
    /// errors keep their type, and anything else is wrapped with code "500".
    /// </summary>
    private void FetchResults(string locator, int pageSize)
    {
      IPageFetcher fetcher;
      PageRunner runner;
      ItemList<ConnectionException> errors;
      bool flag;
      try {
        fetcher = new BulkQueryJob.ResultPageFetcher(jobsUrl, jobId, this.SessionId, locator, pageSize, this);
        runner = new PageRunner((ConfigProvider)context.Ar("connection"), fetcher);
        runner.CI();
        errors = runner.j();
        flag = errors.Pk() <= 0;
        if (!flag) {
          throw errors.lM(0);
        }
      }
      catch (System.Exception ex) {
        flag = !(ex is ConfigurationError);
        if (!flag) {
          throw (ConfigurationError)ex;
        }
        throw new ConfigurationError("500", SafeStringUtil.qP(ex));
      }
    }
    /// <summary>
    /// Posts a JSON body holding operation and query to jobsUrl, takes the new job id from the
    /// parsed response, then blocks in WaitForJob until the job is complete.
    /// </summary>
    private void StartJob(int pollingInterval, long timeout)
    {
      HttpRequest builder = new HttpRequest(context.IY());
      builder.Ip("NONE");
      builder.XN(jobsUrl);
      builder.Ib("application/json");
      builder.m("application/json");
      builder.II("Bearer " + this.SessionId);
      bool includeDeleted = IsDeletedOrArchived(context.IY(), (ExecutionResult)context.Ar("query"));
      // queryAll is chosen when IsDeletedOrArchived reports that the query reaches deleted or
      // archived rows.
      string operation = includeDeleted ? "queryAll" : "query";
      JsonDocument body = new JsonDocument();
      body.n("/json/operation", operation, JsonPathKeys<JsonPathOption>.A);
      body.n("/json/query", context.AX("query"), JsonPathKeys<JsonPathOption>.A);
      BulkQueryJob.JobInfoReader reader = new BulkQueryJob.JobInfoReader();
      SoapEnvelope envelope = new SoapEnvelope(context);
      envelope.g("/json");
      envelope.n(reader);
      BulkHttpRequest request = new BulkHttpRequest(builder, envelope, SalesforceSoapClient.GetDecoderReplacement(context));
      request.WriteBody(body.ToString());
      request.Post();
      // jobId must be set before WaitForJob, because the polling URL is jobsUrl/jobId.
      jobId = reader.GetId();
      WaitForJob(builder, envelope, reader, pollingInterval, timeout);
    }
    /// <summary>
    /// Reuses the creation builder, pointed at jobsUrl/jobId, and GETs the job every
    /// pollingInterval until the lowercased state is "jobcomplete". The loop also stops if the
    /// state becomes null.
    /// </summary>
    private void WaitForJob(HttpRequest builder, SoapEnvelope envelope, BulkQueryJob.JobInfoReader reader, int pollingInterval, long timeout)
    {
      // Starting at "UNKNOWN" makes the first pass skip the failure checks and go straight to a
      // poll.
      string state = "UNKNOWN";
      string url = jobsUrl + "/" + jobId;
      builder.XN(url);
      long started = DateFormatter.d().S();
      while (state != null && !state.Equals("jobcomplete")) {
        bool flag = DateFormatter.d().S() - started <= timeout;
        // After the timeout, a job that is still inprogress or uploadcomplete is aborted before
        // the timeout exception is thrown; a job in any other state is left as is.
        if (!flag) {
          flag = !"inprogress".Equals(state) && !"uploadcomplete".Equals(state);
          if (!flag) {
            flag = this.log == null;
            if (!flag) {
              this.log.er(2, "QueryBulkV2", "Abort job with jobId=" + jobId);
            }
            EndJob(jobId, true);
          }

          throw ErrorMessages.CreateException("QueryException", "Bulk query timeout expired.");
        }
        // "aborted" or "failed" ends polling at once with the state in the message.
        flag = !state.Equals("aborted") && !state.Equals("failed");
        if (!flag) {
          throw ErrorMessages.CreateException("500", SafeStringUtil.kP("Query failed with state: [{0}]", state));
        }
        this.WaitMilliseconds(pollingInterval);
        envelope.Br();
        new BulkHttpRequest(builder, envelope, SalesforceSoapClient.GetDecoderReplacement(context)).Get();
        state = reader.GetState();
      }
    }
    /// <summary>
    /// abort true sends PATCH with {"state":"Aborted"}; otherwise DELETE is sent with a null body.
    /// No result handler is attached, so the response text is discarded.
    /// </summary>
    private void EndJob(string id, bool abort)
    {
      HttpRequest builder = new HttpRequest(context.IY());
      builder.Ip("NONE");
      builder.XN(jobsUrl + "/" + id);
      builder.Ib("application/json");
      builder.m("application/json");
      builder.II("Bearer " + this.SessionId);
      string body = null;
      JsonDocument json;
      bool flag = !abort;
      if (!flag) {
        json = new JsonDocument();
        json.n("/json/state", "Aborted", JsonPathKeys<JsonPathOption>.A);
        body = json.ToString();
      }
      BulkHttpRequest request = new BulkHttpRequest(builder, null, SalesforceSoapClient.GetDecoderReplacement(context));
      request.WriteBody(body);
      flag = !abort;
      if (!flag) {
        request.Patch();
      }
      else {
        request.Delete();
      }
    }

      public string GetSessionId()
      {
        string result = this.decoderReplacement;
        return result;
      }
      /// <summary>
      /// Stays true unless a response carries a usable Sforce-Locator header.
      /// </summary>
      private bool deleteJobOnFinish = true;

      public BulkQueryJob()
      {
      }

      /// <summary>
      /// Holds the state and id of the last job response; ReadJobInfo lowercases the state, which
      /// is why WaitForJob compares against lowercase names.
      /// </summary>
      private sealed class JobInfoReader : IResponseHandler
      {
          public string GetState()
          {
              string result = this.state;
              return result;
          }

          public string GetId()
          {
              string result = this.id;
              return result;
          }

          public void ReadJobInfo(IExecutionContext context)
          {
              state = context.IN().Gk("state").ToLower();
              id = context.IN().Gk("id");
          }

          private string state = "UNKNOWN";
          private string id = null;

          public JobInfoReader()
          {
          }
      }

      private sealed class BulkLocatorRequest : BulkHttpRequest
      {
          private BulkQueryJob owner;
          private string batchId = null;
          private IPageProvider locatorSink = null;

          public BulkLocatorRequest(HttpRequest builder, IResultHandler handler, BulkQueryJob owner) : base(builder, handler, owner.GetSessionId())
          {
              this.owner = owner;
          }

          public void SetBatchId(string id)
          {
              this.batchId = id;
          }

          public void SetLocatorSink(IPageProvider sink)
          {
              this.locatorSink = sink;
          }

          /// <summary>
          /// The header name is compared case-insensitively. A locator value that is blank by the
          /// Pd check or the literal "null" means no further page, so the job stays marked for
          /// deletion.
          /// </summary>
          public override void OnResponseHeader(string name, string value)
          {
              base.OnResponseHeader(name, value);
              bool skip = !name.ToLower().Equals("sforce-locator") || SafeStringUtil.Pd(value) || value.ToLower().Equals("null");
              if (!skip) {
                  // The page provider receives "jobId|locator", and the job is kept so the next
                  // call can resume from that locator.
                  this.locatorSink.Mk(this.batchId + "|" + value);
                  this.owner.deleteJobOnFinish = false;
              }
          }
      }

      private sealed class ResultPageFetcher : IPageFetcher
      {
          private BulkQueryJob.BulkLocatorRequest request;
          private readonly ItemList<IOptionBag> pages = new ItemList<IOptionBag>();

          /// <summary>
          /// Builds jobsUrl/jobId/results?maxRecords=N&amp;; a pageSize below 1 becomes 2000, so 0
          /// gives maxRecords=2000&amp;, and a locator is appended after the '&amp;' when the Pd
          /// check on it fails.
          /// </summary>
          public ResultPageFetcher(string jobsUrl, string jobId, string sessionId, string locator, int pageSize, BulkQueryJob owner)
          {
              HttpRequest builder = new HttpRequest(owner.GetContext().IY());
              builder.Ip("NONE");
              string format = "{0}/{1}/results?";
              string url;
              string[] args = new string[]
          {
            jobsUrl, jobId
          };
              url = SafeStringUtil.kB(format, args);
              bool flag = pageSize >= 1;
              if (!flag) {
                  pageSize = 2000;
              }
              object[] parts = new object[]
          {
            url, "maxRecords=", pageSize, "&"
          };
              url = string.Concat(parts);
              flag = SafeStringUtil.Pd(locator);
              if (!flag) {
                  url = url + "locator=" + SafeStringUtil.Pt(locator);
              }
              builder.XN(url);
              builder.Ib("text/csv");
              builder.II("Bearer " + sessionId);
              // The CSV body is decoded and fed to a CsvChunkReader over the context's connection
              // stream.
              this.request = new BulkQueryJob.BulkLocatorRequest(builder, new CsvChunkReader(new ConnectionStream(owner.GetContext())), owner);
              this.request.SetBatchId(jobId);
              // The job id is attached as the batch id, so locators pushed to the page provider
              // carry it as their first part.
              this.request.SetLocatorSink((IPageProvider)owner.GetContext().Ar("pageprovider"));
          }

          public void Run()
          {
              this.request.Get();
          }

          public ItemList<IOptionBag> GetPages()
          {
              ItemList<IOptionBag> result = this.pages;
              return result;
          }
      }
  }

  internal class BulkHttpRequest : HttpRequestBase, IHttpListener, ICharWriter
  {
    /// <summary>
    /// The decoder starts with the builder's charset; a Content-Type header carrying a charset
    /// replaces it in OnResponseHeader.
    /// </summary>
    public BulkHttpRequest(HttpRequest builder, IResultHandler handler, string replacement) {
      this.resultHandler = handler;
      this.requestBuilder = builder;
      this.request = new HttpBodyWriter(builder);
      this.request.b(this);
      this.replacement = replacement;
      this.decoder = new StreamTextDecoder(4096, builder.i(), this.replacement, this);
    }
    protected internal HttpBodyWriter request;
    protected internal HttpRequest requestBuilder;
    protected internal IResultHandler resultHandler;
    /// <summary>
    /// Holds a failure recorded in OnData; Send reports it after the request finishes.
    /// </summary>
    protected internal System.Exception exception = null;
    protected internal IBulkErrorHandler errorHandler;
    /// <summary>
    /// Keeps the start of the response body for the error handler.
    /// </summary>
    protected internal ByteBuffer2 buffer = new ByteBuffer2();
    
    private StreamTextDecoder decoder;
    private int maxBufferSize = 1024;
    private string replacement;
    
    public void Get()
    {
      this.Send("GET");
    }

    public void Post()
    {
      this.Send("POST");
    }

    public void Delete()
    {
      this.Send("DELETE");
    }

    public void Patch()
    {
      this.Send("PATCH");
    }

    /// <summary>
    /// A failure during the request is reported and ends Send; otherwise any exception recorded
    /// during decoding is reported. With no handler and no error, nothing happens.
    /// </summary>
    public void Send(string method)
    {
      try {
        this.request.U(method);
      }
      catch (System.Exception ex) {
        this.ReportError(ex);
        return;
      }
      finally {
        this.request.O();
      }
      this.ReportError(this.exception);
    }
    /// <summary>
    /// With an error handler, the handler receives the request details, the buffered body bytes and
    /// the wrapped error, or null; without one, a non-null error is thrown after wrapping.
    /// </summary>
    private void ReportError(System.Exception error)
    {
      bool noHandler = this.errorHandler == null;
      if (!noHandler) {
        this.errorHandler.o(this.request.i(), this.buffer.n(), error == null ? null : this.WrapException(error));
      }
      else {
        bool noError = error == null;
        if (!noError) {
          throw this.WrapException(error);
        }
      }
    }
    /// <summary>
    /// ConnectionException is returned as is, and StringPairWrapper and OrderItemException are
    /// rethrown directly. Other connector errors become ConnectionException when the yS check
    /// matches "Connection reset", a "401" StringPairWrapper when it matches "HTTP protocol error.
    /// 401", and stay unchanged otherwise; non-connector exceptions become SalesforceJobException.
    /// </summary>
    private ConfigurationError WrapException(System.Exception error)
    {
      string message;
      ConfigurationError result;
      bool flag = !(error is ConnectionException);
      if (!flag) {
        result = (ConnectionException)error;
      }
      else {
        flag = !(error is StringPairWrapper);
        if (!flag) {
          throw (StringPairWrapper)error;
        }
        flag = !(error is OrderItemException);
        if (!flag) {
          throw (OrderItemException)error;
        }
        flag = !(error is ConfigurationError);
        if (!flag) {
          message = SafeStringUtil.qP(error);
          flag = !SafeStringUtil.yS(message, "Connection reset", true);
          if (!flag) {
            result = new ConnectionException("", message);
          }
          else {
            flag = !SafeStringUtil.yS(message, "HTTP protocol error. 401", true);
            if (!flag) {
              result = new StringPairWrapper("401", SafeStringUtil.qP(error));
            }
            else {
              result = (ConfigurationError)error;
            }
          }
        }
        else {
          result = new SalesforceJobException(SafeStringUtil.Pd(SafeStringUtil.qP(error)) ? SafeStringUtil.qG(error) : SafeStringUtil.qP(error));
        }
      }
      return result;
    }
    public void WriteBody(string body)
    {
      this.request.a(body);
    }
    public void SetResultHandler(IResultHandler handler)
    {
      this.resultHandler = handler;
    }

    public void OnInfo(int code, string message)
    {
    }

    public void OnStart(string name, int code, string value)
    {
    }

    public void OnError(int code, string message)
    {
    }

    public void OnCount(int count)
    {
    }

    public void OnStatus(int code, string message)
    {
    }

    public virtual void OnResponseHeader(string name, string value)
    {
      string charset;
      bool flag = !SafeStringUtil.yA(name, "Content-Type");
      if (!flag) {
        flag = this.errorHandler == null;
        if (!flag) {
          this.errorHandler.o(value);
        }
        // For a value such as "text/csv; charset=UTF-8; x", the text 8 characters past "charset"
        // ("charset=") is taken and cut at the next ';', giving "UTF-8".
        flag = !value.ToLower().Contains("charset");
        if (!flag) {
          charset = ColumnPathHelper.TP(value, value.IndexOf("charset") + 8);
          flag = !charset.Contains(";");
          if (!flag) {
            charset = ColumnPathHelper.d(charset, 0, charset.IndexOf(";"));
          }
          // The name windows-31j is replaced by shift_jis before the decoder is created.
          flag = !SafeStringUtil.yA(charset, "windows-31j");
          if (!flag) {
            charset = "shift_jis";
          }
          // If the decoder cannot be created, the previous decoder stays in use.
          try {
            this.decoder = new StreamTextDecoder(4096, charset, this.replacement, this);
          }
          catch (System.Exception) {
          }

        }
      }
    }

    public void OnRecord(int index, string name, string value)
    {
    }
    

    public void OnFlags(string name, bool[] flags)
    {
    }

    public void OnColumn(string name, string type, string value, string format, string extra, bool nullable)
    {
    }

    public void OnNamedValue(string name, int code, string value)
    {
    }

    public void OnData(int kind, long position, int length, byte[] data)
    {
      // Only kind 1 carries body bytes. Up to maxBufferSize, the bytes are also kept in buffer for
      // error reporting, and decoding stops once an exception has been recorded so that the first
      // failure is kept.
      bool flag = !(kind == 1);
      if (!flag) {
        try {
          flag = this.buffer.U() >= this.maxBufferSize;
          if (!flag) {
            this.buffer.d(data);
          }
          flag = !(this.exception == null);
          if (!flag) {
            this.decoder.U(data, 0, data.Length);
          }
        }
        catch (System.Exception ex) {
          this.exception = ex;
        }
      }
    }

    public void OnFlag(int value)
    {
    }

    public void OnText(string text)
    {
    }

    public void OnBinary(byte[] data, string name, string type, string value, bool[] flags)
    {
    }

    /// <summary>
    /// Decoded characters go to the result handler when one is set and are dropped otherwise.
    /// </summary>
    public void OnChars(char[] chars, int offset, int count)
    {
      bool flag = this.resultHandler == null;
      if (!flag) {
        this.resultHandler.WriteCharRange(chars, offset, count);
      }
    }
    
    public void Close()
    {
      this.request.O();
    }
  }

  internal class QueryMoreStep : SalesforceSoapClient, IOperation
  {
    public string GetErrorText()
    {
      string text = null;
      return text;
    }
    /// <summary>
    /// Requires querylocator and query, builds a SOAP queryMore envelope with optional batch size
    /// and AllOrNone headers, and parses the response either as passthrough output or through
    /// QueryResultParser.
    /// </summary>
    public void Execute(IExecutionContext context)
    {
      string header, parentRowsKey, bindingsKey;
      bool passthrough;
      IResultWriter writer;
      QueryResultParser parser;
      bool isJoin;
      object parentRows, bindings;
      bool flag = !SafeStringUtil.Pd(context.AX("querylocator"));
      if (!flag) {
        throw ErrorMessages.CreateException("QueryException", "The 'querylocator' input attribute must be specified.");
      }
      flag = !SafeStringUtil.Pd(context.AX("query"));
      if (!flag) {
        throw ErrorMessages.CreateException("QueryException", "The 'query' input attribute must be specified.");
      }
      this.m = context;
      header = null;
      this.EnsureSession(context);
      this.EnvelopeWriter.v(this.GetNamespaceUri(context));
      this.EnvelopeWriter.qt("");
      this.EnvelopeWriter.qn(this.ServerUrl);
      this.EnvelopeWriter.E("queryMore");
      flag = SafeStringUtil.Pd(context.AX("batchsize"));
      if (!flag) {
        header = this.EnvelopeWriter.K();
        // For example, batchsize 500 adds <QueryOptions><batchSize>500</batchSize></QueryOptions>
        // to the header text.
        header = header + "<QueryOptions><batchSize>" + context.AX("batchsize") + "</batchSize></QueryOptions>";
        this.EnvelopeWriter.a(header);
      }
      this.WriteCallOptions(context, this.EnvelopeWriter, context.AX("calloptionsclient"));
      this.EnvelopeWriter.S("queryLocator", context.AX("querylocator"));
      this.EnvelopeWriter.c(this.GetNamespaceUri(context));
      header = this.EnvelopeWriter.K();
      header += this.BuildSessionHeader(context, this.SessionId);
      // The AllOrNone header is added only when the setting parses to true; string.Concat writes
      // that bool as "True".
      flag = SafeStringUtil.Pd(context.AX("AllOrNone")) || !SafeStringUtil.yH(context.AX("AllOrNone"), false);
      if (!flag) {
        object[] parts = new object[]
    {
      header, "<AllOrNoneHeader><allOrNone>", SafeStringUtil.yH(context.AX("AllOrNone"), false), "</allOrNone></AllOrNoneHeader>"
    };
        header = string.Concat(parts);
      }
      this.EnvelopeWriter.a(header);
      // Both keys are formatted with rows@next, so the parent rows and bindings saved for this
      // page are found by the same locator value.
      parentRowsKey = SafeStringUtil.kP(QueryResultParser.ParentRowKeyFormat, context.AX("rows@next"));
      bindingsKey = SafeStringUtil.kP(QueryResultParser.ParentRowDictFormat, context.AX("rows@next"));
      passthrough = SafeStringUtil.yH(context.AX(""), false);
      flag = !passthrough;
      if (!flag) {
        writer = this.CreatePassthroughOutput();
      }
      else {
        parser = new QueryResultParser(context);
        parser.SetAttributeSpec(context.AX("aliasmapping"));
        parser.SetBasePath("/Envelope/Body/queryMoreResponse/result/records");
        parser.SetAllowQueryMore(SafeStringUtil.yH(context.AX("pushRowsNextInItem"), false));
        isJoin = ValueParser.ParseBool(context.AX("IsJoin"));
        flag = !isJoin;
        // For joins, parent rows and bindings saved under those keys are handed to the parser only
        // when present.
        if (!flag) {
          parser.SetRecordMode(true);
          parser.ParseFieldTypes(context.AX("JoinTables"));
          parser.SetCollecting(ValueParser.ParseBool(context.AX("isC2pInnerJoin")));
          parentRows = MetadataHelper.XZ(MetadataHelper.yG(context), parentRowsKey);
          flag = parentRows == null;
          if (!flag) {
            parser.SetParentRows((ResultList)parentRows);
          }
          bindings = MetadataHelper.XZ(MetadataHelper.yG(context), bindingsKey);
          flag = bindings == null;
          if (!flag) {
            parser.SetBindings((ColumnDictionary)bindings);
          }
        }
        writer = parser;
      }
      try {
        this.EnvelopeWriter.t(writer);
        this.EnvelopeWriter.n(SafeStringUtil.yH(context.AX(""), false));
        writer.EmitOutputRows();
        this.G = this.EnvelopeWriter.x();
        this.EnvelopeWriter = this.EnvelopeWriter.m();
      }
      finally {
        // The saved parent rows and bindings are removed whether parsing succeeded or failed, so a
        // later page cannot pick up stale state.
        MetadataHelper.yG(context).Cu(parentRowsKey);
        MetadataHelper.yG(context).Cu(bindingsKey);
        this.EnvelopeWriter.j();
      }
    }
  }

  /// <summary>
  /// Loads object and column descriptions by running one MetadataReader per group of object names
  /// on a worker pool, and counts finished jobs through the batch callbacks.
  /// </summary>
  internal class BulkBatchSubmitter : SalesforceSoapClient, IOperation, IBatchListener
  {
      public BulkBatchSubmitter(ItemList<string> objectNames)
      {
          this.objectNames = objectNames;
      }
      private readonly ItemList<string> objectNames;
      private System.Exception failure = null;

      private ConnectorTypeMap<string, string> objectDescriptions = new ConnectorTypeMap<string, string>();
      public void Execute(IExecutionContext context)
      {
          this.m = context;
          // When both description maps are already stored in the context, Execute returns at once
          // and reuses them.
          this.objectDescriptions = (ConnectorTypeMap<string, string>)ContextHelper.j(this.m, "ObjectDescriptionsMap");
          this.columnDescriptions = (ConnectorTypeMap<string, ConnectorTypeMap<string, string>>)ContextHelper.j(this.m, "ColumnDescriptionsMap");
          bool flag = this.objectDescriptions == null || this.columnDescriptions == null;
          if (!flag) {
              return;
          }
          this.objectDescriptions = new ConnectorTypeMap<string, string>();
          this.columnDescriptions = new ConnectorTypeMap<string, ConnectorTypeMap<string, string>>();
          // The new empty maps are stored before any reader runs, so every reader fills the same
          // shared instances.
          ContextHelper.Nq(this.m, "ObjectDescriptionsMap", this.objectDescriptions);
          ContextHelper.Nq(this.m, "ColumnDescriptionsMap", this.columnDescriptions);
          flag = !SafeStringUtil.Pd(this.m.AX("sessionid"));
          if (!flag) {
              base.Login(this.m);
          }
          flag = !SafeStringUtil.Pd(this.m.AX("metadataServerUrl"));
          if (!flag) {
              this.SessionId = this.m.AX("sessionid");
              this.MetadataServerUrl = SafeStringUtil.yi(SafeStringUtil.yi(this.m.AX("serverurl"), this.ServerUrl), "/c/", "/m/");
          }
          else {
              this.SessionId = this.m.AX("sessionid");
              this.MetadataServerUrl = this.m.AX("metadataServerUrl");
          }
          // Pool size comes from MaxThreads, with 5 passed as the fallback.
          WorkerPool pool = new WorkerPool(this, SafeStringUtil.yk(this.m.AX("MaxThreads"), 5));
          try
          {
              int jobIndex = 0;
              int start = 0;
              while (start < this.objectNames.Pk())
              {
                  ItemList<string> chunk = new ItemList<string>();
                  int index = start;
                  // Names are grouped ten at a time; 23 names give groups of 10, 10 and 3, so
                  // jobIndex ends at 3.
                  while (index < start + 10 && index < this.objectNames.Pk())
                  {
                      chunk.Add(this.objectNames.lM(index));
                      index++;
                  }
                  IOptionBag options = this.m.Ih();
                  SafeStringUtil.yz(this.m.IY(), options, false);
                  pool.O(new MetadataReader(jobIndex++, this.m, options, this.MetadataServerUrl, this.SessionId, chunk, this.objectDescriptions, this.columnDescriptions));
                  start = index;
              }
              // Sleeps in steps of 20 until the callbacks have counted every queued job; with no
              // names, jobIndex is 0 and the loop exits after one pass.
              do
              {
                  SafeStringUtil.y(new object(), 20);
              } while (this.completedCount < jobIndex);
              // Failures are rethrown only after every job has reported; when several fail, the
              // error kept by the last OnBatchFailed is used.
              flag = this.failure != null;
              if (flag) {
                  throw new ConfigurationError("", SafeStringUtil.qP(this.failure));
              }
          }
          finally
          {
              pool.p();
          }
      }
      public string GetObjectDescription(string objectName)
      {
          // Object names are stored lowercased, so the lookup key is lowercased too; column names
          // are used as given.
          objectName = objectName.ToLower();
          string result = this.objectDescriptions.U(objectName);
          return result;
      }
	  
      public string GetColumnDescription(string objectName, string columnName)
      {
          objectName = objectName.ToLower();
          string result;
          bool flag = !this.columnDescriptions.ContainsKey(objectName);
          if (!flag) {
              result = this.columnDescriptions.U(objectName).U(columnName);
          }
          else {
              result = null;
          }
          return result;
      }

      private ConnectorTypeMap<string, ConnectorTypeMap<string, string>> columnDescriptions = new ConnectorTypeMap<string, ConnectorTypeMap<string, string>>();
      /// <summary>
      /// Incremented from worker callbacks with Interlocked, and read by the waiting loop in
      /// Execute.
      /// </summary>
      private int completedCount = 0;

      public string GetErrorText()
      {
          string text = null;
          return text;
      }

      public void OnBatchQueued(IBatchInfo batch)
      {
      }
      public void OnBatchStarted(IBatchInfo batch)
      {
      }
      public void OnBatchPending(IBatchInfo batch)
      {
      }
      public void OnBatchProgress(IBatchInfo batch, IBatchResult result)
      {
      }
      /// <summary>
      /// Completed and failed jobs both increment the counter, so Execute stops waiting even when a
      /// job fails.
      /// </summary>
      public void OnBatchCompleted(IBatchInfo batch, IBatchResult result)
      {
          System.Threading.Interlocked.Increment(ref this.completedCount);
      }
      public void OnBatchFailed(IBatchInfo batch, IBatchResult result, System.Exception error)
      {
          System.Threading.Interlocked.Increment(ref this.completedCount);
          this.failure = error;
      }
  }
}
