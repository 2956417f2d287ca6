using System;

namespace QueryRewriting {
	/// <summary>
	/// Reader that hands out the pages of a <see cref="SequentialPageReader"/> through a page buffer.
	/// </summary>
	internal class PageQueryReader : ReaderBase, IPageSource {

		/// <summary>
		/// Signals when there is more paged data to fetch.
		/// </summary>
		private bool morePages;

		/// <summary>
		/// The page buffer.
		/// </summary>
		private IObjectTree pageBuffer;

		/// <summary>
		/// The parent page provider.
		/// </summary>
		private SequentialPageReader pageReader;

		/// <summary>
		/// The timeout length.
		/// </summary>
		private readonly int timeout;

		/// <summary>
		/// The current page iterator.
		/// </summary>
		private IObjectSource currentPage = null;

		/// <summary>
		/// The connection.
		/// </summary>
		private DataConnection connection;

		/// <summary>
		/// The query.
		/// </summary>
		private IOptions query;

		/// <summary>
		/// The time that the paging began.
		/// </summary>
		private long startTicks;

		/// <summary>
		/// The total number of rows read from the buffer.
		/// </summary>
		private long totalRows = 0;

		/// <summary>
		/// Constructs the reader.
		/// </summary>
		/// <param name="provider">the metadata provider.</param>
		/// <param name="connection">the connection.</param>
		/// <param name="view">the execution context.</param>
		/// <param name="columns">the query parameters.</param>
		/// <param name="sqlContext">the statement context.</param>
		/// <param name="query">the query object.</param>
		/// <param name="stateKey">the state key.</param>
		/// <param name="mode">the fetch mode.</param>
		public PageQueryReader(MetadataProviderBase provider, DataConnection connection, IFileSystemView view, ColumnEncodings columns, ISqlContext sqlContext, IOptions query, object stateKey, int mode) {
			this.connection = connection;
			pageReader = new SequentialPageReader(provider, connection, view, columns, sqlContext, query, stateKey, mode);
			// The page buffer holds up to the PageBufferSize property of pages, 5 by default.
			this.pageBuffer = new PageBuffer(connection.GetIntProperty(ConnectionFlag.PageBufferSize, 5), connection);
			this.morePages = true;

			// The inner reader is deactivated so it does not log pages itself; this reader logs
			// each page in MoveNext.
			pageReader.Deactivate();

			this.query = query;
			this.startTicks = ArrayUtil.CurrentMillis();
			DataStatementConfig config = pageReader.settings;
			// Timeout in milliseconds: a set timeout of zero or less gives -1, no timeout setting
			// gives 0, e.g. 30 seconds gives 30000.
			if(config.HasTimeout()) {
				int seconds = config.GetTimeoutOr(0);
				if(seconds <= 0) {
					this.timeout = -1;
				} else {
					this.timeout = seconds * 1000;
				}
			} else {
				this.timeout = 0;
			}

			// The buffer is published in the view as QueryPageBuffer.
			view.SetValue("QueryPageBuffer", this.pageBuffer);
		}

		/// <summary>
		/// Returns the current buffer iterator.
		/// </summary>
		/// <returns>the buffer iterator.</returns>
		public IObjectSource GetCurrentPage() {
			return currentPage;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void Close() {
			pageReader.ReleaseResources();
			this.pageBuffer.Close();
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public bool MoveNext() {
			long start = ArrayUtil.CurrentMillis();
			// Pages are fetched until the buffer has one; the first fetch needs no token, later
			// ones need TryAdvance to find a pending token.
			while(!this.pageBuffer.HasPage()) {
				if(!this.morePages && !pageReader.TryAdvance()) {
					return false;
				}
				this.morePages = false;
				pageReader.GetRows();
			}
			// Take returns null after the timeout with no page, which ends reading.
			currentPage = this.pageBuffer.Take(timeout);
			if(currentPage == null) {
				return false;
			} else {
				this.totalRows += currentPage.GetCount();
				this.LogPage(this.GetNextToken(), currentPage.GetCount(), start);
			}
			return true;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public string GetNextToken() {
			return pageReader.GetNextToken();
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public ValueList<IStringList> ReadPage() {
			return pageReader.GetRows();
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public ValueList<IStringList> PeekPage() {
			return pageReader.GetSchemaRows();
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public ColumnMapping GetSchema() {
			return pageReader.GetOutputMap();
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public System.Exception GetError() {
			return pageReader.GetPendingError();
		}

		/// <summary>
		/// Logs a completed page.
		/// </summary>
		/// <param name="token">the next page token.</param>
		/// <param name="count">number of rows read in this page.</param>
		/// <param name="start">the start of the page read.</param>
		private void LogPage(string token, int count, long start) {
			DataTypeConverter.LogPage(connection, token, count, start);
		}
	}


}
