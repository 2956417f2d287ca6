/*
 * Streams rows for one Storage read stream, using the state stored under StorageStreamName.
 * Execute picks a row reader that matches the state's schema source and ResultType, wraps it in a
 * ResponseStreamDecoder, and opens a ReadRows call with this object as its listener. Response
 * bytes arrive through OnData and go to the decoder, and gRPC trailers arrive through OnMetadata
 * and OnCloseStatus. Pages are handed to the shared page buffer through EnqueuePage.
 * FinishWithError is the single stop path for all of these callbacks, and Execute turns whatever
 * failure they record into the exception it throws after the call ends.
 */
using System;

namespace BigQueryConnector {

	internal class BigQueryStreamReader : IJsonEventListener, IBigQueryActivity {
		private ConnectionContext activeContext;
		private System.Exception failure;
		private ResponseStreamDecoder decoder;
		/// <summary>
		/// 0 while the read is running, 1 once FinishWithError has stopped it, and 2 when it
		/// stopped because a page wait or StorageTimeout ran out. FinishWithError keeps a nonzero
		/// value, so the first reason set is the one that stays.
		/// </summary>
		private int stopReason;
		/// <summary>
		/// Hold the grpc-status and grpc-message trailer values captured by OnMetadata, and Execute
		/// reads them again after the call.
		/// </summary>
		internal string statusCode;
		internal string statusMessage;
		private HttpClientSession call;
		private PageBuffer pageBuffer;
		private bool stopped;
		private int pageSize;
		private int pageTimeout;
		private int storageTimeout;
		/// <summary>
		/// Set only when StorageTimeout is positive, and OnData measures elapsed time from this
		/// value.
		/// </summary>
		private long startTime;

		public string GetDescription() {
			String description = "";
			return description;
		}

