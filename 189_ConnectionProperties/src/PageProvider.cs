using System;
using System.Collections.Generic;
using System.Threading;

namespace ConnectionProperties {
	/// <summary>
	/// Pages are prepared ahead on a background worker into a fixed ring of slots; ReadPage
	/// consumes the slots in the same ring order, so both sides must agree on the slot index modulo
	/// the slot count.
	/// </summary>
	internal sealed class PageProvider : BasePageReader {
		public PageProvider(ReaderFactory _conn, DataConnection _connprops, IDocumentAccessor _statestore, ParameterSet _storeprops, CommandHandle _stmt, CommandRequest _rsi,
				   object _parent_w, int _uid) : base(_conn, _connprops, _statestore, _storeprops,
													  _stmt, _rsi, _parent_w, _uid) {
			threadindex = 0;
			// Starts the preparation counter one before the slot the first page will use, because
			// the worker increments before indexing.
			prepareindex = CalculatePageIndex(V);
			sequential = ConfigReader.w((ConnectionHandle)_connprops);
			// In sequential mode only one page is prepared at a time. Otherwise we use the maximum.
			SlotCount = sequential ? 1 : Math.Max((V != null) ? V.X() : _connprops.xO("MaxThreads", 5), 1);

			threads = new PageSlot[SlotCount];
			int _tout = o.GetTimeout();
			// A configured timeout of zero or less falls back to 30 seconds; the value is in
			// seconds and is multiplied by 1000 when waiting.
			timeout = (_tout <= 0) ? 30 : _tout;
			ActiveTokens = new LinkedList<string>();
			// The semaphore count equals the slot count, so at most that many page requests are in
			// flight at once.
			semaphore = new Semaphore(SlotCount, SlotCount);

			for (int i = 0; i < SlotCount; i++) {
				threads[i] = new PageSlot(this) {
					Index = i
				};
			}

			if (page_worker == null) {
				page_worker = new Thread(PageWorkerFunc);
				page_worker.IsBackground = true;
				page_worker.Start();
			}
		}

		/// <summary>
		/// Calculate the thread index from the current page
		/// </summary>
		/// <param name="firstPage">first page resultset</param>
		/// <returns>page index</returns>
		static int CalculatePageIndex(PagingOptions firstPage)
		{
			return (firstPage == null || firstPage.F() != PagingOptions.btu) ? 0 : firstPage.X() - 1;
		}

		protected internal override ElementList<IStringList> ReadPage() {
			ElementList<IStringList> pagesty;

			// In sequential mode the worker waits for this flag before preparing the next page, so
			// each read releases exactly one preparation.
			if (sequential && V != null && V.G()) {
				// Let the worker prepare the next page
				Interlocked.Exchange(ref prepared_first, 1);
			}

			int index = threadindex % this.threads.Length;
			PageSlot t = this.threads[index];

			// Lock the slot
			lock (t) {
				// If the first page is ready, wait until the slot has been started
				if (V != null && V.G()) {
					while (t.State == 0) {
						Monitors.G(t, 100);
					}
				}

				// State 0 means no worker prepared this slot, so the page is queried here on the
				// caller's thread.
				if (t.State == 0) {
					// We need to call the service now
					semaphore.WaitOne();
					t.NextToken = null;
					t.StartTime = Clock.a();
					t.Span = Tracer.s.j(SpanNames.T + ".paging.nextpage");
					t.Span.p("page.threadindex", "" + t.Index);
					t.Span.D();

					IStateTable stmtRes = n.g(bst, J, a, h, t);
					t.Runner = new QueryRunner((ConnectionHandle)o, stmtRes);
					t.Runner.t();

					t.Span.V();
					t.Execution = stmtRes;
					t.State = 1;
				} else if (t.State == 2) {
					// The deadline is timeout seconds after now; for example a timeout of 30 gives
					// 30000 ms.
					long max = timeout * 1000 + Clock.a();

					// We wait for 20ms, untill the slot is prepared again
					while (t.State == 2 && Clock.a() < max) {
						Monitors.G(t, 20);
					}

					if (t.State == 2) {
						// After timeout wait, if it is still not prepared, return no page
						return null;
					}
				}

				try {
					t.Rows = this.H(t.Runner);
					pagesty = t.Rows;

					// Pick up the tokens kept in the state store
					LoadTokenList();
				} catch (ProviderException ex) {
					
					// DataReader doesn't use the Enumerator interface, so we should still catch an exception every read attempt.
					bool KeyNotFoundEx = StringUtil2.Qi(ex, typeof(KeyNotFoundException));
					// A missing-key error ends this page with no rows instead of failing, unless
					// ThrowsKeyNotFound is set; the error is kept for later.
					if (KeyNotFoundEx && !o.JZ("ThrowsKeyNotFound", false)) {
						t.State = 2;
						bsu = ex;
						pagesty = new ElementList<IStringList>();
					} else {
						throw;
					}
				} finally {
					// The token is no longer active once its page was read, whether or not reading
					// succeeded.
					if (!StringUtil2.Ak(t.RequestToken)) {
						RemoveActiveToken(t.RequestToken);
					}

					// Marked done in every case so the worker can reuse the slot.
					t.State = 2;

					// Release the semaphore 1 time
					try {
						// Balances the WaitOne taken when the slot was started, here or by the
						// worker.
						semaphore.Release(1);
					} catch (Exception e) {
						throw new Exception("[PageProvider] Failed to release semaphore, error: " + StringUtil2.IY(e), e);
					}
				}

				FinishPage(t);
				t.Rows = null;
			}

			return pagesty;
		}

