/*
 * Wraps a SequentialPageProvider and serves its results one buffered page at a time through a
 * ResultBuffer. The constructor builds the provider and the buffer, works out the wait timeout and
 * stores the buffer in the state store under BufferKey. IsOpen drives the provider until the
 * buffer holds something, then peeks the next page into _schema, which GetSource returns. The
 * remaining result-set calls forward to the provider. Open logs the total record count, closes the
 * provider and then clears the buffer.
 */
using System;

namespace ConnectionProperties {
	internal sealed class BufferedPageReader : IStreamSource, IResultSet {
		public BufferedPageReader(ReaderFactory _conn, DataConnection _connprops, IDocumentAccessor _statestore, ParameterSet _storeprops, CommandHandle _stmt, CommandRequest _rsi,
				   object _parent_w, int _uid) {
			this.connprops = _connprops;
			this.dest = new SequentialPageProvider(_conn, _connprops, _statestore, _storeprops, _stmt, _rsi, _parent_w, _uid);
			// Buffer capacity comes from PageBufferSize, and is 15 when that option is unset.
			this.buffer = new ResultBuffer(_connprops.GetIntOptionOrDefault(ConfigOption.PageBufferSize, 15), _connprops);
			first = true;
			dest.D();
			this.rsi = _rsi;
			this.start_stmt = Clock.a();

			// Timeout is given in seconds and held in milliseconds, so 30 becomes 30000, while a
			// zero or negative result becomes -1; when the value is empty the field keeps its
			// default of 0.
			string timeout_value = _connprops.Mx("Timeout");
			bool isEmpty = StringUtil2.Ak(timeout_value);

			if (!isEmpty) {
				this.timeout = StringUtil2.gK(timeout_value, -1) * 1000;
				bool isValid = this.timeout > 0;

				if (!isValid) {
					this.timeout = -1;
				}
			}

			_statestore.SetValue(BufferKey, buffer);
		}

		/// <summary>
		/// Returns the page last peeked by IsOpen, which is null until IsOpen has succeeded once.
		/// </summary>
		public IFieldReader GetSource() {
			IFieldReader source = _schema;
			return source;
		}

		public void Open() {
			// Logs the running recordsRead total against the construction time before the provider
			// is closed.
			ConfigReader.G((BaseConnection)connprops, rsi.o(), 0, recordsRead, start_stmt);
			dest.Open();
			buffer.Clear();
		}

		#region Paging
		public bool IsOpen() {
			long prep_stat = Clock.a();

			// Keeps reading pages while the buffer is empty; the first call always reads,
			// later ones only while the source has more pages.
			while (buffer.IsEmpty()) {
				// The first flag forces one GetRows call even if the provider does not report open
				// yet; after that, an empty buffer with a provider that is not open ends the
				// result.
				if (!(first || dest.IsOpen())) {
					return false;
				}
				first = false;

				dest.GetRows();
			}

			// Wait for the next buffered page
			_schema = buffer.Peek(this.timeout);
			
			// A null from Peek ends the result set with false, and recordsRead is left unchanged.
			if (_schema == null) {
				// no pages available
				return false;
			}

			//Used to track the number of records read for the logging.
			recordsRead += _schema.GetRowCount();

			// Logs each page with its row count and the time this IsOpen call started.
			recordLog(GetMessage(), _schema.GetRowCount(), prep_stat);
			return true;
		}
		#endregion

		#region IResultSet Members

		public string GetMessage() {
			string token = dest.GetMessage();
			return token;
		}

		public ElementList<IStringList> GetRows() {
			ElementList<IStringList> row = dest.GetRows();
			return row;
		}

		public ElementList<IStringList> GetErrors() {
			ElementList<IStringList> row = dest.GetErrors();
			return row;
		}

		public ColumnMetadataSet GetStatus() {
			ColumnMetadataSet dataType = dest.GetStatus();
			return dataType;
		}

		public Exception GetException() {
			Exception _ex = dest.GetException();
			return _ex;
		}

		#endregion

		private void recordLog(string token, int count, long startTime) {
			ConfigReader.G(connprops, token, (long)count, startTime);
		}

		#region Fields
		private bool first;
		private IFrameStack buffer;
		private SequentialPageProvider dest;
		private int timeout;
		private IFieldReader _schema;
		private DataConnection connprops;
		private CommandRequest rsi;
		private long start_stmt;
		private long recordsRead;
		#endregion

		#region Constants
		/// <summary>
		/// This is an instance field, not a static one, so each reader carries its own copy of the
		/// key.
		/// </summary>
		public readonly string BufferKey = "QueryPageBuffer";
		#endregion
	}
}
