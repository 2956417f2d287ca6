/*
 * Tracks the batches of a bulk job that uses PK chunking. The element callbacks at the end collect
 * id, state, stateMessage, numberRecordsProcessed and numberRecordsFailed for each batchInfo
 * element into per-batch maps, and a JobPoller built over this tracker receives each HTTP
 * response. WaitForBatch polls one batch URL until that batch reaches NotProcessed, and
 * RefreshJobState re-reads the whole batch list. Callers then pick batches with
 * FirstCompletedBatchId, record their dropped rows with SetBatchRowCount and
 * DecrementBatchRowCount, test AllBatchesComplete, and write one status row per batch with
 * ReportBatchStatus. In the rowsDropped map, -1 marks a batch whose count has not been set yet.
 */
using System;
using System.Collections.Generic;

namespace SalesforceConnector
{
	// Abstracts an object used to store the batches of a PK chunking job and monitor their processing statuses.
	internal sealed class BulkBatchTracker : BatchStatusBase
	{
		/// <summary>
		/// Lock object passed only to the DataUtils.A call made between polls in WaitForBatch.
		/// </summary>
		private readonly object syncRoot = new object();

		private IStatementContext context;
		private ApiRequestBuilder requestBuilder;
		/// <summary>
		/// Base URL of the batch list: WaitForBatch appends a batch ID to it, and RefreshJobState
		/// uses it unchanged.
		/// </summary>
		private string batchUrl;

		private JobPoller poller;

		/// <summary>
		/// Text last delivered by OnValue; EndBatchElement copies it into the field named by the
		/// element that just closed.
		/// </summary>
		private string currentText;
		/// <summary>
		/// Scratch values for the batchInfo element being read. BeginBatchElement clears them, and
		/// EndBatchElement commits them to the maps when the batchInfo element closes.
		/// </summary>
		private string batchId, batchState, stateMessage, recordsFailedText, recordsProcessedText;

		/// <summary>
		/// When true, any batch that reports more than zero failed records sets batchError, which
		/// RefreshJobState then throws.
		/// </summary>
		private readonly bool enablePkChunking;

		/// <summary>
		/// Set from PkChunkingObjects.CanRunAsBatch. When true, FirstCompletedBatchId and
		/// ReportBatchStatus visit batch IDs in CaseInsensitiveComparer order instead of map order.
		/// </summary>
		private readonly bool sortBatches;
		/// <summary>
		/// Assigned only in EndBatchElement and never cleared, so once it is set, every later
		/// RefreshJobState call throws it.
		/// </summary>
		private SoapFaultException batchError;
		// Maps the ID of a batch to its state (Completed, Queued, etc.)
		private LookupMap<string, string> batchStates = ((LookupMap<string, string>)(new LookupMap<string, string>()));
		// Maps the ID of a batch to its error message if State is Failed
		private LookupMap<string, string> batchErrors = ((LookupMap<string, string>)(new LookupMap<string, string>()));
		// Maps the ID of a batch to its NumberRecordsProcessed
		private LookupMap<string, int> recordsProcessed = ((LookupMap<string, int>)(new LookupMap<string, int>()));
		// Maps the ID of a batch to its NumberRecordsFailed
		private LookupMap<string, int> recordsFailed = ((LookupMap<string, int>)(new LookupMap<string, int>()));
		// Maps the ID of a batch to its number of dropped rows
		private LookupMap<string, int> rowsDropped = ((LookupMap<string, int>)(new LookupMap<string, int>()));

		// Constructor.
		internal BulkBatchTracker(IStatementContext xmlCursor, ApiRequestBuilder conn, string query, bool enablePKC)
		{
			// Finish initializing.
			this.context = xmlCursor;
			this.requestBuilder = conn;
			this.batchUrl = query;

			this.poller = new JobPoller(this, this);

			this.sortBatches = PkChunkingObjects.CanRunAsBatch(this.context);
			this.enablePkChunking = enablePKC;
		}

		/// <summary>
		/// Returns true when any batch has a dropped-row count of 0 or more, that is, when
		/// SetBatchRowCount has run for it; a count already decremented to 0 still counts. With no
		/// batches, it returns false.
		/// </summary>
		public bool HasUnresolvedBatches()
		{
			IKeyEnumerator keys = DataUtils.vF(this.rowsDropped);
			while (keys.Tw()) {
					string id = ((string)(keys.TK()));
					if (this.rowsDropped.t(id) > -1) {

						return true;
					}
			}

			return false;
		}

