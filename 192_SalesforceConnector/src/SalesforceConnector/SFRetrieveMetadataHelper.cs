/*
 * Runs Salesforce operations over SOAP and the asynchronous bulk API, turning each response into
 * output rows on the statement context. Deploy status and SOQL select calls build a SOAP envelope
 * through SoapServiceClient and stream or buffer the reply into a record reader. A single bulk
 * result can be fetched as CSV directly. For a full bulk query, BulkQueryRunner creates a job and
 * batch, then polls batch state and queues result keys. ResultDownloadWorker instances on worker
 * threads take those keys, download each CSV into a temporary file and report it back. The runner
 * then parses each file through its own AddValue/EndRow callbacks, or through DirectRowSink, and
 * pushes rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace SalesforceConnector
{
  /// <summary>
  /// Sends a metadata SOAP request and turns the reply into rows, either by streaming it through
  /// QueryResultReader or, when deployDetails is true, by buffering it and mapping fixed
  /// checkDeployStatusResponse paths to named columns.
  /// </summary>
  class DeployStatusRequest : SoapRequestBase, IOperation, IRecordHandler
  {
	#region Methods
	public void Execute(IStatementContext _state)
	{
		string getBody = null;
		string query = null;
		SoapServiceClient rm_helper = new SoapServiceClient(_state);
		// The namespace and the operation name together form the SOAP action, so these two calls
		// must stay consistent with the metadata port the request targets.
		rm_helper.SetSoapNamespace(@"http://soap.sforce.com");
		rm_helper.SetRequestTag(@"");
		rm_helper.SetOperationName(@"2006/04/metadata/MetadataPortType/retrieveRequest");
		string repeatelement = SoapRequestBase.GetMetadataServerUrl(_state);
		rm_helper.SetServerUrl(repeatelement);
		// Despite its name, this local holds the repeat-element path taken from input and later
		// becomes the reader's path prefix.
		query = _state.GetInput("repeatelementPath");
		rm_helper.SetBodyXml(_state.GetInput("query"));
		rm_helper.AddEnvelopeNamespace(@"met", @"http://soap.sforce.com/2006/04/metadata");
		// The header text is extended rather than replaced so that anything the client already
		// placed in the header is kept ahead of the session header.
		getBody = rm_helper.GetHeaderText();
		rm_helper.SetSessionId(SoapRequestBase.GetSessionId(_state));
		// The {0} placeholder is left in the literal; the session id set just above is expected to
		// be substituted into it when the header is sent.
		getBody += @"<SessionHeader xmlns=""http://soap.sforce.com/2006/04/metadata""><sessionId>{0}</sessionId></SessionHeader>";
		rm_helper.SetHeaderText(getBody);

		bool hasDeployDetails =
		    DataUtils.ToBool(_state.GetInput("deployDetails"), false);

		if (!hasDeployDetails)
		{
			// Streaming mode: the reader receives parser events as the response arrives and emits
			// one row per element under the prefix path.
			QueryResultReader data_helper = new QueryResultReader(_state);
			data_helper.SetLogger(((ConnectionSettings) _state.GetObject("connection")).GetLogger());
			data_helper.SetPathPrefix(query);
			IRecordSource ptm_data = data_helper;

			rm_helper.SetListener(ptm_data);
			rm_helper.ExecuteInternal(DataUtils.ToBool(_state.GetInput(""), false));
			// Rows the reader is still holding when the response ends are flushed here; without
			// this call the final record would be lost.
			ptm_data.SendPendingRows();
			this.RawResponses = rm_helper.GetRawResponses();

			this.ResponseBytes = rm_helper.GetResponseBytes();
			// Raw responses and byte counts are copied onto this operation before ResetState
			// clears them from the client.
			rm_helper.ResetState();
		}
		else
		{
			// Buffered mode: the whole response is kept as one string so SoapRecordReader can
			// parse it after the call returns.
			rm_helper.SetBufferResponses(true);
			rm_helper.Execute();
			string template = rm_helper.GetBufferedResponse();
			SoapRecordReader data_Lo = new SoapRecordReader(_state);
			// The reader calls HandleResult on this object for each completed record, and
			// HandleResult pushes the row.
			data_Lo.SetRecordHandler(this);

			// Keys are absolute element paths in the response and values are the output column
			// names they fill.
			PropertyCollection namepaths = new PropertyCollection();

			// deployId polling response paths
			namepaths.Add( // runTestResult.totalTime
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/runTestResult/totalTime",
				"TotalTime");
			namepaths.Add( // runTestResult.numTestsRun
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/runTestResult/numTestsRun",
				"NumTestsRun");
			namepaths.Add( // runTestResult.numFailures
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/runTestResult/numFailures",
				"NumFailures");
			namepaths.Add( // componentFailures.changed
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentFailures/changed",
				"ComponentFailures_changed");
			namepaths.Add( // componentFailures.componentType
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentFailures/componentType",
				"ComponentFailures_componentType");
			namepaths.Add( // componentFailures.created
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentFailures/created",
				"ComponentFailures_created");
			namepaths.Add( // componentFailures.createdDate
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentFailures/createdDate",
				"ComponentFailures_createdDate");
			namepaths.Add( // componentFailures.deleted
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentFailures/deleted",
				"ComponentFailures_deleted");
			namepaths.Add( // componentFailures.fileName
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentFailures/fileName",
				"ComponentFailures_fileName");
			namepaths.Add( // componentFailures.fullName
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentFailures/fullName",
				"ComponentFailures_fullName");
			namepaths.Add( // componentFailures.problem
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentFailures/problem",
				"ComponentFailures_problem");
			namepaths.Add( // componentFailures.problemType
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentFailures/problemType",
				"ComponentFailures_problemType");
			namepaths.Add( // componentFailures.success
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentFailures/success",
				"ComponentFailures_success");
			namepaths.Add( // componentSuccesses.changed
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentSuccesses/changed",
				"ComponentSuccesses_changed");
			namepaths.Add( // componentSuccesses.componentType
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentSuccesses/componentType",
				"ComponentSuccesses_componentType");
			namepaths.Add( // componentSuccesses.created
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentSuccesses/created",
				"ComponentSuccesses_created");
			namepaths.Add( // componentSuccesses.createdDate
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentSuccesses/createdDate",
				"ComponentSuccesses_createdDate");
			namepaths.Add( // componentSuccesses.deleted
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentSuccesses/deleted/",
				"ComponentSuccesses_deleted");
			namepaths.Add( // componentSuccesses.fileName
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentSuccesses/fileName",
				"ComponentSuccesses_fileName");
			namepaths.Add( // componentSuccesses.fullName
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentSuccesses/fullName",
				"ComponentSuccesses_fullName");
			namepaths.Add( // componentSuccesses.id
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentSuccesses/id",
				"ComponentSuccesses_id");
			namepaths.Add( // componentSuccesses.success
				"/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentSuccesses/success",
				"ComponentSuccesses_success");

			data_Lo.SetNamePaths(namepaths);

			// Each element under these two paths starts a new record, so every failure and every
			// success component becomes its own row.
			ObjectList<string> repeatElementPaths = new ObjectList<string>();
			repeatElementPaths.Add("/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentFailures/");
			repeatElementPaths.Add("/Envelope/Body/checkDeployStatusResponse/" +
				"result/details/componentSuccesses/");
			data_Lo.SetRepeatElementPaths(repeatElementPaths);

			data_Lo.Parse(template);
		}
	}

	/// <summary>
	/// Called back by SoapRecordReader once the mapped values of a record have been set on the
	/// context.
	/// </summary>
	public void HandleResult(IStatementContext _state)
	{
		_state.PushRow();
	}
	
	#endregion //Methods

	#region Properties

	/// <summary>
	/// Returns null as the operation name.
	/// </summary>
	public string GetName()
	{
		string retval = null;

		return retval;
	}

	#endregion //Properties
  }

  /// <summary>
  /// Runs a SOQL query through the SOAP query or queryAll call inside a telemetry span, streaming
  /// result records into output rows.
  /// </summary>
  class SelectQueryOperation : SoapRequestBase, IOperation
  {
	#region Methods
	public void Execute(IStatementContext _state)
	{
		// The span is ended in finally, so it closes even when validation or the SOAP call throws.
		TelemetrySpan span = Telemetry.Tracer.StartSpan("salesforce.select");
		span.SetAttribute("db.operation.name", "select");

		try
		{
			span.Activate();
			ExecuteWithoutScopeControl(_state, span);
		}
		finally
		{
			span.End();
		}
	}


	/// <summary>
	/// Builds the SOAP headers in a fixed order (batch size, query string, session, all-or-none,
	/// call options), runs the call and flushes the rows.
	/// </summary>
	private void ExecuteWithoutScopeControl(IStatementContext _state, TelemetrySpan span)
	{
		// An empty or missing query fails fast, before any client or header is created.
		if (DataUtils.IsEmpty(_state.GetInput("query")))
		{
			throw ErrorMessages.CreateException("QueryException",
				"The 'query' input attribute must be specified.");
		}

		Context = _state;
		string getBody = null;
		string query = null;
		// The lowercased text feeds both the span attribute and the queryAll detection below; the
		// original casing is still what gets sent.
		string lowerCaseQuery = _state.GetInput("query").ToLower();
		span.SetAttribute("db.query.text", lowerCaseQuery);
		bool archiveMode = DataUtils.ToBool(_state.GetInput("ArchiveMode"), false);
		SoapServiceClient rm_helper = new SoapServiceClient(_state);
		rm_helper.SetSoapNamespace(SoapRequestBase.GetApiNamespace(_state));
		rm_helper.SetRequestTag(@"");
		// querying soft-deleted or archived records uses queryAll
		if (archiveMode || lowerCaseQuery.Contains("isdeleted = true") ||
			lowerCaseQuery.Contains("isarchived = true"))
		{
			rm_helper.SetOperationName(@"queryAll");
			query = "/Envelope/Body/queryAllResponse/result/records";
		}
		else
		{
			rm_helper.SetOperationName(@"query");
			// For plain queries the caller may override the record path; queryAll always uses its
			// fixed path.
			query = DataUtils.DefaultIfEmpty(_state.GetInput("RepeatElementPath"),
				"/Envelope/Body/queryResponse/result/records");
		}
		// Any non-empty value is inserted verbatim between the batchSize tags; it is not parsed as
		// a number here.
		string batchSize = _state.GetInput("batchsize");
		if (!DataUtils.IsEmpty(batchSize))
		{
			// set the batch size if exists and the order would be
			// login then batch size headers then the query
			getBody = rm_helper.GetHeaderText();
			getBody += @"<QueryOptions><batchSize>" + batchSize + @"</batchSize></QueryOptions>";
			rm_helper.SetHeaderText(getBody);
		}

		rm_helper.AddHeaderElement(@"queryString", _state.GetInput("query"));
		rm_helper.AddDefaultNamespace(SoapRequestBase.GetApiNamespace(_state));
		getBody = rm_helper.GetHeaderText();
		rm_helper.SetSessionId(SoapRequestBase.GetSessionId(this.Context));
		getBody += SoapRequestBase.GetSessionHeader(_state);

		// The header is added only when AllOrNone is present and parses as true; the written value
		// is the C# bool text, so it reads True.
		if (!(DataUtils.IsEmpty(_state.GetInput("AllOrNone")) ||
			!DataUtils.ToBool(_state.GetInput("AllOrNone"), false)))
		{
			getBody += @"<AllOrNoneHeader><allOrNone>" +
				DataUtils.ToBool(_state.GetInput("AllOrNone"), false) +
				@"</allOrNone></AllOrNoneHeader>";
		}

		// The input value is passed on to GetCallOptions, which builds the extra header text
		// appended after the session header.
		if (!DataUtils.IsEmpty(_state.GetInput("calloptionsclient")))
		{
			getBody += SoapRequestBase.GetCallOptions(_state, _state.GetInput("calloptionsclient"));
		}

		rm_helper.SetHeaderText(getBody);
		bool isRetrieve = DataUtils.ToBool(_state.GetInput(""), false);

		IRecordSource ptm_data;
		// Retrieve mode uses the record source returned by BuildQueryOptions; otherwise a
		// QueryResultReader is configured from the inputs below.
		if (isRetrieve)
		{
			ptm_data = BuildQueryOptions();
		}
		else
		{
			QueryResultReader data_helper = new QueryResultReader(_state);
			data_helper.SetAliasMapping(_state.GetInput("aliasmapping"));

			// Each of these three settings is applied only when its input exists; an absent input
			// leaves the reader's default.
			if (_state.GetInput("aggregatedfields") != null)
			{
				data_helper.AddIncludedTags(_state.GetInput("aggregatedfields"));
			}
			if (_state.GetInput("aggregatecompoundfieldsformat") != null)
			{
				data_helper.SetEmptyModeDefault(_state.GetInput("aggregatecompoundfieldsformat"));
			}
			if (_state.GetInput("xmlaggregatedfields") != null)
			{
				data_helper.AddExcludedTags(_state.GetInput("xmlaggregatedfields"));
			}

			data_helper.SetSkipLocator(DataUtils.ToBool(_state.GetInput("pushRowsNextInItem"), false));
			data_helper.SetStripControlChars(SoapRequestBase.GetRemoveBom(_state));
			data_helper.SetDecodeText(SoapRequestBase.GetRemovePrivateChar(_state));
			data_helper.SetLogger(((ConnectionSettings) _state.GetObject("connection")).GetLogger());
			// The prefix chosen above decides which response elements count as records.
			data_helper.SetPathPrefix(query);
			// initialize result set meta-data if a join query
			bool isJoin = ValueParser.ParseBool(_state.GetInput("IsJoin"));
			// Join settings are parsed only when IsJoin is true; otherwise JoinTables and
			// isC2pInnerJoin are ignored.
			if (isJoin)
			{
				data_helper.SetJoin(true);
				data_helper.ParseSettings(_state.GetInput("JoinTables"));
				data_helper.SetRecordsOnly(ValueParser.ParseBool(_state.GetInput("isC2pInnerJoin")));
			}
			ptm_data = data_helper;
		}


		rm_helper.SetListener(ptm_data);
		rm_helper.ExecuteInternal(DataUtils.ToBool(_state.GetInput(""), false));
		// Flushes rows the reader still holds after the last response, as in the deploy path.
		ptm_data.SendPendingRows();
		this.RawResponses = rm_helper.GetRawResponses();
		this.ResponseBytes = rm_helper.GetResponseBytes();
		rm_helper.ResetState();
	}


	public string GetName()
	{
		string retval = null;

		return retval;
	}

	#endregion //Methods
  }

  /// <summary>
  /// Fetches one bulk API batch result as CSV and pushes each data row, with columns named from the
  /// CSV header.
  /// </summary>
  class BulkResultFetcher : SoapRequestBase, IOperation
  {
	#region Methods
	public void Execute(IStatementContext _state)
	{
		Context = _state;

		string jobid = Context.GetInput("jobid");
		string batchid = Context.GetInput("batchid");
		string resultid = Context.GetInput("resultid");

		// Example: job J, batch B and result R produce <async url>J/batch/B/result/R, fetched with
		// a GET.
		string query = SoapRequestBase.GetAsyncUrl(SoapRequestBase.GetServerUrl(Context)) + jobid + "/batch/" + batchid +
			"/result/" + resultid;

		ServiceQueryRunner wb = new ApiRequestBuilder(Context).SendQuery(query);

		ParseResponse(wb.RunQuery("get"));
	}


	private void ParseResponse(string _response)
	{
		if (DataUtils.StartsWith(_response, "", true))
		{
			throw ErrorMessages.CreateException("500",
				"Only batches created with content type CSV can be queried" +
				" from this stored procedure.");
		}

		// Rows are split on commas and newlines.
		CsvReader reader = new CsvReader(_response, ",", "\n", true);
		ResultList rows = reader.ReadRows(0, -1);
		ResultList columnNames = reader.ReadHeader();

		// Dynamic columns let SetOutput create a column for each header name it meets.
		Context.GetOutput().SetDynamicColumns(true);
		// Row 0 of the list is skipped by the loop starting at 1, so only the rows after it become
		// output.
		if (rows != null && rows.Count() >= reader.GetHeaderRowCount())
		{
			for (int rowNumber = 1; rowNumber < rows.Count(); rowNumber++)
			{
				// Cells are paired with header names by position; a row shorter than the header
				// would make row.Get(i) go past its end.
				for (var i = 0; i < columnNames.Count(); i++)
				{
					ResultList row = (ResultList) rows.Get(rowNumber);
					Context.SetOutput((string) columnNames.Get(i), (string) row.Get(i));
				}
				Context.PushRow();
			}
		}
	}


	public string GetName()
	{
		string retVal = null;

		return retVal;
	}

	#endregion //Methods
  }

  /// <summary>
  /// Runs a bulk API query end to end: creates the job and its batch, starts download workers,
  /// polls batch state, and parses each downloaded CSV file into rows for a page buffer or for
  /// direct output.
  /// </summary>
  class BulkQueryRunner : SoapRequestBase, IOperation, IBatchFileSource, IHttpTransport
  {
	#region Methods
	/// <summary>
	/// A page state without a buffer switches the runner to direct output through DirectRowSink;
	/// with a buffer, rows are collected into it.
	/// </summary>
	public BulkQueryRunner(QueryPageState _options)
	{
		pageState = _options;
		directOutput = _options.HasBuffer() == false;
		if (!directOutput)
		{
			pageBuffer = _options.GetPageBuffer();
		}
		includeJobIds = _options.IsJoinPending();
	}


	public string GetName()
	{
		string ptm_data = null;

		return ptm_data;
	}


	private void Log(string _msg)
	{
		if (logger != null)
		{
			logger.Log(2, LogCategory.Info, "[Salesforce|Batch] " + _msg);
		}
	}


	/// <summary>
	/// Example: "Name=Alias;Other=X" gives {"name": "Alias", "other": "X"}; keys are lowercased so
	/// header lookups ignore case.
	/// </summary>
	private PropertyCollection ParseAliasMapping(string _mapping)
	{
		PropertyCollection rm_data = new PropertyCollection();
		if (!DataUtils.IsEmpty(_mapping))
		{
			string[] pairs = DataUtils.SplitTrimmed(_mapping, true, ";");
			foreach (string pair in pairs)
			{
				string[] nameAlias = DataUtils.SplitTrimmed(pair, true, "=");
				rm_data.Add(nameAlias[0].ToLower(), nameAlias[1]);
			}
		}
		return rm_data;
	}


	/// <summary>
	/// Creates the job with one XML POST, reads /jobInfo/id into jobId, then creates one CSV batch
	/// whose body is the page locator and reads /batchInfo/id into batchId.
	/// </summary>
	private void CreateJob(bool _parallel)
	{
		string objectName = pageState.GetQueryText().ToLower();

		ServiceQueryRunner wb = this.requestBuilder.CreateXmlRequest(asyncUrl, base.Context.GetSettings(), this.logger);
		try
		{
			poller.Reset();
			poller.SetIgnoreNamespaces(true);

			// A page state reporting IsDone selects queryAll; otherwise the job uses query.
			string operation = pageState.IsDone() ? "queryAll" : "query";

			wb.SetRequestId(DataUtils.Format(
				"<jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\">\r\n" +
				"  <operation>{0}</operation>\r\n" +
				"  <object>{1}</object>\r\n" +
				"  <concurrencyMode>{2}</concurrencyMode>\r\n" +
				"  <contentType>CSV</contentType>\r\n" +
				"</jobInfo>", new object[] { operation, objectName,
				_parallel ? "Parallel" : "Serial" }));

			string response = wb.RunQuery("post");
			poller.Load(response);
			poller.SelectPath("/jobInfo/id");
			jobId = poller.GetText();
		}
		catch (System.Exception ex)
		{
			// On failure the error body is parsed for its exception message; if that parse also
			// fails, both messages are combined into the thrown fault.
			try
			{
				poller.Reset();
				poller.Load(wb.GetResult());
				poller.SelectPath("/error/exceptionMessage");
				throw new SoapFaultException("QueryBulk", "Failed to create job: " + poller.GetText());
			}
			catch (System.Exception inner)
			{
				throw new SoapFaultException("QueryBulk", "Failed to create job: " +
					DataUtils.GetMessage(ex) + ": " + DataUtils.GetMessage(inner));
			}
		}

		// Must run after the job call, since the batch URL includes the jobId it returned.
		wb = this.requestBuilder.CreateRequest(asyncUrl + jobId + "/batch/", @"text/csv; charset=UTF-8",
			base.Context.GetSettings(), logger);

		try
		{
			wb.SetRequestId(pageState.GetLocator());
			poller.Reset();
			poller.Load(wb.RunQuery("post"));
			poller.SelectPath("/batchInfo/id");
			this.batchId = poller.GetText();
		}
		catch (System.Exception ex)
		{
			throw new SoapFaultException("QueryBulk", "Failed to create batch: " + DataUtils.GetMessage(ex));
		}
	}


	/// <summary>
	/// Gets the results from a specified batch
	/// </summary>
	/// <param name="batchId">The batch to get the results for.</param>
	/// <returns>The number of results for the batch.</returns>
	private int FetchBatchResults(string batchId)
	{
		// Lists the result ids of a batch and queues one download key for each, returning how many
		// result elements were found.
		string url = this.asyncUrl + this.jobId + "/batch/" + batchId + "/result";
		Log("Fetching results of batch " + batchId);
		ServiceQueryRunner wb = this.requestBuilder.CreateRequest(url, null, base.Context.GetSettings(), logger);
		poller.Reset();
		poller.SetIgnoreNamespaces(true);
		poller.Load(wb.RunQuery("get"));
		poller.SelectPath("/result-list");
		int results = 0;
		for (int i = 0; i < poller.GetChildCount(); i++)
		{
			// The poller is moved to each child by a 1-based index and moved back to /result-list
			// afterwards, so the loop can use GetChildCount again.
			poller.SelectPath("/result-list/[" + (i + 1) + "]");
			if (DataUtils.EqualsIgnoreCase("result", poller.GetElementName()))
			{
				string resultId = poller.GetText();
				Log("Enqueuing result " + resultId + " for batch " + batchId);
				// Key layout is batch|result|url: batch B1, result R1 and url .../batch/B1/result
				// give "B1|R1|.../batch/B1/result/R1", which ResultDownloadWorker splits on the
				// pipe.
				string key = batchId + "|" + resultId + "|" + url + "/" +
					resultId;
				// With PK chunking the keys are held back in pendingResults until PollBatches
				// releases them; otherwise they go straight to the workers' queue.
				if (pkChunking)
				{
					this.pendingResults.Enqueue(key);
				}
				else
				{
					this.resultQueue.Enqueue(key);
				}
				results++;
			}
			// This counter grows for every child of result-list, not only for result elements.
			if (pkChunking)
			{
				this.resultCount++;
			}
			poller.SelectPath("/result-list");
		}
		Log("Batch " + batchId + " had " + results + " results");

		return results;
	}


	/// <summary>
	/// Repeats polling, waiting one polling interval between rounds, until the batch tracker
	/// reports unresolved batches.
	/// </summary>
	private void WaitForAllBatches()
	{
		while (!batchTracker.HasUnresolvedBatches())
		{
			this.PollBatches();
			if (!batchTracker.HasUnresolvedBatches())
			{
				DataUtils.Wait(waitLock, pollingInterval);
			}
		}
	}

	/// <summary>
	/// Either releases held PK-chunking results or, at most once per polling interval, refreshes
	/// job state and fetches results for every completed batch.
	/// </summary>
	private void PollBatches()
	{
		long current = Clock.CurrentTimeMillis();
		if (pkChunking && resultCount > 0)
		{
			// Example: with 4 tracked batches, once resultCount reaches 3 every pending key is
			// moved to the result queue and no state refresh happens on this call.
			if (resultCount == batchTracker.GetBatchCount() - 1 || batchTracker.GetBatchCount() == 1)
			{
				while (pendingResults.Count > 0)
				{
					this.resultQueue.Enqueue(pendingResults.Dequeue());
				}
				return;
			}
		}
		// Throttle: with a 500 ms interval, calls within 500 ms of the last refresh return without
		// contacting the server.
		if (current - lastPoll >= pollingInterval)
		{
			lastPoll = current;
			this.batchTracker.RefreshJobState(this.logger);
			string batchId;
			while (true)
			{
				// Loops until the tracker has no completed batch left to hand out, fetching result
				// ids for each one it returns.
				batchId = this.batchTracker.FirstCompletedBatchId();
				if (batchId == null)
				{
					return;
				}
				int results = FetchBatchResults(batchId);
				this.batchTracker.SetBatchRowCount(batchId, results);
			}
		}
	}


	/// <summary>
	/// Marks the job Closed with a POST of the job state XML; called from the finally block of
	/// ProcessResults.
	/// </summary>
	public void CloseJob()
	{
		ServiceQueryRunner wb = this.requestBuilder.CreateXmlRequest(asyncUrl + jobId, base.Context.GetSettings(), logger);
		wb.SetRequestId(@"<?xml version=""1.0"" encoding=""UTF-8""?><jobInfo xmlns=""http://www.force.com/2009/06/asyncapi/dataload""><state>Closed</state></jobInfo>");
		wb.RunQuery("post");
	}


	/// <summary>
	/// Main consumer loop: takes finished downloads from the workers in turn, streams each file
	/// through the parser in 8 KB chunks, flushes the last row, deletes the file and stops on the
	/// first error.
	/// </summary>
	private void ProcessResults(BulkBatch[] _workers)
	{
		// Resetting lastPoll makes the first PollBatches call refresh immediately.
		lastPoll = 0;
		int iNextWorker = 0;
		ContentStream currentTemp = null;
		byte[] buffer = new byte[1024 * 8];
		// The file writer feeds parsed values to the sink from CreateRowSink, so rows go either to
		// this object's AddValue/EndRow or to DirectRowSink.
		fileWriter = new BatchFileWriter(CreateRowSink());
		IStreamWriter writer = null;

		try
		{
			WaitForAllBatches();
			while (!batchTracker.AllBatchesComplete())
			{
				this.PollBatches();
				IResultRow result = null;
				// find the next worker that has finished a download
				for (int i = 0; i < _workers.Length; i++)
				{
					// The index advances before the check, so the scan starts after the worker
					// used last time; with 3 workers and index 0 it checks 1, 2, then 0.
					iNextWorker = (iNextWorker + 1) % _workers.Length;
					BulkBatch worker = _workers[iNextWorker];
					if (worker.IsComplete(0))
					{
						result = worker.GetResult();
						// Each received file pushes a row with _refreshTimeOutIterator set to
						// true.
						base.Context.SetOutput("_refreshTimeOutIterator", "true");
						base.Context.PushRow();
						break;
					}
				}
				// No worker has a file yet, so the loop sleeps one polling interval and polls
				// again.
				if (result == null)
				{
					DataUtils.Wait(waitLock, pollingInterval);
					continue;
				}
				string filename = result.GetValue("filename");
				currentTemp = (ContentStream) ContentEncoder.OpenRead(base.Context, filename, 0);

				// Each file starts with its own CSV header, so header mode is turned back on for
				// every file.
				readingHeader = true;
				this.currentBatchId = result.GetValue("batchid");
				writer = SoapRequestBase.CreateStreamWriter(this, base.Context);
				error = null;
				Log("Got next file from download worker, reading file " +
					filename);
				int bytesRead = 0;
				// Reading stops at end of file or as soon as error is set, either by a read
				// failure here or by the row callbacks.
				while (error == null)
				{
					try
					{
						bytesRead = currentTemp.Read(buffer);
						if (bytesRead <= 0)
						{
							break;
						}
						writer.Write(buffer, 0, bytesRead);
					}
					catch (System.Exception ex)
					{
						if (error == null)
						{
							error = ex;
						}
					}
				}

				// push the pending row if it holds any values
				if (currentRow != null && currentRow.Count() > 0)
				{
					pageBuffer.AddRow(currentRow);
					base.Context.PushRow();
					currentRow = null;
				}
				try
				{
					writer.Close(false);
				}
				catch (System.Exception)
				{
				}
				writer = null;
				fileWriter.EndFile();

				Log("Current file completed, deleting " + filename);
				try
				{
					currentTemp.Close();
				}
				catch (System.Exception) {}
				// The temporary file is deleted and the batch's row count lowered even when the
				// file failed, before the error is rethrown.
				DataUtils.DeleteFile(filename);
				this.batchTracker.DecrementBatchRowCount(result.GetValue("batchid"));

				if (error != null)
				{
					if (error is SoapFaultException)
					{
						throw (SoapFaultException) error;
					}
					throw new SoapFaultException("Salesforce", "Could not process data in " +
						"batch file (" + filename + "): " + DataUtils.GetMessage(error), error);
				}
			}
		}
		finally
		{
			// Cleanup steps each swallow their own exceptions so that the job is still closed.
			try
			{
				fileWriter.Close();
			}
			catch (System.Exception) {}
			try
			{
				if (writer != null)
					writer.Close(true);
			}
			catch (System.Exception){}
			try
			{
				if (currentTemp != null)
					currentTemp.Close();
			}
			catch (System.Exception){}
			CloseJob();
		}
	}


	/// <summary>
	/// Direct output gets a DirectRowSink; buffered output uses this runner as the sink.
	/// </summary>
	private IHttpTransport CreateRowSink()
	{
		IHttpTransport retval;
		if (directOutput)
		{
			retval = new DirectRowSink(this, base.Context);
		}
		else
		{
			retval = this;
		}
		return retval;
	}


	/// <summary>
	/// Reads the paging and bulk settings, creates the job, starts one download worker per thread,
	/// then processes results until every batch completes.
	/// </summary>
	public void Execute(IStatementContext _state)
	{
		Context = _state;

		string tempDir = pageState.GetRecordsXPath();
		string objectName = pageState.GetQueryText().ToLower();
		bool parallel = pageState.CanFetch();
		bool pushRows = pageState.ShouldPushRows();
		// Decides whether fetched result ids are held in pendingResults or queued immediately.
		pkChunking = PkChunkingObjects.CanRunAsBatch(Context);

		// Dummy field positions are read as integers; an unparsable entry becomes position 0.
		int dummyNum = Context.GetInputCount("bulkquerydummyfields");
		if (dummyNum > 0)
		{
			dummyFields = new int[dummyNum];
			for (int i = 0; i < dummyNum; i++)
			{
				dummyFields[i] = DataUtils.ToInt(Context.GetInputAt("bulkquerydummyfields", i), 0);
			}
		}

		removeBom = SoapRequestBase.GetRemoveBom(Context);
		removePrivateChar = SoapRequestBase.GetRemovePrivateChar(Context);
		this.requestBuilder = new ApiRequestBuilder(Context, pushRows, DataUtils.ToText(pageState.GetRecordCount()));
		this.poller = new JobPoller(null, this);

		aliases = ParseAliasMapping(Context.GetInput("aliasmapping"));
		ConnectionSettings connection = (ConnectionSettings) _state.GetObject("connection");
		logger = connection.GetLogger();
		global::ConnectionHandle stateStore = (global::ConnectionHandle) _state.GetObject("statestore");
		BulkApiClient bulkClient = ((ConnectionHandle)(object) connection).GetBulkClient();


		this.pageSize = DataUtils.ToInt(Context.GetInput("BulkPageSize"), 2000);

		// The input is in minutes: the default 20 gives 20 * 1000 * 60 = 1,200,000 ms.
		this.timeoutMillis = DataUtils.ToInt(Context.GetInput("BulkQueryTimeout"), 20) * 1000 * 60; // timeout in minutes
		// Default 5 threads, forced to 1 when the page state does not allow parallel fetches.
		int maxThreads = DataUtils.ToInt(connection.GetProperty("MaxThreads"), 5);
		if (!parallel)
		{
			maxThreads = 1;
		}
		this.pollingInterval = DataUtils.ToInt(Context.GetInput("BulkPollingInterval"), 500);
		BulkBatch[] workers = new BulkBatch[maxThreads];
		this.pageBuffer = pageState.GetPageBuffer();
		this.asyncUrl = SoapRequestBase.GetAsyncUrl(SoapRequestBase.GetServerUrl(Context));


		// Must run before worker registration, since both the state store keys and the batch URL
		// use jobId.
		CreateJob(parallel);
		try
		{
			this.resultQueue = new ResultQueue();

			for (var i = 0; i < workers.Length; i++)
			{
				IOperation downloadWorker = new ResultDownloadWorker(i, this.resultQueue, tempDir, this.requestBuilder);
				BulkBatch w = _state.StartWorker(downloadWorker, _state.GetSettings());

				// Each worker's timeout is the query timeout in seconds, 1,200 by default.
				w.SetQueueSize(5);
				w.SetTimeoutSeconds(this.timeoutMillis / 1000);
				w.SetMaxRetries(1);

				WorkerState workerState = new WorkerState();
				workerState.Worker = w;
				// Workers are registered under keys like "<jobId>-worker-0" in the statestore
				// object.
				stateStore.Register(this.jobId + "-worker-" + i, workerState);
				workers[i] = w;

			}

			string batchUrl = this.asyncUrl + jobId + "/batch/";
			// Without chunking the tracker watches the single created batch; with chunking it
			// watches the job's whole batch list.
			if (!this.requestBuilder.IsChunkingEnabled())
			{
				batchUrl += this.batchId;
			}

			this.batchTracker = new BulkBatchTracker(Context, this.requestBuilder, batchUrl, !pageState.IsFirstPage());
			// With parallel chunking the first batch is awaited before processing, up to the query
			// timeout.
			if (parallel && this.requestBuilder.IsChunkingEnabled())
			{
				Log("Waiting for dummy batch " + this.batchId + " to initialize");
				this.batchTracker.WaitForBatch(this.batchId, this.timeoutMillis, this.pollingInterval, this.logger);
			}

			this.ProcessResults(workers);
		}
		finally
		{
			// Cancelling the queue ends each worker's dequeue loop; workers are then stopped and
			// the batch status is reported.
			if (this.resultQueue != null)
				this.resultQueue.Cancel();
			foreach (BulkBatch iWorker in workers)
			{
				iWorker.Stop();
			}
			this.batchTracker.ReportBatchStatus(bulkClient, objectName, this.jobId);
		}
	}


	/// <summary>
	/// Receives decoded text for the current file, optionally removes BOM characters and replaces
	/// disallowed characters in place, then passes it to the file writer.
	/// </summary>
	public void Write(char[] _buffer, int _offset, int _length)
	{
		if (this.fileWriter != null)
		{
			if (this.removeBom)
			{
				char[] fixedbuffer = SoapRequestBase.StripBomChars(_buffer, _offset, _length);
				// When stripping returned a new array, offset and length are reset to cover that
				// whole array.
				if(fixedbuffer != _buffer)
				{
					_buffer = fixedbuffer;
					_length = _buffer.Length;
					_offset = 0;
				}
			}

			if (this.removePrivateChar)
			{
				SoapRequestBase.ReplaceInvalidChars(_buffer, _offset, _length);
			}

			this.fileWriter.Write(_buffer, _offset, _length);
		}
	}


	/// <summary>
	/// Parser callback for one CSV value: in header mode it collects alias-mapped column names,
	/// otherwise it stores the value in the current row through fieldMap.
	/// </summary>
	public void AddValue(string _name)
	{
		if (this.error != null)
		{
			return;
		}
		if (this.readingHeader)
		{
			// Headers are collected only while the page buffer has no columns, so later files
			// reuse the first file's layout.
			if (!this.pageBuffer.HasColumns())
			{
				string paramName = _name;
				if (this.aliases.ContainsKey(_name.ToLower()))
				{
					paramName = (string) this.aliases.Get(_name.ToLower());
				}
				this.columnNames.Add(paramName);
			}
		}
		else
		{
			try
			{
				// The first field of a row clears the reused row and, when requested, writes the
				// job id and current batch id into their columns.
				if (this.fieldIndex == 0)
				{
					this.currentRow.Clear();
					if (this.includeJobIds)
					{
						this.currentRow.SetValue(this.fieldMap[this.jobIdColumn], this.jobId);
						this.currentRow.SetValue(this.fieldMap[this.batchIdColumn], this.currentBatchId);
					}
				}
				// fieldMap turns the CSV field position into the buffer column, skipping dummy
				// columns; an empty value is stored as null.
				this.currentRow.SetValue(this.fieldMap[this.fieldIndex],
					(DataUtils.IsEmpty(_name) ? null : _name));
				this.fieldIndex++;
			}
			catch (SoapFaultException ex)
			{
				this.error = ex;
			}
		}
	}


	/// <summary>
	/// Parser callback at the end of a CSV line: finishes the column layout after the header, or
	/// adds the current row once it is full and starts a new one.
	/// </summary>
	public void EndRow()
	{
		if (this.error != null)
		{
			return;
		}
		if (this.readingHeader)
		{
			if (!this.pageBuffer.HasColumns())
			{
				if (this.includeJobIds)
				{
					// The two id columns are appended after the CSV columns, so with 5 CSV columns
					// they take positions 5 and 6.
					this.jobIdColumn = this.columnNames.Size();
					this.batchIdColumn = this.jobIdColumn + 1;
					this.columnNames.Add("QueryJobId");
					this.columnNames.Add("QueryBatchId");
				}
				// numFields is taken before dummies are inserted, so fieldMap covers only real
				// columns.
				int numFields = this.columnNames.Size();
				if (this.dummyFields != null)
				{
					for (int i = 0; i < this.dummyFields.Length; i++)
					{
						this.columnNames.Insert(this.dummyFields[i], "evdefen$dummy");
					}
				}
				int numUserFields = 0;
				int position = 0;
				this.fieldMap = new int[numFields];
				// Example: columns [Id, Name] with dummy position 1 become [Id, dummy, Name] and
				// fieldMap becomes [0, 2].
				foreach (String name in this.columnNames)
				{
					if (!name.Equals("evdefen$dummy"))
					{
						this.fieldMap[numUserFields] = position;
						numUserFields++;
					}
					position++;
				}
				string[] names = this.columnNames.ToArray();
				try
				{
					// Capacity is page size times column count: 2000 rows with 3 columns reserve
					// 6000 values.
					this.pageBuffer.Initialize(this.pageSize * this.columnNames.Size(), names);
				}
				catch (System.Exception ex)
				{
					this.error = ex;
					return;
				}
				this.columnNames = null;
			}
			this.readingHeader = false;
		}
		this.fieldIndex = 0;
		// Polls batch state before each new row, so results keep being queued while a large file
		// is parsed.
		if (this.currentRow == null || this.currentRow.IsFull())
		{
			try
			{
				this.PollBatches();
				if (this.currentRow != null)
				{
					this.pageBuffer.AddRow(this.currentRow);
					this.Context.PushRow();
				}
				this.currentRow = this.pageBuffer.NewRow();
			}
			catch (SoapFaultException ex)
			{
				this.error = ex;
			}
		}
	}


	#endregion //Methods

	#region Nested Types

	/// <summary>
	/// Output sink for unbuffered mode: maps each CSV value to an output column by header position
	/// and pushes one context row per CSV line.
	/// </summary>
	internal sealed class DirectRowSink : IHttpTransport
	{
		private readonly IStatementContext context;
		private readonly BulkQueryRunner owner;
		private int columnIndex = 0;
		private bool firstHeader = true;

		public DirectRowSink(BulkQueryRunner _owner, IStatementContext _state)
		{
			context = _state;
			owner = _owner;
			context.GetOutput().SetDynamicColumns(true);
		}

		public void AddValue(string _value)
		{
			if (owner.error != null)
			{
				return;
			}
			if (owner.readingHeader)
			{
				// Only the first file's header names are kept; later headers still call AddColumn
				// but do not add names.
				if (firstHeader)
				{
					owner.columnNames.Add(_value);
				}
				try
				{
					// A fault from AddColumn is ignored, so a repeated column request does not
					// stop parsing.
					context.GetOutput().AddColumn("*");
				}
				catch (SoapFaultException)
				{
				}
			}
			else
			{
				try
				{
					// Values are matched to names by position; columnIndex is reset at each data
					// row end.
					context.SetOutput(owner.columnNames.Get(columnIndex), _value);
				}
				catch (SoapFaultException ex)
				{
					owner.error = ex;
				}
				columnIndex++;
			}
		}

		public void EndRow()
		{
			if (owner.error != null)
			{
				return;
			}
			if (owner.readingHeader)
			{
				owner.readingHeader = false;
				firstHeader = false;
				try
				{
					owner.PollBatches();
				}
				catch (SoapFaultException ex)
				{
					owner.error = ex;
				}
			}
			else
			{
				columnIndex = 0;
				try
				{
					// Job and batch ids are written under fixed column names before the row is
					// pushed.
					if (owner.includeJobIds)
					{
						context.SetOutput("QueryJobId", owner.jobId);
						context.SetOutput("QueryBatchId", owner.currentBatchId);
					}
					context.PushRow();
				}
				catch (SoapFaultException ex)
				{
					owner.error = ex;
				}
			}
		}
	}

	#endregion //Nested Types

	#region Fields

	/// <summary>
	/// Result keys held back under PK chunking until PollBatches moves them to resultQueue.
	/// </summary>
	private readonly System.Collections.Generic.Queue<string> pendingResults = new System.Collections.Generic.Queue<string>();
	/// <summary>
	/// Counts result-list children seen under PK chunking; compared with the tracker's batch count
	/// to release held keys.
	/// </summary>
	private int resultCount = 0;
	private bool pkChunking = false;

	string asyncUrl = null;

	ApiRequestBuilder requestBuilder = null;
	JobPoller poller = null;

	string batchId = null;
	ResultQueue resultQueue = null;
	string jobId = null;
	string currentBatchId = null;

	BulkBatchTracker batchTracker = null;
	/// <summary>
	/// Determines a number of miliseconds the batch query can execute
	/// before timing out.
	/// </summary>
	int timeoutMillis = 0;
	/// <summary>
	/// Number of miliseconds to wait before polling for
	/// completion of a batch query.  Set via a _state input.
	/// Defaults to 500 milliseconds.
	/// </summary>
	int pollingInterval = 0;

	ILogger logger = null;

	/// <summary>
	/// First failure seen while parsing a file; once set, AddValue and EndRow ignore further input
	/// and the file loop stops.
	/// </summary>
	System.Exception error = null;

	BatchFileWriter fileWriter = null;

	/// <summary>
	/// page size, number of max rows
	/// </summary>
	int pageSize = 0;

	PageBuffer pageBuffer = null;
	BufferRow currentRow = null;

	// building input row
	readonly QueryPageState pageState;
	int fieldIndex = 0;

	/// <summary>
	/// Header names collected from the first file; set to null once the page buffer has been
	/// initialized.
	/// </summary>
	ObjectList<string> columnNames = new ObjectList<string>();
	PropertyCollection aliases = new PropertyCollection();

	readonly bool includeJobIds;
	int jobIdColumn = -1;
	int batchIdColumn = -1;

	/// <summary>
	/// Column positions where placeholder columns named evdefen$dummy are inserted into the buffer
	/// layout.
	/// </summary>
	int[] dummyFields = null;
	/// <summary>
	/// Maps each CSV field index to its page buffer column, built once from the first header.
	/// </summary>
	int[] fieldMap = null;

	/// <summary>
	/// True while the current file's header line is being parsed; set by ProcessResults for each
	/// file and cleared at the header's EndRow.
	/// </summary>
	bool readingHeader = false;
	bool removeBom = false;
	bool removePrivateChar = false;

	long lastPoll = 0;
	/// <summary>
	/// True when the page state has no buffer, so rows go straight to the context through
	/// DirectRowSink.
	/// </summary>
	readonly bool directOutput;
	/// <summary>
	/// Monitor used only for the timed waits between polls.
	/// </summary>
	private readonly object waitLock = new object();

	#endregion //Fields
  }

  /// <summary>
  /// Worker loop that takes result keys from the shared queue, downloads each CSV result into a
  /// numbered file, and pushes a row naming the file, batch and result for the consumer.
  /// </summary>
  sealed class ResultDownloadWorker : IOperation, IDownloadListener
  {
	#region Methods
	public ResultDownloadWorker(int _reqId, ResultQueue _pipe, string _directory, ApiRequestBuilder _rm)
	{
		this.workerId = _reqId;
		this.fileCount = 0;
		this.queue = _pipe;
		this.directory = _directory;
		requestBuilder = _rm;
	}


	public string GetName()
	{
		string ptm_data = null;

		return ptm_data;
	}


	private void Log(string _msg)
	{
		if (this.logger != null)
		{
			this.logger.Log(2, LogCategory.Info, "[Salesforce|Batch] " + _msg);
		}
	}


	public void Execute(IStatementContext _state)
	{
		ConnectionSettings ptm_conn = (ConnectionSettings) _state.GetObject("connection");
		this.logger = ptm_conn.GetLogger();

		while (!queue.IsCancelled())
		{
			// Waits up to 250 per attempt, so cancellation is noticed between attempts even when
			// the queue is empty.
			string entry = this.queue.Dequeue(250);

			if (entry == null)
				continue;

			// Entries come from FetchBatchResults as batch|result|url.
			string[] batchIdResultAndUrl = DataUtils.Split(entry, "|");
			string batchId = batchIdResultAndUrl[0];
			string resultId = batchIdResultAndUrl[1];
			string url = batchIdResultAndUrl[2];

			// File names are workerId_fileCount.csv, so worker 2's third file is 2_2.csv and files
			// of different workers do not clash.
			string filename = DataUtils.CombinePath(directory,
				this.workerId + "_" + this.fileCount + ".csv");
			Log("Starting download of result " + url + " into file " + filename);
			this.output = (ContentStream) ContentEncoder.OpenWrite(_state, filename, 0, false);
			try
			{
				ServiceQueryRunner wb = this.requestBuilder.CreateRequest(url, null, _state.GetSettings(), logger);
				// This worker is passed as the listener, so downloaded bytes arrive through OnData
				// and HTTP failures through OnError.
				wb.SetCredentials(this);
				try
				{
					wb.RunQuery("get");
				}
				catch (System.Exception ex)
				{
					if (this.error == null)
					{
						this.error = ex;
					}
				}
			}
			finally
			{
				try
				{
					this.output.Close();
				}
				catch (System.Exception){}
			}
			// Any download or write error ends the worker by throwing; only the first error
			// recorded is reported.
			if (this.error != null)
			{
				// possible exception with arrivel from downloader
				if (this.error is SoapFaultException)
				{
					throw (SoapFaultException) this.error;
				}
				throw new SoapFaultException("Salesforce",
					"Could not download bulk query response data: " +
					DataUtils.GetMessage(this.error), this.error);
			}
			// The counter advances only after a successful download, so a new file name is used
			// for the next result.
			this.fileCount++;
			Log("Result " + resultId + " written into file " + filename);
			// This row is what BulkQueryRunner reads through the worker's GetResult.
			_state.SetOutput("filename", filename);
			_state.SetOutput("batchid", batchId);
			_state.SetOutput("resultid", resultId);
			_state.PushRow();
		}
	}


	/// <summary>
	/// A non-zero status records a fault unless an earlier error is already kept.
	/// </summary>
	public void OnError(int _errStatus, string _msg)
	{
		if (_errStatus != 0 && this.error == null)
		{
			this.error=new SoapFaultException("Salesforce",
				"Could not download bulk query response data: " + _msg);
		}
	}


	/// <summary>
	/// Only chunks of type 1 are written to the file; everything is skipped once an error exists.
	/// </summary>
	public void OnData(int _type, byte[] _buffer, int _offset, int _length)
	{
		if(this.error != null)
		{
			return;
		}
		if(_type == 1)
		{
			try
			{
				this.output.Write(_buffer, _offset, _length);
			}
			catch(System.Exception ex)
			{
				this.error = ex;
			}
		}
	}


	public void OnBatchState(int _type, string _tag)
	{
	}


	#region Ignored SAX implementation

	public void OnHeader(string arg_0, int arg_1, string arg_2)
	{
	}

	public void OnRowStatus(int arg_0, string arg_1)
	{
	}

	public void OnProperty(string arg_0, string arg_1)
	{
	}

	public void OnWarning(int arg_0, string arg_1, string arg_2)
	{
	}

	public void OnFlags(string arg_0, bool[] arg_1)
	{
	}

	public void OnRecordField(string arg_0, string arg_1, string arg_2, string arg_3, string arg_4, bool arg_5)
	{
	}

	public void OnBinaryField(byte[] arg_0, string arg_1, string arg_2, string arg_3, bool[] arg_4)
	{
	}

	public void OnMessage(string arg_0)
	{
	}

	public void OnCompleted(int arg_0)
	{
	}

	public void OnIndex(int arg_0)
	{
	}

	public void OnNamedValue(string arg_0, int arg_1, string arg_2)
	{
	}

	#endregion //Ignored SAX implementation

	#endregion //Methods

	#region Fields

	private ResultQueue queue = null;
	
	ContentStream output = null;
	System.Exception error = null;

	ApiRequestBuilder requestBuilder = null;
	ILogger logger = null;


	int workerId = 0;
	long fileCount = 0;
	string directory = null;

	#endregion //Fields
  }
}