		/// <summary>
		/// Runs the whole read synchronously: it configures the reader, runs the call, then maps
		/// the recorded stop reason and failure to a thrown exception. It returns normally only
		/// when no failure was recorded.
		/// </summary>
		public void Execute(ConnectionContext context) {
			activeContext = context;
			StateStore stateStore = (StateStore) context.qM("statestore");
			string streamName = context.qd("StorageStreamName");
			long startingRow = StringUtils.BF(context.qd("StartingRow"), 0L);
			StreamState state = (StreamState) stateStore.BZ(streamName);
			pageBuffer = (PageBuffer) context.qM("QueryPageBuffer");
			int readLimit = StringUtils.Bs(context.qd("ReadLimit"), -1);
			bool flattenObjects = StringUtils.Bv(context.qd("FlattenObjects"), true);
			bool emptyArraysAsNull = StringUtils.Bv(context.qd("EmptyArraysAsNull"), true);
			// Timeout is given in seconds and defaults to 300, so the default becomes 300000 ms.
			// Zero or negative values stay as they are, and EnqueuePage passes them on unchanged.
			pageTimeout = StringUtils.Bs(context.qd("Timeout"), 300);
			bool flag = pageTimeout <= 0;
			if (!flag) {
				pageTimeout *= 1000;
			}

			storageTimeout = StringUtils.Bs(context.qd("StorageTimeout"), 300);
			flag = storageTimeout <= 0;
			if (!flag) {
				startTime = Clock.v();
				storageTimeout *= 1000;
			}

			this.pageSize = StringUtils.Bs(context.qd("StoragePageSize"), 10000);
			this.stopped = false;
			// There are four reader choices. With AvroSource set, "data" gets JsonRowWriter and
			// any other ResultType gets ArrowJsonConverter. With AvroSource null, ArrowSource
			// feeds AvroRowReader for "data" and JsonRowBuilder otherwise.
			flag = state.AvroSource == null;
			IStreamOptions reader;
			if (!flag) {
				flag = !state.ResultType.Equals("data");
				if (!flag) {
					JsonRowWriter rowWriter = new JsonRowWriter(this, state.AvroSource);
					rowWriter.SetSkipCounts(state.ColumnIndexes);
					rowWriter.SetTypeCodes(state.ColumnTypes);
					rowWriter.SetSchema(state.Metadata);
					reader = rowWriter;
				} else {
					ArrowJsonConverter converter = new ArrowJsonConverter(this, state.AvroSource);
					converter.SetSkipSteps(state.ColumnIndexes);
					converter.SetNullCounts(state.ColumnOffsets);
					converter.SetRepeatedFlags(state.NullableFlags);
					converter.SetTypeIds(state.ColumnTypes);
					converter.BuildFieldMap(StringUtils.kT(context.Yi(), ""), StringUtils.kT(context.Yi(), ""));
					converter.SetSuppressNulls(emptyArraysAsNull);
					reader = converter;
				}
			} else {
				flag = !state.ResultType.Equals("data");
				if (!flag) {
					AvroRowReader rowReader = new AvroRowReader(this, state.ArrowSource);
					rowReader.SetSkipOffsets(state.ColumnIndexes);
					rowReader.SetTypeCodes(state.ColumnTypes);
					rowReader.SetRootSchema(state.Metadata);
					reader = rowReader;
				} else {
					JsonRowBuilder rowBuilder = new JsonRowBuilder(this, state.ArrowSource);
					rowBuilder.SetSkipSteps(state.ColumnIndexes);
					rowBuilder.SetNullCounts(state.ColumnOffsets);
					rowBuilder.SetNullFlags(state.NullableFlags);
					rowBuilder.SetTypeCodes(state.ColumnTypes);
					rowBuilder.SetMode(state.Metadata.f());
					rowBuilder.BuildFieldMap(StringUtils.kT(context.Yi(), ""), StringUtils.kT(context.Yi(), ""));
					rowBuilder.SetOmitEmptyArrays(emptyArraysAsNull);
					reader = rowBuilder;
				}
			}

			reader.SetBatchSize(this.pageSize);
			reader.SetRowLimit(readLimit);
			reader.SetEmitHeader(flattenObjects);
			// The read starts at StartingRow, which defaults to 0, so a retry can resume partway
			// through the stream.
			StorageRequest request = StorageRequest.CreateReadRowsRequest(state.StreamName, startingRow);
			decoder = new ResponseStreamDecoder(reader, request);
			call = null;
			stopReason = 0;
			try {
				call = request.BuildCall(activeContext, activeContext.Yi());
				// Registers this object for the callbacks, so it must happen before x() starts the
				// call.
				call.L(this);
				call.x();
			} catch (BigQueryException ex) {
				// An "Interrupted." error is swallowed only when this class already stopped the
				// call itself (stopReason nonzero). Any other BigQueryException propagates.
				flag = stopReason == 0 || !StringUtils.sA(ex).Equals("Interrupted.");
				if (!flag) {
				} else {
					throw;
				}
			} finally {
				// A stop caused by a timeout becomes a rate-limit exception, so it is reported
				// through the same type as service throttling.
				flag = !(stopReason == 2);
				if (!flag) {
					failure = new BigQueryRateLimitException("GoogleBigQuery", "Attempting reconnect due to idle time exceeding StorageTimeout");
					((BigQueryRateLimitException) failure).O(1);
				}

				// When no failure was recorded but a status trailer arrived, a failure is built
				// from it. A "0" status yields null and leaves failure unset.
				flag = failure != null || statusCode == null;
				if (!flag) {
					failure = StorageRequest.CreateStatusException(statusMessage, statusCode, null, context);
					flag = failure == null;
					if (!flag) {
						call.jK();
					}
				}

				try {
					flag = call == null;
					if (!flag) {
						call.Z();
					}
				} catch (System.Exception) {
				}
			}

			// After a rate-limit or service failure the remaining buffered rows are not flushed.
			// In any other case an error while flushing is recorded only if nothing failed
			// earlier.
			flag = failure is BigQueryRateLimitException || failure is BigQueryServiceException;
			if (!flag) {
				try {
					reader.ReleaseBuffer();
					decoder.Validate();
					BufferPage page = pageBuffer.dg();
					pageBuffer.BV(page);
				} catch (System.Exception ex) {
					flag = !(failure == null);
					if (!flag) {
						failure = ex;
					}
				}
			}

			flag = !(failure is BigQueryException);
			if (!flag) {
				throw (BigQueryException) failure;
			}

			flag = failure == null;
			if (!flag) {
				throw new BigQueryException("GoogleBigQuery", StringUtils.sA(failure), failure);
			}
		}

