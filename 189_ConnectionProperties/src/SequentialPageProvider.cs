/*
 * Fetches a paged result one request at a time, following continuation tokens held in K. ReadPage
 * returns the cached page bsv until IsOpen clears it. It then takes the next queued token, runs
 * the statement with it as rows@next, and queues the token from the last row plus any saved in the
 * state store's tokenlist. GetMessage reports the token at the head of the queue. Open sends a
 * sys_resultset_close.rsd request naming the tokens still queued, then closes the base reader, and
 * does so only once.
 */
using System;

namespace ConnectionProperties {
	internal sealed class SequentialPageProvider : BasePageReader, IResultSet {
		public SequentialPageProvider(ReaderFactory _conn, DataConnection _connprops, IDocumentAccessor _statestore, ParameterSet _storeprops, CommandHandle _stmt, CommandRequest _rsi,
				   object _parent_w, int _uid) : base(_conn, _connprops, _statestore, _storeprops,
													  _stmt, _rsi, _parent_w, _uid) {
			closed = false;
		}
		protected internal override ElementList<IStringList> ReadPage() {
			ParameterSet props;

			// A non-null bsv means IsOpen has not asked for a new page yet, so repeated calls
			// return the same rows without sending another request.
			if (bsv != null) {
				// Return the current page
				return bsv;
			}

			string nexttoken = null;
			if (this.K.Count > 0) {
				nexttoken = this.K.Dequeue();
			}

			// With a token, rows@next is set on the set returned by D for h rather than on h
			// itself; without a token, h is used as it is.
			if (!StringUtil2.Ak(nexttoken)) {
				props = BasePageReader.D(h);
				props.V((object)"rows@next", (object)nexttoken);
				this.last_req_nextpage = nexttoken;
			} else {
				props = h;
			}

			// A U of 0 marks the first request, so the start time is taken and the row counter s
			// is reset.
			if (this.U == 0) {
				this.U = Clock.a();
				s = 0;
			}

			using (var span = Tracer.s.j(SpanNames.T + ".paging.nextpage")) {
				span.D();
				IStateTable result = n.B(bst, J, props);

				BasePageReader.t(o, result);
				bsv = result.GetStates();

				span.p("page.size", "" + bsv.fs());
				s += bsv.fs();
			}

			// The last row's rows@next is queued unless it equals the token just requested, since
			// queuing it would fetch the same page again.
			if (bsv.fs() > 0) {
				// Always keep the last next page
				IStringList lastrow = bsv.Kf(bsv.fs() - 1);
				nexttoken = lastrow.UE("rows@next");

				// Need to add only one time
				if (!StringUtil2.Ak(nexttoken) && !(!StringUtil2.Ak(this.last_req_nextpage) && this.last_req_nextpage.Equals(nexttoken))) {
					this.K.Enqueue(nexttoken);
				}
			}


			// Pick up the tokens kept in the state store
			if (bst.UP("statestore") != null) {
				// Tokens saved in the state store's tokenlist are queued after the continuation
				// token, with no duplicate check.
				IKeyStore store = (IKeyStore)bst.UP("statestore");
				TokenList tokens = (TokenList)store.Fetch("tokenlist");

				if (tokens != null) {
					string[] array = tokens.G();
					for (int i = 0; i < array.Length; i++) {
						this.K.Enqueue(array[i]);
					}
				}
			}

			// prs keeps the head token for GetMessage without removing it from the queue.
			if (this.K.Count > 0) {
				prs = this.K.Peek();
			} else {
				prs = null;
			}

			if (bsy) {
				TracePage(prs, bsv.fs());
			}

			// U is reset so the next trace measures from the end of this page.
			U = Clock.a();

			return bsv;
		}

		public override string GetMessage() {
			return prs;
		}

		public override bool IsOpen() {
			// If PagingRules r or j holds for Y, nothing more is read even when tokens are queued.
			bool _closed = (PagingRules.r(Y) || PagingRules.j(Y));
			if (_closed) {
				// If closed already has nothing more
				return false;
			}

			// Clearing bsv forces the next ReadPage to send a request; with an empty queue the
			// result is finished.
			if (this.K.Count > 0) {
				// Force a next request, go for the next page
				bsv = null;
				return true;
			}

			return false;
		}

		public override void Open() {
			// The closed flag makes a second call do nothing.
			if (closed) {
				return;
			}

			if (bsy) {
				ConfigReader.G((BaseConnection)o, a.o(), 0, (long)s, X);
			}

			try {
				ParameterSet props = new ParameterSet();

				// If there are pending requests, put them into the token field.
				ElementList<string> tokenlist = null;

				// Tokens still queued are passed as pagetoken, so the close request names the
				// pages that were never read.
				if (this.K.Count > 0) {
					string[] tokenOnQueue = this.K.ToArray();
					for (int i = 0; i < tokenOnQueue.Length; i++) {
						if (tokenlist == null) {
							tokenlist = new ElementList<string>();
						}
						tokenlist.Add(tokenOnQueue[i]);
					}
				}

				// Add to the list if not empty
				if (tokenlist != null) {
					props.V((object)"pagetoken", (object)tokenlist);
				}

				SystemRequest w = new SystemRequest(null, a, null, 0, "sys_resultset_close.rsd", -1, RequestFlags.None, props);
				MetadataSource rsd = n.i();
				RequestHandle statement = rsd.y((string)w.t());

				// If rsd.y finds no statement for the close request, only the base close runs.
				if (statement != null) {
					IDocumentAccessor storeenv = rsd.w(w, null);
					storeenv.SetValue("statestore", bst.UP("statestore"));
					rsd.j(storeenv, statement);
				}
			} finally {
				// base.Open runs even if the close request throws; in that case closed stays false
				// and the exception propagates.
				base.Open();
			}

			closed = true;
		}

		public override void QueueToken(string nextpage) {
			// Nextpage is null or empty or already put into the list
			// Return
			if (StringUtil2.Ak(nextpage) || (last_req_nextpage != null && last_req_nextpage.Equals(nextpage))) {
				// Skips empty tokens and a repeat of the latest one; an older token that is no
				// longer the latest can still be queued twice.
				return;
			}

			this.K.Enqueue(nextpage);
			last_req_nextpage = nextpage;
		}

		internal void TracePage(string nexttoken, int count) {
			ConfigReader.G(o, nexttoken, (long)count, U);
		}

		private string prs;
		/// <summary>
		/// Holds the latest token requested or queued, and is used to skip duplicates.
		/// </summary>
		private string last_req_nextpage;
		private bool closed;
	}
}