		public int GetBatchCount()
		{
			// Counts every batch seen, whatever its state.
			return this.batchStates.q();
		}

		/// <summary>
		/// Returns the first batch that is Completed and whose dropped-row count is still -1, in
		/// sorted order when sortBatches is set; returns null when none qualifies. Example: batches
		/// A (Completed, -1) and B (Completed, 3) give A, and after SetBatchRowCount(A, 0) the next
		/// call gives null.
		/// </summary>
		public string FirstCompletedBatchId()
		{
			// Copies the keys into a list so that they can be sorted.
			ObjectList<string> ids = new ObjectList<string>();
			IKeyEnumerator elemEnum = DataUtils.vF(this.batchStates);
			while (elemEnum.Tw()) {
				string batchId = ((string)(elemEnum.TK()));
				ids.Add(batchId);
			}

			if (this.sortBatches) {
				// Sort the batch IDs
				ids.y(((System.Collections.Generic.IComparer<string>)(new CaseInsensitiveComparer())));
			}

            IFieldEnumerator<string> iter = ids.A();
            try
            {
                while (iter.MoveNext())
                {
                    string id = iter.Current;
                    string state = this.batchStates.t(id);
                    // States are compared case-sensitively with their exact spellings, here
                    // Completed.
                    if (state.Equals("Completed"))
                    {
                        int rowsDropped = this.rowsDropped.t(id);
                        if (rowsDropped == -1)
                        {
                            return id;
                        }
                    }
                }
            }
            finally
            {
                if (iter != null)
                {
                    ((IDisposable)iter).Dispose();
                }
            }

			return null;
		}

		// Keeps track of the number of rows dropped by each batch.
		public void SetBatchRowCount(string batchId, int rowsDropped)
		{
			this.rowsDropped.aS(batchId, rowsDropped);
		}

		/// <summary>
		/// Reads the stored value and subtracts one, so the ID must already be in the map. Example:
		/// two decrements after SetBatchRowCount(id, 2) leave 0, the value AllBatchesComplete waits
		/// for.
		/// </summary>
		public void DecrementBatchRowCount(string batchId)
		{
			this.rowsDropped.aS(batchId, this.rowsDropped.t(batchId) - 1);
		}

		// Waits for Salesforce to finish initializing a pk chunking job.
		public void WaitForBatch(string id, int pkChunkingTimeoutMs, int attempt, ILogger log)
		{
			// A timeout of -1 disables the deadline, and the loop then polls until NotProcessed or
			// Failed is seen. Otherwise the deadline is Clock.m() plus the timeout.
			long endTime = Clock.m() + pkChunkingTimeoutMs;

			this.poller.n();
			this.poller.d(false);

			// Poll the state of the batch
			string url = this.batchUrl + id;
			bool cancel = false;
			while (!cancel && (pkChunkingTimeoutMs == -1 || Clock.m() <= endTime))
			{

				ServiceQueryRunner response =
						this.requestBuilder.BuildAndSend(url, null, this.context.xa(), log);
				this.poller.H(response.RunQuery("get"));

				// Until the batch ID has appeared in a parsed response, the loop sends the next
				// request straight away, without the DataUtils.A step.
				if (this.batchStates.ContainsKey(id))
				{
					// Failed throws with the batch's stored stateMessage. Any other state, such as
					// Queued, goes through DataUtils.A with the attempt number before the next
					// poll.
					if (this.batchStates.t(id).Equals("NotProcessed"))
					{
						// this means the PK chunking job has finished
						cancel = true;
					}
					else if (this.batchStates.t(id).Equals("Failed"))
					{
						throw new SoapFaultException("Salesforce", "Batch has failed: " + this.batchErrors.t(id));
					}
					else
					{
						DataUtils.A(this.syncRoot, attempt);
					}
				}
			}

			// Reached only when the deadline passed before NotProcessed was seen.
			if (!cancel)
			{
				throw new SoapFaultException("Salesforce", "Timed out waiting PK chunking to initialize.");
			}
		}

		// Queries batchInfoList to get a list of the batches of a PK chunking job.
		public void RefreshJobState(ILogger log)
		{
			// Calls the same poller preparation as WaitForBatch before sending the request.
			this.poller.n();
			this.poller.d(false);

			ServiceQueryRunner response =
					this.requestBuilder.BuildAndSend(this.batchUrl, null, this.context.xa(), log);
        
        try
        {
        
            this.poller.H(response.RunQuery("get"));
        }
        finally
        {
            // Runs even when reading the response throws, and in that case replaces that exception
            // with the batch error.
            if(this.batchError != null)
            {
                throw this.batchError;
            }
        }
		}

