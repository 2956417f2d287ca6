/*
 * Reads query results page by page from a background ThreadedPageReader, through the queue it
 * hands back from MarkInactive. The reader thread starts on the first WaitForNextRows, which also
 * fixes the start time. Each call then waits up to the timeout for the next page, adds and logs
 * its row count, and returns false when no page arrives and no error is recorded. Close logs the
 * query end with the running total, then closes the queue and the reader.
 */
using System;
using System.Threading;

namespace DataProvider {
	internal sealed class PagedResultReader : IQueryStateExtended, IQueryState {
		private ThreadedPageReader reader;
		private PageQueue pageQueue;
		private IRowSet currentRows;
		private ConnectionContext connection;
		private NamedItem query;
		private int timeout;
		private long startTicks;
		private long totalRows;
		public PagedResultReader(RsbContextBase owner, ConnectionContext connection, RequestContext context, CookieJar parameters, EvdeFenStatement statement, NamedItem query, object state, int mode) {
			this.connection = connection;
			reader = new ThreadedPageReader(owner, connection, context, parameters, statement, query, state, mode);
			pageQueue = reader.MarkInactive();
			this.query = query;
			// The Timeout option is in seconds and becomes milliseconds; a result of 0 or below is
			// set to -1, e.g. tk giving 30 yields 30000 and giving -1 yields -1.
			timeout = StringUtil.tk(connection.GetConnectionOption("Timeout"), -1) * 1000;
			timeout = (timeout <= 0) ? (-1) : timeout;
		}
		public void Close() {
			ConnectionHelper.LogQueryEnd(connection, query.GetTarget(), 0, totalRows, startTicks);
			pageQueue.XO();
			reader.Close();
		}
		public IRowSet GetCurrentRows() {
			IRowSet result = currentRows;
			return result;
		}
		public bool WaitForNextRows() {
			long now = Clock.r();
			// Zero marks a reader that has not started, so the thread is started only on the first
			// call.
			if (startTicks == 0) {
				startTicks = now;
				reader.StartReaderThread();
			}
			currentRows = pageQueue.hL(timeout);
			if (currentRows != null) {
				string token = reader.GetToken();
				totalRows += currentRows.XX();
				LogPage(token, currentRows.XX(), now);
			} else {
				// A missing page with a recorded reader error is rethrown wrapped; with no error,
				// the end of data is reported as false.
				Exception error = reader.GetLastError2();
				if (error != null) {
					throw new DetailedException("AsyncBufferPageProvider", StringUtil.xB(error), error);
				}
			}
			bool result = currentRows != null;
			return result;
		}
		public string GetToken() {
			string result = reader.GetToken();
			return result;
		}
		public RecordList2<AttributeCollection2> ReadPage() {
			// Always throws; pages reach callers only through WaitForNextRows and GetCurrentRows.
			throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
		}
		public RecordList2<AttributeCollection2> PeekRows() {
			RecordList2<AttributeCollection2> result = reader.PeekRows();
			return result;
		}
		public ColumnInfoCollection GetStatus() {
			ColumnInfoCollection result = reader.GetStatus();
			return result;
		}
		public Exception GetLastError() {
			Exception result = reader.GetLastError();
			return result;
		}
		private void LogPage(string token, int rowCount, long startedAt) {
			ConnectionHelper.LogPageResult(connection, token, (long) rowCount, startedAt);
		}
	}
}
