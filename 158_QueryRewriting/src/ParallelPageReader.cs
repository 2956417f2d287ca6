using System;
using System.Collections.Generic;
using System.Threading;

namespace QueryRewriting {
	/// <summary>
	/// Page provider that requests pages in the background, on several worker slots where allowed.
	/// </summary>
	internal class ParallelPageReader : PageProviderBase {

		/// <summary>
		/// True if pages are requested one at a time.
		/// </summary>
		private readonly bool sequential;

		/// <summary>
		/// Object used for synchronization.
		/// </summary>
		protected internal object syncRoot = new object();

		/// <summary>
		/// True if close has been called.
		/// </summary>
		private bool closed = false;

		/// <summary>
		/// The number of worker slots.
		/// </summary>
		protected internal int parallelism;

		/// <summary>
		/// The page tokens that are being read.
		/// </summary>
		protected internal LinkedList<string> pendingRows;

		/// <summary>
		/// Holder for statement interrupt callback.
		/// </summary>
		protected internal PageCallbackRegistry interruptCallback;

		/// <summary>
		/// The worker slots.
		/// </summary>
		private ParallelPageReader.PageSlot[] slots;

		/// <summary>
		/// True if the client has invoked close.
		/// </summary>
		private bool closing = false;

		/// <summary>
		/// Index of the page being read.
		/// </summary>
		private int readIndex = 0;

		/// <summary>
		/// Index of the slot that receives the next request.
		/// </summary>
		private int dispatchIndex = 0;

		/// <summary>
		/// Set when the next page may be requested.
		/// </summary>
		private int pageSignal = 0;

		/// <summary>
		/// Limits concurrent parallel execution.
		/// </summary>
		private System.Threading.Semaphore slotLimit = null;

		/// <summary>
		/// Holder for the last page token, so we don't get the server into a loop.
		/// </summary>
		private string lastToken = null;

		/// <summary>
		/// The timeout for a page.
		/// </summary>
		private int pageTimeout;

		/// <summary>
		/// The page retrieval thread.
		/// </summary>
		private System.Threading.Thread pagingThread = null;