		// Determines if we should stop requesting for the job's PK chunked batch list.
		public bool AllBatchesComplete()
		{

			IKeyEnumerator elemEnum = DataUtils.vF(this.batchStates);
			while (elemEnum.Tw()) {
				string id = ((string)(elemEnum.TK()));
				string state = this.batchStates.t(id);

				// Completed, Failed and NotProcessed are end states; any other state keeps the job
				// open.
				bool noLongerProcessed = state.Equals("Completed") || state.Equals("Failed") || state.Equals("NotProcessed");
				if (!noLongerProcessed)
				{
					// One or more of the batchInfos in this list is still being processed
					return false;
				}
				if (state.Equals("Completed"))
				{
					// A completed batch also needs a dropped-row count of exactly 0, so both an
					// unclaimed batch (-1) and a batch with rows outstanding keep the result
					// false. An empty batch list gives true.
					int rowsDropped = this.rowsDropped.t(id);
					if (rowsDropped != 0)
					{
						// One or more of the batchInfos has errors
						return false;
					}
				}
			}
    
			return true;
		}

		// Outputs information about the batches of the PK chunking job to the provider's output buffer.
		public void ReportBatchStatus(BulkApiClient writer, string query, string type)
		{
			// Rows go to the column schema from writer.A(). Each row has nine values: success
			// flag, code 0/1/2, message, status, processed count, batch ID, type, query and an
			// empty last value.
			ColumnSchema results = writer.A();

			// Tracks the number of successful batches
			int okCount = 0;

			// To make the LastResultInfo table more readable, order by batch ID
			ObjectList<string> ids = new ObjectList<string>();
			IKeyEnumerator elemEnum = DataUtils.vF(this.batchStates);
			while (elemEnum.Tw()) {
				string id = ((string)(elemEnum.TK()));
				ids.Add(id);
			}

			if (this.sortBatches)
			{
				ids.y(((System.Collections.Generic.IComparer<string>)(new CaseInsensitiveComparer())));
			}

            IFieldEnumerator<string> iter = ids.A();
            try
            {
                while (iter.MoveNext())
                {
                    string id = iter.Current;
                    string state = this.batchStates.t(id);
                    // Missing map entries fall back to null or 0, so the row can still be built.
                    string errorMsg = this.batchErrors.ContainsKey(id) ? this.batchErrors.t(id) : null;
                    int processedCount = this.recordsProcessed.ContainsKey(id) ? this.recordsProcessed.t(id) : 0;
                    int failedCount = this.recordsFailed.ContainsKey(id) ? this.recordsFailed.t(id) : 0;

                    ResultList values = new ResultList(9);
                    // Example: a Completed batch with 500 processed and 0 failed gives true, 0,
                    // empty, READ, 500. With 3 failed, it gives false, 1, "3 failed rows:
                    // <message>", DROPPED, 500.
                    if (state.Equals("Completed"))
                    {
                        okCount++;
                        if (failedCount == 0)
                        {
                            values.Add("true");
                            values.Add("0");
                            values.Add("");
                            values.Add("READ");
                            values.Add(string.Concat(processedCount));
                            values.Add(id);
                            values.Add(type);
                            values.Add(query);
                            values.Add("");
                        }
                        else
                        {
                            // Something's wrong with the data/mapping so one or more rows failed.
                            string reason = !DataUtils.sg(errorMsg) ? ": " + errorMsg : "";
                            values.Add("false");
                            values.Add("1");
                            values.Add(failedCount + " failed rows" + reason);
                            values.Add("DROPPED");
                            values.Add(string.Concat(processedCount));
                            values.Add(id);
                            values.Add(type);
                            values.Add(query);
                            values.Add("");
                        }
                    }
                    else if (state.Equals("NotProcessed"))
                    {
                        // NotProcessed is reported as a success, with status CANCELED and zero
                        // processed records.
                        okCount++;
                        values.Add("true");
                        values.Add("0");
                        values.Add("Batch was canceled by Salesforce");
                        values.Add("CANCELED");
                        values.Add("0");
                        values.Add(id);
                        values.Add(type);
                        values.Add(query);
                        values.Add("");
                    }
                    else
                    {
                        // The batch has failed.
                        values.Add("false");
                        // Any state other than Completed and NotProcessed lands here, so a batch
                        // still Queued or InProgress is also written as FAILED with code 2.
                        values.Add("2");
                        values.Add(errorMsg);
                        values.Add("FAILED");
                        values.Add("0");
                        values.Add(id);
                        values.Add(type);
                        values.Add(query);
                        values.Add("");
                    }

                    try
                    {
                        // A SoapFaultException passes through unchanged; anything else is wrapped
                        // with a message about reporting the bulk query status.
                        results.O(values);
                    }
                    catch (SoapFaultException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new SoapFaultException("Salesforce", "Could not report status of bulk query: " + DataUtils.vg(ex), ex);
                    }
                }
            }
            finally
            {
                if (iter != null)
                {
                    ((IDisposable)iter).Dispose();
                }
            }

			// okCount counts Completed batches, with or without failed records, and NotProcessed
			// batches. An empty batch list also throws here, because okCount stays 0.
			if (okCount == 0)
			{
				throw new SoapFaultException("Salesforce", "Could not execute bulk query, all batches were unsuccessful. Check LastResultInfo#TEMP for more information.");
			}
		}

