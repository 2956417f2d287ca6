/*
 * Runs a Salesforce Bulk API CSV query and feeds the downloaded rows into a page buffer. Execute
 * reads the settings and calls CreateJob to create the job and its batch. It then starts download
 * workers that share resultQueue and hands control to ProcessResults, which loops until
 * batchTracker reports every batch complete. In that loop PollBatches queues the result
 * identifiers of completed batches, and the workers turn them into files. Each file is decoded and
 * passed through WriteChars into a CsvChunkReader built on this object, which is the source of the
 * per-field AddColumn and per-row FlushColumns calls. Any error found while parsing is stored in
 * fatalError and raised once the current file has been cleaned up, and ProcessResults closes the
 * job when it ends.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SalesforceConnector
{
	/// <summary>
	/// This class represents a stored procedure which uses the Salesforce Bulk REST API to query for large datasets.
	/// </summary>
	class BulkQueryOperation : SalesforceSoapClient, IOperation, ICsvSink, ICharWriter
	{
		public string GetErrorText()
		{
			string error = null;

			return error;
		}

		/// <summary>
		/// Lock object passed together with pollingInterval in ProcessResults when no worker has a
		/// finished file to hand over.
		/// </summary>
		private readonly object waitLock = new object();

		/// <summary>
		/// Standard objects that support PK chunking at any API version. SupportsPkChunking
		/// compares them against an object name that Execute has already lowercased, so every entry
		/// must stay lowercase.
		/// </summary>
		private static string[] chunkableObjects = new string[] { "account", "campaign", "campaignmember", "case", "contact", "lead", "loginhistory", "opportunity", "task", "user" };
		/// <summary>
		/// The suffix on this array and the ones below is the minimum API version at which its
		/// objects qualify. The checks use &gt;=, so an object in the V53 list also qualifies at
		/// 54, 55 and above. The order in which the arrays are declared has no effect.
		/// </summary>
		private static string[] chunkableObjectsV50 = new string[] { "accountcontactrelation", "accountteammember", "aivisitsummary", "asset", "b2bmktactivity", "b2bmktprospect", "candidateanswer", "casearticle", "casecomment", "conversationentry", "einsteinanswerfeedback", "emailmessage", "engagementscore", "event", "eventrelation", "feeditem", "individual", "leadinsight", "livechattranscript", "loyaltyledger", "loyaltymembercurrency", "loyaltymembertier", "loyaltypartnerproduct", "loyaltyprogrammember", "loyaltyprogrampartner", "note", "objectterritory2association", "opportunitycontactrole", "opportunityhistory", "opportunitylineitem", "opportunitysplit", "opportunityteammember", "pricebook2", "pricebookentry", "product2", "quicktext", "quote", "quotelineitem", "replytext", "scoreintelligence", "termdocumentfrequency", "transactionjournal", "userrole", "voicecall", "workorder", "workorderlineitem" };
		private static string[] chunkableObjectsV51 = new string[] { "claim", "claimparticipant", "contractlineitem", "customerproperty", "insurancepolicy", "insurancepolicyasset", "insurancepolicyparticipant", "productconsumed", "productrequired", "servicecontract" };
		private static string[] chunkableObjectsV55 = new string[] { "contentdistribution", "contentdocument", "contentversion", "conversationreason", "conversationreasonexcerpt", "conversationreasongroup", "loyaltyaggrpointexprledger", "loyaltyprogrammbrpromotion", "loyaltyprogrampartnerledger", "voucher" };
		private static string[] chunkableObjectsV53 = new string[] { "assignedresource", "conversationdefinitioneventlog", "linkedarticle", "mlretrainingfeedback", "taskrelation", "voicecallrecording", "webcart", "workloadunit" };
		private static string[] chunkableObjectsV54 = new string[] { "changerequest", "incident", "order", "orderitem", "problem", "workplan", "workplantemplate" };

		private string jobUrl; // Root URI for calls to the bulk API
		private BulkRequestFactory requestFactory; // Manages the interaction with the bulk API
		private BulkJobClient statusParser; // Parses job and batch responses
		private BlockingStringQueue resultQueue; // The queue of results to download
		private string jobId; // The job ID, null unless a job has been created
		private string batchId; // The identifier for the lead batch
		private BulkBatchTracker batchTracker; // Manages the state of the downloaded results
		private int timeout; // Query timeout
		private int pollingInterval; // Polling interval
		private IMetadataCache logger; // Logging
		private Exception fatalError; // Key exception which occurred during processing that should abort the procedure
		private CsvChunkReader csvReader; // Reads the downloaded CSV files.
		private ObjectAlias recordBatch; // A buffer of records which have been pulled out of the CSV output
		private int columnIndex; // The current column index within the record being read
		private int pageSize; // The number of records in a page of the page buffer
		private PageBuffer pageBuffer; // A record holder which can hold lots of the queried records.
		/// <summary>
		/// Output column positions at which placeholder columns are inserted into the header. It
		/// stays null when bulkquerydummyfields has no entries.
		/// </summary>
		private int[] dummyFieldPositions = null;
		/// <summary>
		/// Maps each CSV column index to its output column index and skips the placeholder slots.
		/// FlushColumns rebuilds it from the header row.
		/// </summary>
		private int[] columnMap = null;
		/// <summary>
		/// Set to true at the start of every file and cleared at the end of that file's first row,
		/// because each result file begins with its own header.
		/// </summary>
		private bool readingHeader;
		private ItemList<string> columnNames = new ItemList<string>(); // The column names received in the CSV header, in the right order.
		/// <summary>
		/// Maps lowercased CSV header names to output column names. AddColumn looks names up in
		/// lowercase to match.
		/// </summary>
		private ColumnDictionary aliasMap = new ColumnDictionary();
		/// <summary>
		/// A value of 0 makes the next PollBatches call run immediately instead of being throttled.
		/// </summary>
		private long lastPollTime = 0;

		private void Log(string message)
		{
			if (logger != null)
			{
				logger.er(2, "[Salesforce|Batch] ", message);
			}
		}

		/// <summary>
		/// Custom objects, whose names end in "__c", always qualify, so the version is never read
		/// for them. Other objects go through the lists in turn, using the APIVersion value
		/// truncated to an int, so 53.9 compares as 53. Example: "order" returns true at version 54
		/// and false at 53.
		/// </summary>
		private bool SupportsPkChunking(string objectName)
		{
			if (objectName.EndsWith("__c"))
			{
				return true;
			}

			int apiVersion = (int)SafeStringUtil.z(m.AX("APIVersion"), 56.0);

			if (Array.IndexOf(chunkableObjects, objectName) >= 0)
			{
				return true;
			}

			if (apiVersion >= 50 && Array.IndexOf(chunkableObjectsV50, objectName) >= 0)
			{
				return true;
			}

			if (apiVersion >= 51 && Array.IndexOf(chunkableObjectsV51, objectName) >= 0)
			{
				return true;
			}

			if (apiVersion >= 53 && Array.IndexOf(chunkableObjectsV53, objectName) >= 0)
			{
				return true;
			}

			if (apiVersion >= 54 && Array.IndexOf(chunkableObjectsV54, objectName) >= 0)
			{
				return true;
			}

			if (apiVersion >= 55 && Array.IndexOf(chunkableObjectsV55, objectName) >= 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Builds the alias dictionary by splitting the mapping with ';' and then splitting each
		/// piece with '='. The left side is lowercased to become the key. For example,
		/// "Id=RecordId;Name=Title" maps id to RecordId and name to Title.
		/// </summary>
		private ColumnDictionary ParseAliasMapping(string mapping)
		{
			ColumnDictionary aliases = new ColumnDictionary();

			if (!SafeStringUtil.Pd(mapping))
			{
				string[] pairs = SafeStringUtil.yX(mapping, true, ";");

				foreach (string pair in pairs)
				{
					string[] parts = SafeStringUtil.yX(pair, true, "=");
					aliases.d(parts[0].ToLower(), parts[1]);
				}
			}

			return aliases;
		}

		/// <summary>
		/// Makes two requests in sequence. The first creates the job with the query or queryAll
		/// operation, and the second posts the query text as the job's first batch. jobId must be
		/// set before the second request because the batch URL is built from it.
		/// </summary>
		private void CreateJob(bool parallel)
		{
			string objectName = m.AX("objectname").ToLower();
			HttpBodyWriter writer = requestFactory.CreateRequest(jobUrl, "application/xml; charset=UTF-8", m.IY());
			ISamlHttpClient client = new ISamlHttpClient();

			try
			{
				try
				{
					statusParser.a();
					statusParser.R(true);
					// queryAll is chosen when IsDeletedOrArchived decides the query targets
					// deleted or archived rows. The job's concurrency mode follows the parallel
					// flag.
					bool queryAll = IsDeletedOrArchived(m.IY(), (ExecutionResult)m.Ar("query"));
					string operation = queryAll ? "queryAll" : "query";
					string template = "<jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\">\r\n  <operation>{0}</operation>\r\n  <object>{1}</object>\r\n  <concurrencyMode>{2}</concurrencyMode>\r\n  <contentType>CSV</contentType>\r\n</jobInfo>";
					writer.a(SafeStringUtil.kB(template, new string[] { operation, objectName, parallel ? "Parallel" : "Serial" }));
					statusParser.L(client.O(writer));
					statusParser.Vm("/jobInfo/id");
					jobId = statusParser.mm();
				}
				catch (Exception ex)
				{
					// The ConfigurationError thrown just below is caught by the inner catch, so
					// the message that finally surfaces combines the original exception with the
					// error that carries the server's exceptionMessage.
					try
					{
						statusParser.a();
						statusParser.L(client.g());
						statusParser.Vm("/error/exceptionMessage");
						throw new ConfigurationError("QueryBulk", "Failed to create job: " + statusParser.mm());
					}
					catch (Exception inner)
					{
						throw new ConfigurationError("QueryBulk", "Failed to create job: " + SafeStringUtil.qP(ex) + ": " + SafeStringUtil.qP(inner));
					}
				}
			}
			finally
			{
				writer.O();
			}

			// The batch body is the raw query text sent as CSV. With PK chunking enabled, this is
			// the batch that Execute later waits on before processing starts.
			writer = requestFactory.CreateRequest(jobUrl + jobId + "/batch/", "text/csv; charset=UTF-8", m.IY());

			try
			{
				try
				{
					client.Q();
					writer.a(m.AX("query"));
					statusParser.a();
					statusParser.L(client.O(writer));
					statusParser.Vm("/batchInfo/id");
					batchId = statusParser.mm();
				}
				catch (Exception ex)
				{
					throw new ConfigurationError("QueryBulk", "Failed to create batch: " + SafeStringUtil.qP(ex));
				}
			}
			finally
			{
				writer.O();
			}
		}

		/// <summary>
		/// Fetches a completed batch's result list and queues one entry for each result element, in
		/// the form "batchId|resultId|resultUrl/resultId". Downloaders take entries from this
		/// queue. The count returned is recorded by PollBatches so that each processed file can be
		/// counted off against its batch.
		/// </summary>
		private int EnqueueBatchResults(string completedBatchId)
		{
			string resultUrl = jobUrl + jobId + "/batch/" + completedBatchId + "/result";
			Log("Fetching results of batch " + completedBatchId);

			HttpBodyWriter writer = requestFactory.CreateRequest(resultUrl, null, m.IY());
			string response = new ISamlHttpClient().j(writer);
			writer.O();

			statusParser.a();
			statusParser.R(true);
			statusParser.L(response);
			statusParser.Vm("/result-list");

			int count = 0;

			for (int i = 0; i < statusParser.mp(); i++)
			{
				// The element paths use 1-based positions, which is why i + 1 is used. The path is
				// set back to /result-list after each child so the next index resolves from the
				// list again.
				statusParser.Vm("/result-list/[" + (i + 1) + "]");

				if (SafeStringUtil.yA("result", statusParser.H()))
				{
					string resultId = statusParser.mm();
					Log("Enqueuing result " + resultId + " for batch " + completedBatchId);
					resultQueue.Enqueue(completedBatchId + "|" + resultId + "|" + resultUrl + "/" + resultId);
					count++;
				}

				statusParser.Vm("/result-list");
			}

			Log("Batch " + completedBatchId + " had " + count + " results");
			return count;
		}

		/// <summary>
		/// Throttled to one pass per pollingInterval, measured from lastPollTime. One pass drains
		/// every completed batch until FindCompletedBatch returns null. It is also called from
		/// FlushColumns, so new results keep being queued while a long file is being parsed.
		/// </summary>
		private void PollBatches()
		{
			long now = SystemClock.U();

			if (now - lastPollTime < this.pollingInterval)
			{
				return;
			}

			lastPollTime = now;
			batchTracker.SubmitChunkingJob();

			while (true)
			{
				string completedBatchId = batchTracker.FindCompletedBatch();

				if (completedBatchId == null)
				{
					break;
				}

				int count = EnqueueBatchResults(completedBatchId);
				batchTracker.SetBatchResultCount(completedBatchId, count);
			}
		}

		/// <summary>
		/// Sends the state Closed update for the job and returns the raw response text.
		/// </summary>
		public string CloseJob()
		{
			HttpBodyWriter writer = requestFactory.CreateRequest(jobUrl + jobId, "application/xml; charset=UTF-8", m.IY());
			string response = null;

			try
			{
				writer.a("<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Closed</state></jobInfo>");
				response = new ISamlHttpClient().O(writer);
			}
			finally
			{
				writer.O();
			}

			return response;
		}

		/// <summary>
		/// Processes downloaded files one at a time until all batches are complete. Workers are
		/// checked round-robin, and workerIndex advances before each check. With three workers
		/// where the last one used was 0, the scan checks 1, 2 and then 0, and a pass makes at most
		/// workers.Length checks.
		/// </summary>
		private void ProcessResults(IBatchRequest[] workers)
		{
			lastPollTime = 0L;
			int workerIndex = 0;
			IFileReader reader = null;
			byte[] buffer = new byte[8192];
			csvReader = new CsvChunkReader(this);
			StreamTextDecoder decoder = null;

			try
			{
				PollBatches();

				while (!batchTracker.AllBatchesComplete())
				{
					PollBatches();
					IOptionBag result = null;

					for (int attempt = 0; attempt < workers.Length; attempt++)
					{
						workerIndex = (workerIndex + 1) % workers.Length;
						IBatchRequest worker = workers[workerIndex];

						if (worker.Gs(0))
						{
							result = worker.ID();
							break;
						}
					}

					if (result == null)
					{
						SafeStringUtil.y(waitLock, this.pollingInterval);
					}
					else
					{
						string fileName = result.Gk("filename");
						reader = (IFileReader)FileBytes.t(m, fileName, 0);
						// A new decoder is created for each file, with this object as its
						// character sink, so decoded text reaches WriteChars.
						readingHeader = true;
						decoder = new StreamTextDecoder(4096, "utf-8", SalesforceSoapClient.GetDecoderReplacement(m), this);
						fatalError = null;
						Log("Got next file from download worker, reading file " + fileName);

						int read = 0;

						// The first exception is kept and the next iteration breaks out of the
						// loop. A read or parse failure therefore ends the file without looping
						// forever.
						while (true)
						{
							try
							{
								if (fatalError != null)
								{
									break;
								}

								read = reader.m(buffer);

								if (read <= 0)
								{
									break;
								}

								decoder.U(buffer, 0, read);
							}
							catch (Exception ex)
							{
								if (fatalError == null)
								{
									fatalError = ex;
								}
							}
						}

						// A partly filled record batch left at the end of the file is handed to
						// the page buffer here, because FlushColumns only hands a batch over when
						// it is replaced.
						if (this.recordBatch != null && this.recordBatch.lX() > 0)
						{
							pageBuffer.Ch(this.recordBatch);
							m.IM();
							this.recordBatch = null;
						}

						try
						{
							decoder.a(false);
						}
						catch (Exception)
						{
						}

						decoder = null;
						csvReader.Br();
						Log("Current file completed, deleting " + fileName);

						try
						{
							reader.IJ();
						}
						catch (Exception)
						{
						}

						SafeStringUtil.Md(fileName);
						// Counts one processed file against its batch, which allows the tracker to
						// treat that batch as finished.
						batchTracker.DecrementBatchResultCount(result.Gk("batchid"));

						if (fatalError != null)
						{
							// A ConfigurationError is rethrown unchanged. Any other error is
							// wrapped with the file name.
							if (fatalError is ConfigurationError)
							{
								throw (ConfigurationError)fatalError;
							}

							throw new ConfigurationError("Salesforce", "Could not process data in batch file (" + fileName + "): " + SafeStringUtil.qP(fatalError), fatalError);
						}
					}
				}
			}
			finally
			{
				// Each cleanup step is guarded separately so that a failure in one does not skip
				// the others. CloseJob runs last and is unguarded, so an error from it propagates.
				try
				{
					csvReader.Bq();
				}
				catch (Exception)
				{
				}

				try
				{
					if (decoder != null)
					{
						decoder.a(true);
					}
				}
				catch (Exception)
				{
				}

				try
				{
					if (reader != null)
					{
						reader.IJ();
					}
				}
				catch (Exception)
				{
				}

				CloseJob();
			}
		}

		/// <summary>
		/// The order of steps matters here. requestFactory and statusParser must exist before
		/// CreateJob, jobId is needed for the worker state keys and batch URLs, and batchTracker is
		/// built only after the workers are running.
		/// </summary>
		public void Execute(IExecutionContext context)
		{
			m = context;
			EnsureSession(context);

			string downloadDir = m.AX("batchdownloaddir");
			string objectName = m.AX("objectname").ToLower();
			bool passthrough = SafeStringUtil.yH(m.AX(""), false);
			bool allowParallel = SafeStringUtil.yH(m.AX("allowparallel"), true);
			// Chunking is used only when the object supports it and the bulkQuerySupportsChunking
			// setting also allows it.
			bool chunking = SupportsPkChunking(objectName) && SafeStringUtil.yH(m.AX("bulkQuerySupportsChunking"), true);
			int dummyFieldCount = m.Au("bulkquerydummyfields");

			if (dummyFieldCount > 0)
			{
				dummyFieldPositions = new int[dummyFieldCount];

				for (int i = 0; i < dummyFieldCount; i++)
				{
					dummyFieldPositions[i] = SafeStringUtil.yk(m.sV("bulkquerydummyfields", i), 0);
				}
			}

			requestFactory = new BulkRequestFactory(this.SessionId, passthrough, chunking, m.AX("chunkSize"));
			statusParser = new BulkJobClient(null, this);
			aliasMap = this.ParseAliasMapping(m.AX("aliasmapping"));

			IConnection connection = (IConnection)context.Ar("connection");
			logger = connection.TM();
			IStateStore stateStore = (IStateStore)context.Ar("statestore");
			IBulkSession session = ((ConfigProvider)(object)connection).Vw();

			pageSize = SafeStringUtil.yk(m.AX("BulkPageSize"), 2000);
			// BulkQueryTimeout is given in minutes and converted to milliseconds, so 20 becomes
			// 1,200,000.
			timeout = SafeStringUtil.yk(m.AX("BulkQueryTimeout"), 20) * 60000;
			int threadCount = SafeStringUtil.yk(connection.sG("MaxThreads"), 5);

			// Without parallel mode only one worker is started, and CreateJob also requests Serial
			// concurrency.
			if (!allowParallel)
			{
				threadCount = 1;
			}

			this.pollingInterval = SafeStringUtil.yk(m.AX("BulkPollingInterval"), 500);
			IBatchRequest[] workers = new IBatchRequest[threadCount];
			pageBuffer = (PageBuffer)m.Ar("QueryPageBuffer");
			jobUrl = SalesforceSoapClient.BuildAsyncJobUrl(this.ServerUrl);
			CreateJob(allowParallel);

			try
			{
				resultQueue = new BlockingStringQueue();

				for (int i = 0; i < workers.Length; i++)
				{
					BulkResultDownloader downloader = new BulkResultDownloader(i, resultQueue, downloadDir, requestFactory);
					IBatchRequest worker = context.sD(downloader, context.IY());
					worker.Gu(5);
					// The timeout is converted back to seconds here, so 1,200,000 becomes 1200.
					worker.GC(timeout / 1000);
					worker.GX(1);

					WorkerHandle handle = new WorkerHandle();
					handle.G = worker;
					// Each worker handle is stored under the key "<jobId>-worker-<i>".
					stateStore.BJ(jobId + "-worker-" + i, handle);

					worker.Gs(0);
					workers[i] = worker;
				}

				string batchUrl = jobUrl + jobId + "/batch/";

				// Without chunking, the tracker watches the URL of the single batch. With
				// chunking, it watches the job's whole batch list, because the chunked batches are
				// added later.
				if (!requestFactory.IsPkChunkingEnabled())
				{
					batchUrl += batchId;
				}

				batchTracker = new BulkBatchTracker(m, requestFactory, batchUrl);

				if (allowParallel && requestFactory.IsPkChunkingEnabled())
				{
					Log("Waiting for dummy batch " + batchId + " to initialize");
					batchTracker.WaitForPkChunkingStart(batchId, timeout, this.pollingInterval);
				}

				ProcessResults(workers);
			}
			finally
			{
				// Completing the queue lets the workers stop waiting for more entries before they
				// are shut down and the batch statuses are reported.
				if (resultQueue != null)
				{
					resultQueue.Complete();
				}

				foreach (IBatchRequest worker in workers)
				{
					worker.Iq();
				}

				batchTracker.ReportBatchStatuses(session, objectName, jobId);
			}
		}

		public void WriteChars(char[] buffer, int offset, int count)
		{
			csvReader.wo(buffer, offset, count);
		}

		/// <summary>
		/// While reading the header it collects column names with aliases applied, but only when
		/// pageBuffer.R() is false. For data rows it writes the value into recordBatch at the
		/// output position given by columnMap. A ConfigurationError is kept in fatalError, which
		/// turns the later calls into no-ops.
		/// </summary>
		public void AddColumn(string value)
		{
			if (fatalError != null)
			{
				return;
			}

			if (readingHeader)
			{
				if (!pageBuffer.R())
				{
					string name = value;

					if (aliasMap.ContainsKey(value.ToLower()))
					{
						name = (string)aliasMap.U(value.ToLower());
					}

					columnNames.Add(name);
				}
			}
			else
			{
				try
				{
					if (columnIndex == 0)
					{
						this.recordBatch.ll();
					}

					this.recordBatch.NG(columnMap[columnIndex], SafeStringUtil.Pd(value) ? null : value);
					columnIndex++;
				}
				catch (ConfigurationError ex)
				{
					fatalError = ex;
				}
			}
		}

		/// <summary>
		/// Runs at the end of each row. After the header row it builds columnMap and sizes the page
		/// buffer. After every row it resets columnIndex and, when needed, replaces recordBatch.
		/// </summary>
		public void FlushColumns()
		{
			if (fatalError != null)
			{
				return;
			}

			if (readingHeader)
			{
				if (!pageBuffer.R())
				{
					int columnCount = columnNames.Pk();

					if (dummyFieldPositions != null)
					{
						for (int i = 0; i < dummyFieldPositions.Length; i++)
						{
							columnNames.S(dummyFieldPositions[i], "evdefen$dummy");
						}
					}

					// The loop moves outputIndex across every name but moves csvIndex only past
					// real columns. For names A, evdefen$dummy, B and C, columnMap becomes [0, 2,
					// 3].
					int csvIndex = 0;
					int outputIndex = 0;
					columnMap = new int[columnCount];
					ItemCursor<string> cursor = columnNames.S();

					try
					{
						while (cursor.MoveNext())
						{
							string name = cursor.Current;

							if (!name.Equals("evdefen$dummy"))
							{
								columnMap[csvIndex] = outputIndex;
								csvIndex++;
							}

							outputIndex++;
						}
					}
					finally
					{
						if (cursor != null)
						{
							((IDisposable)cursor).Dispose();
						}
					}

					string[] names = columnNames.Q();

					try
					{
						// The capacity is pageSize multiplied by the output column count, so 2000
						// × 4 gives 8000. On failure the error is stored and the method returns
						// before readingHeader is cleared.
						pageBuffer.NZ(pageSize * columnNames.Pk(), names);
					}
					catch (Exception ex)
					{
						fatalError = ex;
						return;
					}

					columnNames = null;
				}

				readingHeader = false;
			}

			columnIndex = 0;

			// A new batch is taken from the page buffer when none exists or when recordBatch.lF()
			// is true. The previous batch is handed over first.
			if (this.recordBatch == null || this.recordBatch.lF())
			{
				try
				{
					PollBatches();

					if (this.recordBatch != null)
					{
						pageBuffer.Ch(this.recordBatch);
						m.IM();
					}

					this.recordBatch = pageBuffer.lA();
				}
				catch (ConfigurationError ex)
				{
					fatalError = ex;
				}
			}
		}
	}

}
