using System;

namespace BigQueryConnector {
	internal sealed class StreamingInsertCommand : BulkJobBase {
		private string batchIdPrefix;
		// maximum number of requests that may be pending at once
		// delay in milliseconds before the first retry, doubled for each further retry
		// maximum number of retries to attempt for failed batches
		private int maxPendingRequests, retryDelay, maxRetries;
		// batching limits: maximum number of rows and bytes in a single request (inclusive)
		private int maxRows, maxBytes;
		// stores the request object being used to process each batch
		private ConditionBatch<ResultSource> requests;
		// the responses collected for each batch
		private ConditionBatch<ConditionBatch<ConfigRecord>> responses;
		// keep track of the number of rows in each batch
		private ConditionBatch<int> batchRowCounts;
		// count the total number of requests which have yet to receive a response
		private int pendingRequests;
		// store the number of batches that we have posted in total
		private int batchCount;
		// keep track of which batch we're working on
		private int processedBatches;
		// keep track of the number of rows that were inserted successfully
		private int insertedRows;
		// payload of each batch; used for retries
		private ConditionBatch<string> payloads;
		// number of rows not yet accounted for by a completed batch
		private int remainingRows;
		// set while failed batches are being retried
		private bool retrying;
		// the batches which failed and still need to be retried
		private bool[] failedBatches;

		public StreamingInsertCommand(ConnectionContext context, ConfigRecord settings, BigQueryService service, string batchIdPrefix, int maxPendingRequests, int retryDelay, int maxRetries) : base(context, settings, service) {
			this.batchIdPrefix = batchIdPrefix;
			this.maxPendingRequests = maxPendingRequests;
			this.retryDelay = retryDelay;
			this.maxRetries = maxRetries;
			maxRows = 10000;
			maxBytes = 2621440;
		}

		// configure the batching limits - has to be done before calling Execute to have any effect
		public void SetMaxRows(int maxRows) {
			this.maxRows = maxRows;
		}

		public void SetMaxBytes(int maxBytes) {
			this.maxBytes = maxBytes;
		}
		
		// starts a request that sends one batch payload
		private ResultSource QueueRequest(string batchId, string payload, int rowCount) {
			ConfigRecord request = base.Client.YM();
			StringUtils.Wk(Settings, request, true);
			request.dV("Request", payload);
			request.dV("LoggingBatchId", batchId);
			ResultSource result = base.Client.dS(new StreamingInsertOperation(), request);
			result.YB(10000);
			result.Yd(1);
			int timeout = StringUtils.Bs(Settings.qV("Timeout"), 60);
			result.Yo(timeout);
			result.YS(0);
			// a retried request takes the place of the batch it resends
			if (!retrying) {
				this.requests.Add(result);
				payloads.Add(payload);
				responses.Add(new ConditionBatch<ConfigRecord>());
				batchRowCounts.Add(rowCount);
			}
			pendingRequests++;
			return result;
		}

		// waits until one of the active requests has finished and collects its responses
		private void WaitForAnyRequest() {
			while (true) {
				for (int index = 0; index < this.requests.oo(); index++) {
					ResultSource request = this.requests.dC(index);
					ConditionBatch<ConfigRecord> batchResponses = responses.dC(index);
					// skip if it's null
					if (request == null)
						continue;
					bool rateLimited = false;
					try {
						while (request.YS(10)) {
							batchResponses.Add(request.gw());
						}
					} catch (Exception ex) {
						if (StringUtils.kz(ex, typeof(BigQueryRateLimitException)) != null) {
							rateLimited = true;
						} else {
							// produce an error row for each row of the batch
							for (int rowIndex = 0; rowIndex < this.batchRowCounts.dC(index); rowIndex++) {
								ConfigRecord error = base.Client.YM();
								error.dV("message", StringUtils.sA(ex));
								error.dV("index", string.Concat(rowIndex));
								batchResponses.Add(error);
							}
						}
					}

					if (rateLimited || request.ga()) {
						this.requests.m(index, null);
						request.gR();
						if (rateLimited) {
							if (!retrying) {
								RetryFailedBatches(index);
							} else {
								failedBatches[index] = true;
							}
							return;
						}
						remainingRows -= batchRowCounts.dC(index);
						payloads.m(index, null);
						return;
					}
				}
			}
		}