		internal BufferPage TakePage() {
			BufferPage page = pageBuffer.dg();
			return page;
		}

		/// <summary>
		/// A timed-out wait on the buffer stops the read with reason 2 and no error, and Execute
		/// later converts that into a rate-limit exception.
		/// </summary>
		internal void EnqueuePage(BufferPage page) {
			bool timedOut = pageBuffer.X(page, pageTimeout);
			bool flag = !timedOut;
			if (!flag) {
				stopReason = 2;
				this.FinishWithError((System.Exception) null);
			} else {
				activeContext.YF();
			}
		}

		/// <summary>
		/// Only a non-null error replaces failure, so a timeout stop does not overwrite an error
		/// that was already recorded.
		/// </summary>
		internal void FinishWithError(System.Exception error) {
			bool flag = !(stopReason == 0);
			if (!flag) {
				stopReason = 1;
			}

			call.V();
			decoder.Stop();
			this.stopped = true;
			flag = error == null;
			if (!flag) {
				failure = error;
			}
		}

		public void OnStatusMessage(int code, string message) {
		}

		public void OnNamedValue(string name, int value, string text) {
		}

		public void OnIntMessage(int code, string message) {
		}

		public void OnTriple(int code, string first, string second) {
		}

		public void OnBoolArray(string name, bool[] values) {
		}

		public void OnFlaggedRecord(string first, string second, string third, string fourth, string fifth, bool flag) {
		}

		public void OnBlob(Byte[] data, string first, string second, string third, bool[] flags) {
		}

		public void OnText(string text) {
		}

		public void OnCount(int count) {
		}

		public void OnSize(int size) {
		}

		public void OnRecord(string name, int value, string text) {
		}

		/// <summary>
		/// Both trailer values must be present before the read is stopped. If the status is "0",
		/// the built exception is null, so the read stops without recording a failure.
		/// </summary>
		public void OnMetadata(string name, string value) {
			bool flag = statusCode != null || !name.Equals("grpc-status");
			if (!flag) {
				statusCode = value;
			} else {
				flag = !name.Equals("grpc-message");
				if (!flag) {
					statusMessage = value;
				}
			}

			flag = statusCode == null || statusMessage == null;
			if (!flag) {
				this.FinishWithError(StorageRequest.CreateStatusException(statusMessage, statusCode, null, activeContext));
			}
		}

		/// <summary>
		/// An interrupted close stops quietly. A nonzero code raises an error carrying the numeric
		/// code as text, but only if no failure exists yet.
		/// </summary>
		public void OnCloseStatus(int code, string message) {
			bool flag = !StringUtils.DW(message, "interrupted", true);
			if (!flag) {
				this.FinishWithError((System.Exception) null);
			} else {
				flag = code == 0 || failure != null;
				if (!flag) {
					this.FinishWithError(new BigQueryException(string.Concat(code), message));
				}
			}
		}

		/// <summary>
		/// Chunks are ignored once the read has stopped. Only kind 1 chunks reach the decoder, and
		/// a decoder exception stops the read with that error.
		/// </summary>
		public void OnData(int kind, Byte[] buffer, int offset, int count) {
			bool flag = !this.stopped;
			if (!flag) {
			} else {
				// Elapsed time is checked on every chunk against the start of Execute. With the
				// default 300 s, a read still receiving data after 300000 ms is stopped with
				// reason 2.
				flag = storageTimeout <= 0 || !(Clock.v() - startTime > (long) storageTimeout);
				if (!flag) {
					stopReason = 2;
					this.FinishWithError((System.Exception) null);
				} else {
					flag = kind != 1 || failure != null;
					if (!flag) {
						try {
							decoder.Write(buffer, offset, count);
						} catch (System.Exception ex) {
							this.FinishWithError(ex);
						}
					}
				}
			}
		}
	}
}