		/// <summary>
		/// The error that stopped the paging thread, if any.
		/// </summary>
		private volatile System.Exception pagingError = null;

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
		public ParallelPageReader(MetadataProviderBase provider, DataConnection connection, IFileSystemView view, ColumnEncodings columns, ISqlContext sqlContext, IOptions query, object stateKey, int mode) : base(provider, connection, view, columns, sqlContext, query, stateKey, mode) {
			readIndex = 0;
			// In ordered mode dispatch starts ahead by thread count minus one, e.g. 4 threads
			// start at 3.
			dispatchIndex = GetSkippedPages(base.reader);
			// A sequential connection always uses one slot; otherwise the thread count is at least
			// 1.
			sequential = DataTypeConverter.IsSequential((ConfigReader)connection);

			if(sequential) {
				parallelism = 1;
			} else {
				parallelism = System.Math.Max(base.reader != null ? base.reader.GetThreadCount() : base.settings.GetMaxThreads(), 1);
			}

			interruptCallback = new PageCallbackRegistry();
			context.SetValue("interruptcallback", interruptCallback);

			this.slots = new ParallelPageReader.PageSlot[parallelism];

			int timeoutSetting = base.settings.GetTimeoutOr(15);
			// A timeout setting of zero or less becomes 30 seconds; with no setting it is 15.
			this.pageTimeout = timeoutSetting > 0 ? timeoutSetting : 30;

			pendingRows = new LinkedList<string>();
			// The semaphore starts full, one permit per slot, and caps in-flight page requests at
			// the slot count.
			slotLimit = new System.Threading.Semaphore(parallelism, parallelism);

			for(int i = 0; i < parallelism; i++) {
				this.slots[i] = new ParallelPageReader.PageSlot(this);
				this.slots[i].slotIndex = i;
			}

			// The paging thread is a background thread, so it does not keep the process alive.
			if(pagingThread == null) {
				pagingThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.RunPaging));
				pagingThread.IsBackground = true;
				pagingThread.Start();
			}
		}

		/// <summary>
		/// Ordering -- clear token buffer till you get where you need to be.
		/// </summary>
		/// <param name="rules">the paging rules.</param>
		/// <returns>the count of discarded pages.</returns>
		private static int GetSkippedPages(IRuleSet rules) {
			int skipped;
			if(rules != null && rules.GetMode() == IRuleSet.OrderedMode) {
				skipped = rules.GetThreadCount() - 1;
			} else {
				skipped = 0;
			}
			return skipped;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		protected internal override ValueList<IStringList> FetchPage() {
			if(sequential && base.reader != null && base.reader.IsPrefetch()) {
				// In sequential prefetch mode the paging thread is signalled that another request
				// may be sent.
				System.Threading.Interlocked.Exchange(ref pageSignal, 1);
			}

			// Slots are used round-robin, e.g. with 3 slots readIndex 4 reads slot 1.
			int index = readIndex % this.slots.Length;

			ParallelPageReader.PageSlot slot = this.slots[index];
			ValueList<IStringList> rows;

			lock(slot) {
				if(base.reader != null && base.reader.IsPrefetch()) {
					// With prefetch the reader waits until the slot has a request instead of
					// starting one itself.
					while(slot.state == 0) {
						MonitorUtil.Wait(slot, 100);
					}
				}
				// Slot state: 0 never used, 1 request running, 2 page consumed.
				if(slot.state == 0) {
					slotLimit.WaitOne();
					slot.currentToken = null;
					slot.startTicks = ArrayUtil.CurrentMillis();
					slot.cursor = Tracer.Current.StartSpan(Constants2.TraceRoot + ".paging.nextpage");
					slot.cursor.SetTag("page.threadindex", string.Concat((object)slot.slotIndex));
					slot.cursor.Activate();
					IRowProvider request = base.command.CreateStreamingQuery(context, stateKey, queryDescriptor, this.parameters, (IPageSlot)slot);
					slot.pageRequest = new RetryPolicy(this.connection, request);
					slot.pageRequest.RunInnerOperation();
					slot.cursor.Deactivate();
					slot.pendingPage = request;
					slot.state = 1;
				} else if(slot.state == 2) {
					// A consumed slot is waited on up to the page timeout; if it is still not
					// refilled, null is returned.
					long deadline = this.pageTimeout * 1000 + ArrayUtil.CurrentMillis();
					while(slot.state == 2 && ArrayUtil.CurrentMillis() < deadline) {
						MonitorUtil.Wait(slot, 20);
					}
					if(slot.state == 2) {
						return null;
					}
				}
				try {
					slot.pageRows = ReadResult(slot.pageRequest);
					rows = slot.pageRows;
					this.LoadStateTokens();
				} catch(CodedException ex) {
					// A recoverable error on a paging provider is kept in pendingError and returns
					// an empty page.
					if(ExceptionFactory.GetRecoverableError(ex) != null && base.supportsPaging) {
						slot.state = 2;
						this.pendingError = ex;
						rows = new ValueList<IStringList>();
					} else {
						throw;
					}
				} finally {
					// The finally block always frees the slot's token, marks it consumed and
					// returns its semaphore permit, even when an error is rethrown.
					if(!StringUtil.IsNullOrEmpty(slot.nextToken)) {
						this.RemovePendingToken(slot.nextToken);
					}
					slot.state = 2;
					try {
						slotLimit.Release(1);
					} catch(System.Exception ex) {
						throw ExceptionFactory.Create(ex, new EvdeFen.Sql.ErrorRecord("Failed to release semaphore during parallel paging"));
					}
				}
				this.CompletePage(slot);
				slot.pageRows = null;
			}
			return rows;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override string GetNextToken() {
			int current = readIndex;
			int index = current % this.slots.Length;
			ParallelPageReader.PageSlot slot = this.slots[index];
			return slot.currentToken;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override bool TryAdvance() {
			if(sequential) {
				System.Threading.Interlocked.Exchange(ref pageSignal, 1);
			}

			lock(this.syncRoot) {
				// False only when no token is queued and none is in flight.
				if(base.pendingTokens.Count == 0 && pendingRows.Count == 0) {
					return false;
				}
			}

			int current = 0;
			// readIndex is bumped before the wait, so GetNextToken and FetchPage then use the next
			// slot.
			System.Threading.Interlocked.Increment(ref readIndex);
			current = readIndex;
			int index = current % this.slots.Length;
			ParallelPageReader.PageSlot slot = this.slots[index];
			// Spins until the next slot has a request running; this never times out, but returns false
			// once closing is set, or throws the error that stopped paging.
			while(slot.state != 1) {
				if(closing) {
					if(pagingError != null) {
						throw ExceptionFactory.Create(pagingError,
							new EvdeFen.Sql.ErrorRecord("Failed to request the next page during parallel paging"));
					}
					return false;
				}
				lock(slot) {
					MonitorUtil.Wait(slot, 20);
				}
			}

			bufferedRows = null;
			return true;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override void ReleaseResources() {
			// Repeat calls after a full close do nothing.
			if(this.closed) {
				return;
			}

			// closing is set first so EnqueueToken and the paging thread stop before the slots are
			// cancelled.
			closing = true;

			//we use this to signal that we're closed
			lock(this.syncRoot) {
				try {
					int i = 0;

					while(i < this.slots.Length) {
						// In-flight requests are cancelled where possible, otherwise run to
						// completion; any failure is ignored so the close continues.
						if(this.slots[i].state == 1) {
							try {
								IRowProvider request = this.slots[i].pendingPage;
								if(request is IOperation) {
									((IOperation)request).Cancel();
								} else {
									request.ExecuteForResultWithRetry();
								}
							} catch(System.Exception) {
							}
						}
						i++;
					}
					ReaderIterator.RemoveIterator(this.connection, queryDescriptor.GetId());
					this.CloseServerTokens();
					base.ReleaseResources();
				} finally {
					// Interrupt callbacks always run and closed is always set, even if closing the
					// server tokens throws.
					if(interruptCallback != null) {
						interruptCallback.InvokeAllCallbacks();
						context.SetValue("interruptcallback", null);
					}
					this.closed = true;
				}
			}
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override void EnqueueToken(string token) {
			if(closing) {
				return;
			}

			if(StringUtil.IsNullOrEmpty(token)) {
				//intentionally allowing repeat blank strings here.
			} else if(!StringUtil.IsNullOrEmpty(lastToken) && lastToken.Equals(token)) {
				//check to ensure we don't repeatedly recycle the same page.
			} else {
				this.EnqueueToken2(token);
				lastToken = token;
			}
		}

		private void CloseServerTokens() {
			ValueList<string> tokens = null;
			for(int k = 0; k < this.slots.Length; k++) {
				ParallelPageReader.PageSlot slot = this.slots[k];
				if(slot.state == 1) {
					if(tokens == null) {
						tokens = new ValueList<string>();
					}
					tokens.Add(this.slots[k].nextToken);
				}
			}
			// The close request lists the tokens of in-flight slots and the connection's open
			// iterators; it runs only if sys_resultset_close.rsd is defined.
			ColumnEncodings closeParameters = new ColumnEncodings();
			if(tokens != null) {
				closeParameters.Set("pagetoken", tokens);
			}
			ValueList<string> iterators = ReaderIterator.ListIterators(this.connection);
			if(iterators != null) {
				closeParameters.Set("iteratorid", iterators);
			}
			QueryArgs request = new QueryArgs(null, queryDescriptor, null, 0, "sys_resultset_close.rsd", -1, ExecutionFlags.None, closeParameters);
			QueryFactory factory = base.command.GetQueryFactory();
			ConfigEntry entry = factory.FindEntry((string)request.GetResourceName());
			if(entry != null) {
				IFileSystemView closeContext = factory.CreateContext(request, (ResponseCollection)null);
				closeContext.SetValue("statestore", context.GetValue("statestore"));
				factory.Execute(closeContext, entry);
			}
		}

		/// <summary>
		/// Sends a message to the paging thread that the next page is available.
		/// </summary>
		/// <param name="token">the page.</param>
		protected internal void EnqueueToken2(string token) {
			lock(this.syncRoot) {
				base.pendingTokens.Enqueue(token);
				// Wakes the paging thread waiting in RunPaging.
				MonitorUtil.PulseAll(this.syncRoot);
			}
		}

		/// <summary>
		/// Sends a message to the paging thread that the next page is available.
		/// </summary>
		/// <param name="tokens">the pages.</param>
		protected internal void EnqueueTokens(string[] tokens) {
			lock(this.syncRoot) {
				foreach(string token in tokens) {
					base.pendingTokens.Enqueue(token);
				}
				MonitorUtil.PulseAll(this.syncRoot);
			}
		}

		/// <summary>
		/// Queues the page tokens held in the state store.
		/// </summary>
		protected internal virtual void LoadStateTokens() {
			if(context.GetValue("statestore") != null) {
				IResultWriter store = (IResultWriter)context.GetValue("statestore");
				TokenList tokenList = (TokenList)store.GetValue("tokenlist");
				if(tokenList != null) {
					string[] tokens = tokenList.ToArray();
					this.EnqueueTokens(tokens);
				}
			}
		}

		/// <summary>
		/// Override in subclasses if desired.
		/// </summary>
		/// <param name="slot">the worker.</param>
		/// <param name="rows">the values.</param>
		internal virtual void HandleRowsNext(ParallelPageReader.PageSlot slot, IRowSet2 rows) {
			// Fetch modes with flag 2 or 8 never queue further server pages.
			if(FlagTests.HasFlagTwo(fetchMode) || FlagTests.HasFlagEight(fetchMode))
				return;
			string token = rows.GetValue("rows@next", false);
			if(!StringUtil.IsNullOrEmpty(token) && !closing) {
				if(!StringUtil.IsNullOrEmpty(lastToken) && lastToken.Equals(token)) {
					//we have already buffered this value -- the server is behaving like
					//paging isn't supported.
				} else if(slot.currentToken != null && slot.currentToken.Equals(token)) {
					//we've recycled the same thread with the same page we just buffered -- don't send it a second time
				} else {
					//save only server paging tokens in the queue, client paging tokens stay local.
					slot.currentToken = token;
					lastToken = token;
					this.EnqueueToken2(token);
				}
			}
		}

		/// <summary>
		/// Remove a page token from the pending list.
		/// </summary>
		/// <param name="token">the page token to remove.</param>
		private void RemovePendingToken(string token) {
			lock(this.syncRoot) {
				pendingRows.Remove(token);
			}
		}

		/// <summary>
		/// Takes the next page token from the queue and records it as pending.
		/// </summary>
		/// <returns>the next page token.</returns>
		private string DequeueToken() {
			string token = null;
			lock(this.syncRoot) {
				if(base.pendingTokens.Count > 0) {
					token = base.pendingTokens.Dequeue();
					// The token is tracked as in flight until FetchPage removes it, so TryAdvance
					// still sees work left.
					pendingRows.AddFirst(token);
				}
			}
			return token;
		}

		/// <summary>
		/// Sends a next page request.
		/// </summary>
		/// <param name="token">the page token.</param>
		private void RequestPage(string token) {
			// Null comes from an empty queue; nothing is requested then.
			if(StringUtil.IsNullOrEmpty(token)) {
				return;
			}
			lock(this.slots) {
				int next = Interlocked.Increment(ref dispatchIndex);
				ParallelPageReader.PageSlot slot = this.slots[next % this.slots.Length];
				// A permit is taken before waiting for the slot to free, so at most parallelism
				// requests run at once.
				while(!slotLimit.WaitOne(200)) {
					if(closing) {
						return;
					}
				}
				while(slot.state == 1) {
					if(closing) {
						slotLimit.Release(1);
						return;
					}
					lock(slot) {
						MonitorUtil.Wait(slot, 20);
					}
				}
				lock(slot) {
					lastFetchTicks = ArrayUtil.CurrentMillis();
					ColumnEncodings requestParameters = PageProviderBase.CloneParameters(this.parameters);
					requestParameters.Set("rows@next", token);
					slot.currentToken = null;
					slot.nextToken = token;
					slot.startTicks = ArrayUtil.CurrentMillis();
					slot.cursor = Tracer.Current.StartSpan(Constants2.TraceRoot + ".paging.nextpage");
					slot.cursor.SetTag("page.threadindex", string.Concat((object)slot.slotIndex));
					slot.cursor.Activate();
					IRowProvider request = base.command.CreateStreamingQuery(context, stateKey, queryDescriptor, requestParameters, (IPageSlot)slot);
					slot.pageRequest = new RetryPolicy(this.connection, request);
					slot.pageRequest.RunInnerOperation();
					slot.cursor.Deactivate();
					slot.pendingPage = request;
					slot.state = 1;
				}
			}
		}

		/// <summary>
		/// Set error condition for paging run-time errors.
		/// </summary>
		/// <param name="error">the error.</param>
		private void ReportError(System.Exception error) {
			this.connection.GetLogger().Log(0, (ErrorCategory)LogCategory.Info, error);
		}

		/// <summary>
		/// Finish up the result of a page.
		/// </summary>
		/// <param name="slot">the slot that made the page.</param>
		private void CompletePage(ParallelPageReader.PageSlot slot) {
			int count = slot.pageRows == null ? 0 : slot.pageRows.Size();
			this.rowsFetched += count;
			slot.cursor.SetTag("page.size", string.Concat((object)count));
			slot.cursor.Finish();
			if(!StringUtil.IsNullOrEmpty(slot.currentToken) && startTicks > 0L) {
				ParallelPageReader.LogPage(this.connection, slot);
			} else {
				ParallelPageReader.LogPage(this.connection, slot);
			}
		}

		/// <summary>
		/// Logging and events.
		/// </summary>
		/// <param name="connection">the connection.</param>
		/// <param name="slot">the slot that made the page.</param>
		private static void LogPage(DataConnection connection, ParallelPageReader.PageSlot slot) {
			ParallelPageReader.PageMessageBuilder builder = new ParallelPageReader.PageMessageBuilder();
			builder.slot = slot;
			connection.Log(2, (ErrorCategory)LogCategory.ExecPage, new LogEntry(builder.BuildMessage));
		}

		/// <summary>
		/// Paging thread.
		/// </summary>
		private void RunPaging() {
			while(true) {
				try {
					lock(this.syncRoot) {
						// Waits in 200 ms steps so closing is still checked without a pulse.
						while(!closing && base.pendingTokens.Count == 0) {
							MonitorUtil.Wait(this.syncRoot, 200);
						}
						// Sequential mode also waits for a read to signal, so at most one page is
						// requested ahead.
						if(sequential) {
							while(!closing && pageSignal == 0) {
								MonitorUtil.Wait(this.syncRoot, 200);
							}
							System.Threading.Interlocked.Exchange(ref pageSignal, 0);
						}
					}
					if(closing) {
						return;
					}
					RequestPage(DequeueToken());
				} catch(System.Exception ex) {
					// Any error stops paging for good, is logged at info level and is kept for the reader.
					pagingError = ex;
					closing = true;
					ReportError(ex);
				}
			}
		}

		/// <summary>
		/// Holds local state for the thread.
		/// </summary>
		internal sealed class PageSlot : IPageSlot, IRowsListener {
			private ParallelPageReader owner;
			public ICursorHandle cursor;
			public int state = 0;
			public IRowProvider pendingPage = null;
			public RetryPolicy pageRequest = null;
			public ValueList<IStringList> pageRows = new ValueList<IStringList>();
			public string currentToken = null;
			public string nextToken = null;
			public int slotIndex = 0;
			public long startTicks = 0L;
			public long endTicks = 0L;

			public PageSlot(ParallelPageReader owner) {
				this.owner = owner;
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="rows"></param>
			public void OnRowsNext(IRowSender sender, IRowSet2 rows) {
				owner.HandleRowsNext(this, rows);
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			/// <param name="newState"></param>
			public void OnStateChanged(int newState) {
				// State 3 marks the end time used in the page log's duration.
				if(newState == 3) {
					endTicks = ArrayUtil.CurrentMillis();
				}
			}
		}

		/// <summary>
		/// A helper class to implement execution logging.
		/// </summary>
		private sealed class PageMessageBuilder {
			public ParallelPageReader.PageSlot slot;

			public string BuildMessage() {
				int count = this.slot.pageRows == null ? 0 : this.slot.pageRows.Size();
				TextBuilder message = new TextBuilder();
				message.Append(StringFormatter.Format("Page successful: {0} results ({1} ms)", count, this.slot.endTicks - this.slot.startTicks));
				if(this.slot.currentToken != null) {
					ParameterMasker masker = new ParameterMasker();
					// The token is masked before logging, so token values do not appear in logs.
					string masked = masker.Mask(this.slot.currentToken, "key_value", ParameterMasker.DefaultRules);

					message.Append(" ").Append(StringFormatter.Format("NextPage: [{0}]", masked));
				}
				string text = message.ToString();

				return text;
			}
		}
	}
}