		// reports the responses of one batch; returns the number of rows inserted
		private int ReportBatchResults(ConditionBatch<ConfigRecord> batchResponses, int rowCount) {
			ConditionBatch<RowValues> rows = new ConditionBatch<RowValues>();
			foreach (ConfigRecord response in batchResponses) {
				string message = response.qV("message");
				bool failed = !StringUtils.bJ(message);
				string index = response.qV("index");
				int rowIndex = StringUtils.Bs(index, -1);
				if (failed && Reporter == null)
					throw new BigQueryException("BigQuery", "Could not process bulk insert request: " + message);
				RowValues result = failed ? BigQueryCommand.CreateErrorRow(message, response.qV("errors_debuginfo")) : BigQueryCommand.CreateSuccessRow("CREATED", "1");
				// add on the row index
				result.Add(index);
				for (; rowIndex >= rows.oo(); rows.Add(null)) { }
				rows.m(rowIndex, result);
			}

			// a batch without responses inserted all of its rows
			int inserted = (batchResponses.oo() == 0) ? rowCount : 0;
            if (Reporter == null)
            {
				return inserted;
			}
			if (batchResponses.oo() == 0)
			{
				for (int index = 0; index < rowCount; index++)
				{
					RowValues success = BigQueryCommand.CreateSuccessRow("CREATED", "1");
					success.Add(string.Concat(index));
					Reporter.E(BigQueryService.d, success);
				}
			}
			else
			{
				foreach (RowValues result in rows)
				{
					Reporter.E(BigQueryService.d, result);
				}
			}
			return inserted;
		}

		private void ProcessCompletedBatches(bool all) {
			for (; this.processedBatches < this.batchCount && (all || this.requests.dC(this.processedBatches) == null); this.processedBatches++) { 
				try {
					insertedRows += this.ReportBatchResults(responses.dC(processedBatches), batchRowCounts.dC(processedBatches));
				} catch (Exception ex) {
					throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
				}
				responses.m(this.processedBatches, null);
			}
		}

		// waits for all requests, then resends the batches that were rate limited
		private void RetryFailedBatches(int failedIndex) {
			retrying = true;
			pendingRequests--; // count the batch that we just received
			failedBatches = new bool[this.requests.oo()];
			failedBatches[failedIndex] = true;

			while (pendingRequests > 0) {
				WaitForAnyRequest();
				pendingRequests--;
			}

			// count the number of failed requests
			int failedCount = 0;
			for (int index = 0; index < failedBatches.Length; index++)
				if (failedBatches[index])
					failedCount++;

			int delay = retryDelay;
			for (int attempt = 0; attempt < maxRetries && failedCount != 0; attempt++) {
				System.Threading.Thread.Sleep(delay);
				delay *= 2;

				for (int index = 0; index < failedBatches.Length; index++) {
					if (failedBatches[index]) {
						string batchId = string.Concat(batchIdPrefix, ":retry-batch-", (index + 1));
						ResultSource request = QueueRequest(batchId, payloads.dC(index), batchRowCounts.dC(index));
						this.requests.m(index, request);
						failedBatches[index] = false;
						WaitForAnyRequest();

						if (!failedBatches[index])
							failedCount--;
						else
							break;
					}
				}
			}
			pendingRequests = 1;

			if (failedCount > 0) {
				// report the failing batches as rejected because of the project quota
				if (Reporter == null)
					throw new BigQueryException("BigQuery", "Batch insert failed because the project quota limit was exceeded");

				for (int index = 0; index < failedBatches.Length; index++) {
					if (failedBatches[index]) {
						ConditionBatch<ConfigRecord> batchResponses = responses.dC(index);
						for (int rowIndex = 0; rowIndex < batchRowCounts.dC(index); rowIndex++) {
							ConfigRecord rejected = base.Client.YM();
							rejected.dV("message", "This row was rejected because the project quota limit was exceeded.");
							rejected.dV("index", string.Concat(rowIndex));
							batchResponses.Add(rejected);
						}

						remainingRows -= batchRowCounts.dC(index);
					}
				}

				// report the batches that have been received so far
				ProcessCompletedBatches(true);

				ConditionBatch<ConfigRecord> unsent = new ConditionBatch<ConfigRecord>();
				for (int rowIndex = 0; rowIndex < remainingRows; rowIndex++) {
					ConfigRecord rejected = base.Client.YM();
					rejected.dV("message", "This row was never sent to BigQuery because the project quota limit was exceeded.");
					rejected.dV("index", string.Concat(rowIndex));
					unsent.Add(rejected);
				}

				try {
					this.ReportBatchResults(unsent, remainingRows);
				} catch (Exception ex) {
					throw new BigQueryException("BigQuery", "Could not report failed batch status: " + StringUtils.sA(ex), ex);
				}
			} else {
				retrying = false;
				failedBatches = null;
				ProcessCompletedBatches(false);
			}
		}