		public override string GetMessage() {
			int index = threadindex % this.threads.Length;
			PageSlot slot = this.threads[index];
			// Returns the next token recorded for the slot currently being read, or null when none
			// was seen.
			string token = slot.NextToken;
			return token;
		}

		public override bool IsOpen() {
			if (sequential) {
				// Let the worker prepare the next page
				Interlocked.Exchange(ref prepared_first, 1);
			}

			lock (SyncRoot) {
				// No queued and no in-flight tokens means no page can still arrive.
				if (this.K.Count == 0 && this.ActiveTokens.Count == 0) {
					return false;
				}
			}

			// Advances to the next slot in ring order; the wait below spins until the worker has
			// prepared it.
			Interlocked.Increment(ref this.threadindex);
			int index = this.threadindex % this.threads.Length;
			PageSlot slot = this.threads[index];

			while (slot.State != 1) {
				if (requestToStop) {
					if (prepareError != null) {
						throw new ProviderException("", ExceptionHelper.u(prepareError), prepareError);
					}
					return false;
				}
				// Wait until the page of the slot is prepared
				lock (slot) {
					Monitors.G(slot, 20);
				}
			}

			bsv = null;

			return true;
		}

		public override void Open() {
			if (disposed) {
				return;
			}

			ConfigReader.G((BaseConnection)o, a.o(), 0, (long)s, X);

			// Stop the worker
			requestToStop = true;
			// Holding SyncRoot keeps the worker from dequeuing while the slots are being closed.
			lock (SyncRoot) {
				try {
					for (int ii = 0; ii < this.threads.Length; ii++) {
						// Close the prepared executions
						if (this.threads[ii].State == 1) {
							try {
								this.threads[ii].Execution.GetStates();
							} catch (Exception) { /* Ignore */ }
						}
					}

					IteratorStore.Q(o, a.p());
					// Now close the result set on the server
					SendCloseRequest();

					base.Open();
				} finally {
					disposed = true;
				}
			}
		}

		public override void QueueToken(string nextpage) {
			// Nothing to queue once stopping
			if (requestToStop) {
				return;
			}

			// Nextpage is null or empty or already put into the list
			// Return
			if (StringUtil2.Ak(nextpage) || (saved_nextpage != null && saved_nextpage.Equals(nextpage))) {
				return;
			}

			EnqueueToken(nextpage);
			saved_nextpage = nextpage;
		}