		public void OnStartElement(string readString)
		{
		}

		public void OnEndElement(string localName)
		{
		}

		public void OnAttribute(int index, string namespaceURI)
		{
		}

		public void OnAttributeList(string name, string[] atts)
		{
		}

		public void OnEndDocument(string name)
		{
		}

		public void OnComment(string name)
		{
		}

		public void OnProcessingInstruction(string ch)
		{
		}

		public void OnNamespaceDeclared(string name, string value)
		{
		}

		public void OnEntityReference(string namespaceURI, string localName)
		{
		}

		// Receives the characters for an element from the SAX parser.
		public void OnValue(string str)
		{
			// Holds only the latest text; EndBatchElement reads it when the matching element
			// closes.
			this.currentText = str;
		}

		// Initializes the state of this receiver class.
		public void BeginBatchElement(string namespaceURI, string localName, string qname, bool start)
		{
			// Clearing the fields at each batchInfo start keeps a missing child element from
			// inheriting the previous batch's value.
			if (localName.Equals("batchInfo"))
			{
				this.batchId = "";
				this.batchState = "";
				this.stateMessage = "";
				this.recordsProcessedText = "";
				this.recordsFailedText = "";
			}
		}

		// Stores a piece of info about the batch for this state of the callback.
		public void EndBatchElement(string namespaceURI, string localName, string qname, bool start)
		{
			// Child elements close before their batchInfo, so their text is already in the scratch
			// fields when this branch commits them.
			if (localName.Equals("batchInfo"))
			{
				// The -1 placeholder is set only for new IDs, so re-reading the batch list keeps
				// dropped-row counts already recorded.
				if (!this.rowsDropped.ContainsKey(this.batchId))
				{
					this.rowsDropped.aS(this.batchId, -1);
				}
				this.batchStates.aS(this.batchId, this.batchState);
				this.batchErrors.aS(this.batchId, DataUtils.AL(this.stateMessage, ""));
				try
				{
					// Missing or unparseable counts end up as 0, through either the default or the
					// catch.
					this.recordsProcessed.aS(this.batchId, DataUtils.Ae(this.recordsProcessedText, 0));
				}
				catch (Exception)
				{
					this.recordsProcessed.aS(this.batchId, 0);
				}
				try
				{
					int numberRecordsFailed = DataUtils.Ae(this.recordsFailedText, 0);
					if (numberRecordsFailed > 0 && this.enablePkChunking)
					{
						this.batchError = new SoapFaultException("500", DataUtils.TS("The batch with id = '{0}' has failed with state = '{1}'.", batchId, batchState));
					}
					this.recordsFailed.aS(this.batchId, numberRecordsFailed);
				}
				catch (Exception)
				{
					this.recordsFailed.aS(this.batchId, 0);
				}
			}
			else if (localName.Equals("id"))
			{
				this.batchId = this.currentText;
			}
			else if (localName.Equals("state"))
			{
				this.batchState = this.currentText;
			}
			else if (localName.Equals("stateMessage"))
			{
				this.stateMessage = this.currentText;
			}
			else if (localName.Equals("numberRecordsProcessed"))
			{
				this.recordsProcessedText = this.currentText;
			}
			else if (localName.Equals("numberRecordsFailed"))
			{
				this.recordsFailedText = this.currentText;
			}
		}
	}
}