		// waits for a request to finish when the limit of pending requests is reached
		private void ThrottleRequests() {
			if (pendingRequests == maxPendingRequests) {
				WaitForAnyRequest();
				pendingRequests--;
				ProcessCompletedBatches(false);
			}
		}

		public override void Execute(DataReader reader, int[] columnIndexes, ColumnRecord[] columns) {
			ClearReporter();

			// every payload opens and closes with the same text
			string payloadStart = "{\"kind\":\"bigquery#tableDataInsertAllRequest\",\"rows\":[";
			string payloadEnd = "]}";
			// the batch payload, a single value and a single row
			IndentBuilder payload = new IndentBuilder();
			IndentBuilder cell = new IndentBuilder();
			IndentBuilder row = new IndentBuilder();

			this.requests = new ConditionBatch<ResultSource>();
			batchRowCounts = new ConditionBatch<int>();
			responses = new ConditionBatch<ConditionBatch<ConfigRecord>>();
			payloads = new ConditionBatch<string>();

			processedBatches = 0;
			pendingRequests = 0;
			insertedRows = 0;
			remainingRows = reader.Ta();
			retrying = false;
			string batchIdBase = batchIdPrefix + ":batch-";

			batchCount = 0;
			// number of rows in the current payload
			int rowsInBatch = 0;
			// number of rows left to process
			int rowsLeft = reader.Ta();
			// turns flat column names with periods into nested objects
			NestedRecordMap nested = new NestedRecordMap();
			ColumnFormatter[] formatters = BuildFieldInfos(columns, false);
			while (reader.Tj()) {
				rowsLeft--;
				rowsInBatch++;
				row.m(0);

				if (rowsInBatch == 1)
					payload.YH(payloadStart);
				row.YH("{\"json\":{");
				bool first = true;
				for (int index = 0; index < columnIndexes.Length; index++) {
					cell.m(0);
					ColumnFormatter formatter = formatters[index];
					string text;
					try {
						if (formatter.ColumnType == 1) {
							text = BulkJobBase.ReadColumnText(reader, columnIndexes[index]);
						} else {
							text = reader.Tw(columnIndexes[index]);
						}
					} catch (Exception ex) {
						throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
					}
					formatter.WriteValue(text, cell);

					// nested values are written after all of the top-level fields
					if (nested.HasNestedPath(formatter.ColumnName)) {
						nested.AddValue(formatter.ColumnName, cell.ToString());
					} else {
						if (!first)
							row.YH(",");
						first = false;
						row.YH("\"").YH(formatter.ColumnName).YH("\":");
						row.YH(cell.ToString());
					}
				}
				nested.WriteJson(row, first);
				nested.FlushEntries();
				row.YH("}}");
				bool closeBatch = false;
				bool includeRow = false;
				// a row that would go over the byte limit starts the next batch
				if (row.p() + payload.p() + payloadEnd.Length > maxBytes) {
					closeBatch = true;
					includeRow = rowsInBatch == 1;
				} else if (rowsInBatch == maxRows) {
					closeBatch = true;
					includeRow = true;
				}

				if (includeRow || !closeBatch) {
					if (rowsInBatch > 1)
						payload.YH(",");
					payload.YH(row.ToString());
					row.m(0);
				}

				if (closeBatch) {
					ThrottleRequests();

					if (retrying)
						break;

					if (!includeRow)
						rowsInBatch--;
					payload.YH(payloadEnd);
					batchCount++;
					QueueRequest(string.Concat(batchIdBase, batchCount), payload.ToString(), rowsInBatch);
					payload.m(0);
					// the row that was kept out opens the next payload
					if (!includeRow) {
						payload.YH(payloadStart).YH(row.ToString());
						row.m(0);
						rowsInBatch = 1;
					} else {
						rowsInBatch = 0;
					}
				}

				// after the last row, send what is left
				if ((payload.p() > 0 || row.p() > 0) && rowsLeft == 0) {
					ThrottleRequests();

					if (retrying)
						break;

					if (payload.p() == 0)
						payload.YH(payloadStart);
					if (row.p() > 0) {
						payload.YH(row.ToString());
						rowsInBatch++;
					}
					payload.YH(payloadEnd);
					batchCount++;
					QueueRequest(string.Concat(batchIdBase, batchCount), payload.ToString(), rowsInBatch);
				}
			}

			// wait until all of the responses have been received
			while (pendingRequests > 0) {
				WaitForAnyRequest();
				pendingRequests--;
			}
			if (!retrying)
				ProcessCompletedBatches(true);

			if (base.ReportEnabled) {
				base.Client.BZ("@affectedrows", string.Concat(insertedRows));
				base.Client.YF();
			}
		}
	}
}
