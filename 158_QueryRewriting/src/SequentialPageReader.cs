/*
 * Reads a query's result one page at a time on the caller's thread, passing each page token to the
 * server as the "rows@next" parameter. FetchPage takes the next token from the shared
 * pendingTokens queue, runs the query and keeps the rows in bufferedRows. It then queues the next
 * token from the last row and any tokens held in the state store. TryAdvance clears bufferedRows
 * so the following FetchPage issues a new request. ReleaseResources hands any unread tokens to a
 * close resource before base cleanup.
 */
using System;

namespace QueryRewriting {
	/// <summary>
	/// Provider class that makes paging calls to the server.
	/// </summary>
	internal class SequentialPageReader : PageProviderBase, IPageSource {
		private string nextToken = null;
		private bool closed;
		/// <summary>
		/// Last token sent or queued; a token equal to it is dropped so the same page is not
		/// requested twice in a row.
		/// </summary>
		private string lastToken;


		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="provider">the metadata provider.</param>
		/// <param name="connection">the connection.</param>
		/// <param name="view">the execution context.</param>
		/// <param name="columns">the query parameters.</param>
		/// <param name="sqlContext">the statement context.</param>
		/// <param name="query">the query object.</param>
		/// <param name="stateKey">the state key.</param>
		/// <param name="mode">the fetch mode.</param>
		public SequentialPageReader(MetadataProviderBase provider, DataConnection connection, IFileSystemView view, ColumnEncodings columns, ISqlContext sqlContext, IOptions query, object stateKey, int mode) : base(provider, connection, view, columns, sqlContext, query, stateKey, mode) {
			this.closed = false;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		protected internal override ValueList<IStringList> FetchPage() {
			// Repeated calls return the cached page without a new request until TryAdvance clears
			// bufferedRows.
			if(bufferedRows != null) {
				return bufferedRows;
			}
			string token = null;
			if(pendingTokens.Count > 0) {
				token = pendingTokens.Dequeue();
			}
			ColumnEncodings requestParameters;
			// The token is set on the result of CloneParameters rather than on this.parameters;
			// with no token the first-page parameters are used as they are.
			if(!StringUtil.IsNullOrEmpty(token)) {
				requestParameters = PageProviderBase.CloneParameters(this.parameters);
				requestParameters.Set("rows@next", token);
				lastToken = token;
			} else {
				requestParameters = this.parameters;
			}
			// Zero marks the first fetch, so row counting restarts here.
			if(lastFetchTicks == 0L) {
				lastFetchTicks = ArrayUtil.CurrentMillis();
				this.rowsFetched = 0;
			}
			using(ICursorHandle span = Tracer.Current.StartSpan(Constants2.TraceRoot + ".paging.nextpage")) {

				span.Activate();
				IRowProvider request = command.CreateQuery(context, stateKey, requestParameters);
				PageProviderBase.RunAndThrowOnError(this.connection, request);
				bufferedRows = request.ExecuteForResultWithRetry();
				span.SetTag("page.size", string.Concat((object)bufferedRows.Size()));
				this.rowsFetched += bufferedRows.Size();
			}
			// The next token comes from the last row's "rows@next". If the server returns the
			// token just used, it is not queued; with nothing else queued, TryAdvance then returns
			// false and paging ends.
			if(bufferedRows.Size() > 0) {
				IStringList lastRow = bufferedRows.Get(bufferedRows.Size() - 1);
				token = lastRow.GetValue("rows@next");
				if(!StringUtil.IsNullOrEmpty(token) && (StringUtil.IsNullOrEmpty(lastToken) || !lastToken.Equals(token))) {
					pendingTokens.Enqueue(token);
				}
			}

			if(context.GetValue("statestore") != null) {
				IResultWriter store = (IResultWriter)context.GetValue("statestore");
				TokenList tokenList = (TokenList)store.GetValue("tokenlist");
				if(tokenList != null) {
					string[] tokens = tokenList.ToArray();
					for(int i = 0; i < tokens.Length; i++) {
						pendingTokens.Enqueue(tokens[i]);
					}
				}
			}

			// Peek leaves the token queued, so the next FetchPage still dequeues and sends it.
			if(pendingTokens.Count > 0) {
				nextToken = pendingTokens.Peek();
			} else {
				nextToken = null;
			}

			if(isActive) {
				this.PublishToken(nextToken, bufferedRows.Size());
			}

			lastFetchTicks = ArrayUtil.CurrentMillis();
			return bufferedRows;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override string GetNextToken() {
			return nextToken;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override bool TryAdvance() {
			// Fetch modes with flag two or eight never advance past the first page.
			if(FlagTests.HasFlagTwo(fetchMode) || FlagTests.HasFlagEight(fetchMode)) {
				return false;
			}
			if(pendingTokens.Count > 0) {
				// Clearing the cache makes the next FetchPage send the queued token.
				bufferedRows = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override void ReleaseResources() {
			if(this.closed) {
				return;
			}
			try {
				ColumnEncodings closeParameters = new ColumnEncodings();
				ValueList<string> tokens = null;

				// Tokens still queued are pages never read; they are sent as "pagetoken" so the
				// close request can name them.
				if(pendingTokens.Count > 0) {
					string[] queued = pendingTokens.ToArray();
					for(int i = 0; i < queued.Length; i++) {
						if(tokens == null) {
							tokens = new ValueList<string>();
						}
						tokens.Add(queued[i]);
					}
				}

				if(tokens != null) {
					closeParameters.Set("pagetoken", tokens);
				}

				QueryArgs request = new QueryArgs(null, queryDescriptor, null, 0, "sys_resultset_close.rsd", -1, ExecutionFlags.None, closeParameters);
				QueryFactory factory = command.GetQueryFactory();
				ConfigEntry entry = factory.FindEntry((string)request.GetResourceName());
				// The close request runs only when a configuration entry for that resource exists.
				if(entry != null) {
					IFileSystemView closeContext = factory.CreateContext(request, (ResponseCollection)null);
					closeContext.SetValue("statestore", context.GetValue("statestore"));
					factory.Execute(closeContext, entry);
				}
			} finally {
				// Base cleanup runs even if the close request throws, but closed is then left
				// false, so a later call tries again.
				base.ReleaseResources();
			}
			this.closed = true;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override void EnqueueToken(string token) {
			if(StringUtil.IsNullOrEmpty(token)) {
				//intentionally allowing repeat blank strings here.
				return;
			}

			// Like lastToken in FetchPage, this guards against re-queuing the page just requested;
			// an accepted token becomes the new lastToken.
			if(!StringUtil.IsNullOrEmpty(lastToken) && lastToken.Equals(token)) {
				//check to ensure we don't repeatedly recycle the same page.
				return;
			}
			pendingTokens.Enqueue(token);
			lastToken = token;
		}

		/// <summary>
		/// Logging function.
		/// </summary>
		/// <param name="token">the page token to log.</param>
		/// <param name="count">the size of the page.</param>
		internal void PublishToken(string token, int count) {
			DataTypeConverter.LogPage(this.connection, token, count, lastFetchTicks);
		}
	}
}