		private void SendCloseRequest() {
			ElementList<string> tokenlist = null;

			// Tokens of the pages that were prepared but not read
			for (int i = 0; i < this.threads.Length; i++) {
				PageSlot slot = this.threads[i];
				// Tokens of prepared but unread pages are sent so the server can release them too.
				if (slot.State == 1) {
					if (tokenlist == null) {
						tokenlist = new ElementList<string>();
					}
					tokenlist.Add(this.threads[i].RequestToken);
				}
			}

			ParameterSet props = new ParameterSet();
			if (tokenlist != null) {
				props.V((object)"pagetoken", (object)tokenlist);
			}

			ElementList<string> iteratorid = IteratorStore.S(o);
			if (iteratorid != null) {
				props.V((object)"iteratorid", (object)iteratorid);
			}

			SystemRequest request = new SystemRequest(null, a, null, 0, "sys_resultset_close.rsd", -1, RequestFlags.None, props);
			MetadataSource rsd = n.i();
			RequestHandle statement = rsd.y((string)request.t());

			if (statement != null) {
				IDocumentAccessor storeenv = rsd.w(request, null);
				storeenv.SetValue("statestore", bst.UP("statestore"));
				rsd.j(storeenv, statement);
			}
		}

		protected internal void EnqueueToken(string token) {
			lock (SyncRoot) {
				this.K.Enqueue(token);
				// Wakes the worker waiting for tokens.
				Monitors.G(SyncRoot);
			}
		}

		protected internal void EnqueueTokens(string[] tokens) {
			lock (SyncRoot) {
				foreach (string token in tokens) {
					this.K.Enqueue(token);
				}
				Monitors.G(SyncRoot);
			}
		}

		protected internal void LoadTokenList() {
			if (bst.UP("statestore") != null) {
				IKeyStore store = (IKeyStore)bst.UP("statestore");
				TokenList tokens = (TokenList)store.Fetch("tokenlist");
				if (tokens != null) {
					string[] saved = tokens.G();
					EnqueueTokens(saved);
				}
			}
		}

		protected internal void UpdateSlotToken(PageSlot slot, RowCursor reader) {
			// When the paging rules report the result as finished, no further token is recorded.
			if (PagingRules.r(Y) || PagingRules.j(Y)) {
				return;
			}

			string nextpage = reader.KL("rows@next", false);
			if (StringUtil2.Ak(nextpage) || requestToStop) {
				return;
			}

			// Already put into the list
			if (!StringUtil2.Ak(saved_nextpage) && saved_nextpage.Equals(nextpage)) {
				return;
			}
			// The same token can be seen on many rows; only its first occurrence is queued.
			if (slot.NextToken != null && slot.NextToken.Equals(nextpage)) {
				return;
			}

			slot.NextToken = nextpage;
			saved_nextpage = nextpage;
			EnqueueToken(nextpage);
		}

		private void RemoveActiveToken(string token) {
			lock (SyncRoot) {
				ActiveTokens.Remove(token);
			}
		}

		private string DequeueToken() {
			string token = null;
			lock (SyncRoot) {
				if (this.K.Count > 0) {
					token = this.K.Dequeue();
					// The token counts as active from dequeue until its page is read, which keeps
					// IsOpen returning true meanwhile.
					ActiveTokens.AddFirst(token);
				}
			}
			return token;
		}

		private void PageWorkerFunc() {
			while (true) {
				try {
					lock (SyncRoot) {
						// Wait for some pages to arrive
						while (!requestToStop && this.K.Count == 0) {
							Monitors.G(SyncRoot, 200);
						}

						if (sequential) {
							// Wait until the next page is requested
							while (!requestToStop && prepared_first == 0) {
								Monitors.G(SyncRoot, 200);
							}

							// Clear the request flag
							Interlocked.Exchange(ref prepared_first, 0);
						}
					}

					if (requestToStop) {
						// Nothing to do.
						return;
					}

					PrepareNextPage(DequeueToken());
				} catch (Exception e) {
					// Lets not prepare the page anymore
					prepareError = e;
					requestToStop = true;
					HandleException(e);
				}
			}
		}

		private void PrepareNextPage(string page) {
			if (StringUtil2.Ak(page)) {
				return;
			}

			bool acquired = false;
			try {
				// Serializes preparations so slot indices are handed out in order.
				lock (threads) {
					int index = Interlocked.Increment(ref this.prepareindex);
					PageSlot t = threads[index % threads.Length];

					// Blocks while every slot is in use; ReadPage releases one permit per page
					// read.
					while (!semaphore.WaitOne(200)) {
						if (requestToStop) {
							return;
						}
					}
					acquired = true;

					// Wait until the slot is free
					while (t.State == 1) {
						if (requestToStop) {
							semaphore.Release(1);
							return;
						}
						lock (t) {
							Monitors.G(t, 20);
						}
					}

					lock (t) {
						U = Clock.a();
						ParameterSet props = BasePageReader.D(h);
						props.V((object)"rows@next", (object)page);

						t.NextToken = null;
						t.RequestToken = page;
						t.StartTime = Clock.a();
						t.Span = Tracer.s.j(SpanNames.T + ".paging.nextpage");
						t.Span.p("page.threadindex", "" + t.Index);
						t.Span.D();

						// Now we perform the query
						IStateTable stmtRes = n.g(bst, J, a, props, t);
						t.Runner = new QueryRunner((ConnectionHandle)o, stmtRes);
						t.Runner.t();

						// Prepared
						t.Span.V();
						t.Execution = stmtRes;
						t.State = 1;
					}
				}
			} catch (Exception e) {
				HandleException(e);
				if (acquired) {
					semaphore.Release(1);
				}
				throw new ProviderException("", ExceptionHelper.u(e), e);
			}
		}

		private void HandleException(Exception e) {
			// Log the failure
			o.GetLogger().YO(0, LogCategory.G, e);
		}

		private void FinishPage(PageSlot slot) {
			// A slot without rows counts as zero rows.
			int recordsInPage = slot.Rows == null ? 0 : slot.Rows.fs();

			// count the copied rows
			s += recordsInPage;

			// log the total count here
			slot.Span.p("page.size", "" + recordsInPage);
			slot.Span.j();

			LogPageSuccessful(o, slot);
		}

		private static void LogPageSuccessful(DataConnection conn, PageSlot slot) {
			int count = slot.Rows == null ? 0 : slot.Rows.fs();
			SqlBuilder builder = new SqlBuilder();
			// The elapsed time is EndTime minus StartTime, where EndTime is set when the slot
			// receives the value 3 in Remove.
			builder.Av(Formatter.D("Page successful: {0} results ({1} ms)", count, slot.EndTime - slot.StartTime));
			if (slot.NextToken != null) {
				ValueFormatter formatter = new ValueFormatter();
				string value = formatter.t(slot.NextToken, "key_value", ValueFormatter.O);
				builder.Av(" ").Av(Formatter.D("NextPage: [{0}]", value));
			}
			conn.YM(2, LogCategory.E, builder.ToString(), new object[0]);
		}

		#region Fields
		private readonly bool sequential;
		protected internal int SlotCount;
		protected internal LinkedList<string> ActiveTokens;
		private PageSlot[] threads;
		private bool requestToStop;
		private volatile Exception prepareError;
		private int threadindex;
		private int prepareindex;
		private int timeout;

		protected internal object SyncRoot = new object();

		private bool disposed = false;
		private int prepared_first = 0;
		private Semaphore semaphore = null;
		private string saved_nextpage = null;
		private Thread page_worker = null;
		#endregion

		/// <summary>
		/// A slot holding one page that is prepared in the background
		/// </summary>
		internal sealed class PageSlot : INodeVisitor, IItemRemover {
			public PageSlot(PageProvider holder) {
				helper = holder;
			}

			/// <summary>
			/// Records the next page token of the row.
			/// </summary>
			public void Visit(ExecutionInfo command, RowCursor reader) {
				helper.UpdateSlotToken(this, reader);
			}

			public void Remove(int p) {
				// Only the value 3 records the end time of the page.
				if (p == 3) {
					EndTime = Clock.a();
				}
			}

			#region Fields
			private PageProvider helper;
			public TraceSpan Span;         // profiling
			/// <summary>
			/// Moves 0 to 1 to 2; a done slot is reused by the worker when the next token is
			/// prepared.
			/// </summary>
			public int State = 0;      // 0 = not started, 1 = prepared, 2 = done
			public IStateTable Execution = null;
			public QueryRunner Runner = null;
			public ElementList<IStringList> Rows = new ElementList<IStringList>();
			public string NextToken = null;
			public string RequestToken = null;
			public int Index = 0;
			public long StartTime = 0;
			public long EndTime = 0;
			#endregion
		}
	}
}
