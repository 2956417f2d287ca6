using System;
using System.Collections.Generic;
using System.Threading;

namespace ConnectionProperties {
	/// <summary>
	/// Prepares the pages on a background thread and copies their rows into a buffer.
	/// </summary>
	internal sealed class ThreadedPageReader : BasePageReader {
		public ThreadedPageReader(ReaderFactory _conn, DataConnection _connprops, IDocumentAccessor _statestore, ParameterSet _storeprops, CommandHandle _stmt, CommandRequest _rsi,
				   object _parent_w, int _uid) : base(_conn, _connprops, _statestore, _storeprops,
													  _stmt, _rsi, _parent_w, _uid) {
			this.u_rsi = _rsi;
			this.connprops = _connprops;
			this.buffer = new ResultBuffer(_connprops.GetIntOptionOrDefault(ConfigOption.PageBufferSize, 15), _connprops);
			// A missing or invalid value gives -1 * 1000, which the next line turns into -1.
			this.timeout = StringUtil2.gK(_connprops.Mx("Timeout"), -1) * 1000;

			this.timeout = (this.timeout <= 0) ? -1 : this.timeout;
			dataToPrepare = true;

			SetupPageSize();
		}

		public override bool IsOpen() {
			throw new ProviderException("", Resources2.i("Feature is not supported.", new object[0]));
		}

		/// <summary>
		/// Returns the buffer that receives the rows of the pages
		/// </summary>
		/// <returns>The page buffer</returns>
		public ResultBuffer GetBuffer() {
			ResultBuffer item = buffer;
			return item;
		}

		public override string GetMessage() {
			string token = current_page_id;
			return token;
		}

		public override void QueueToken(string nextpage) {
			if (StringUtil2.Ak(nextpage)) {
				// Nothing to queue without a token
				return;
			}

			// Check that this nextpage was not put into the list
			// If already put into the list, return
			if (last_saved_nextpage != null && last_saved_nextpage.Equals(nextpage)) {
				return;
			}

			// Record the next page.
			this.K.Enqueue(nextpage);
			last_saved_nextpage = nextpage;
		}

		public override void Open() {
			try {
				// Interrupt the waiting worker
				if (worker != null) {
					// Wakes the worker if it is blocked so it can end before the base is closed.
					worker.Interrupt();
				}
			} finally {
				base.Open();
			}
		}

		public void StartWorker() {
			if (worker == null) {
				//Start the preparation thread to start preparing the next page after receiving the 1rst.
				worker = new Thread(WorkerFunc);
				worker.IsBackground = true;
				worker.Start();
			}
		}

		public Exception GetError() {
			Exception _ex = this._exception;
			return _ex;
		}

		protected internal override ElementList<IStringList> ReadPage() {
			throw new ProviderException("", Resources2.i("Feature is not supported.", new object[0]));
		}

		private bool HasPendingTokens() {
			if (this.K.Count > 0) {
				// Have pages coming soon
				return true;
			}

			return false;
		}

		private void PrepareNextPage() {
			ParameterSet props = null;
			string page = null;

			if (this.K.Count > 0) {
				page = this.K.Dequeue();
			}

			if (!StringUtil2.Ak(page)) {
				props = BasePageReader.D(h);
				props.V((object)"rows@next", (object)page);
				current_page_id = page;
			} else {
				// Without a queued token the original parameters are used, which requests the
				// first page.
				props = h;
			}

			if (this.U == 0) {
				this.U = Clock.a();
				s = 0;
			}

			ElementList<IStringList> rows = null;

			using (var span = Tracer.s.j(SpanNames.T + ".paging.nextpage")) {
				span.D();
				IStateTable result = n.B(bst, J, props);

				// Setup the page, count, ...
				BasePageReader.t(connprops, result);
				rows = result.GetStates();
				s += rows.fs();
				// This logs the running total across pages, not the size of this page.
				span.p("page.size", "" + s);

				if (rows.fs() > 0) {
					CopyRows(buffer, rows);

					// Always keep the last next page
					IStringList lastRow = rows.Kf(rows.fs() - 1);
					page = lastRow.UE("rows@next");

					// Need to add only one time
					if (!StringUtil2.Ak(page) && !(!StringUtil2.Ak(current_page_id) && current_page_id.Equals(page))) {
						this.K.Enqueue(page);
					}
				}
			}


			// Pick up the tokens kept in the state store
			if (bst.UP("statestore") != null) {
				IKeyStore store = (IKeyStore)bst.UP("statestore");
				TokenList tokens = (TokenList)store.Fetch("tokenlist");

				if (tokens != null) {
					string[] saved = tokens.G();
					for (int i = 0; i < saved.Length; i++) {
						this.K.Enqueue(saved[i]);
					}
				}
			}

			if (this.K.Count > 0) {
				last_saved_nextpage = this.K.Peek();
			} else {
				last_saved_nextpage = null;
			}

			TracePage(last_saved_nextpage, rows.fs());

			// Prepared finished.
			U = Clock.a();

			// After the first page only queued tokens keep the worker loop running.
			dataToPrepare = false;
		}

		private void SetupPageSize() {
			// Result sets buffer one field per column; other commands buffer only the
			// affected row count.
			if (u_rsi.o().B() == ColumnKind.ResultSet) {
				// Need to setup columns...
				fields = GetColumnNames();
			} else {
				// Only the affected rows count
				fields = new string[1] { AffectRows };
			}

			string pageSize = connprops.Mx("PageSize");
			if (pageSize != null) {
				try {
					int size = int.Parse(pageSize);

					// Size the buffer for one page
					buffer.Push(size * fields.Length, fields);
				} catch (Exception) {
				}
			}
		}

		private string[] GetColumnNames() {
			ResultMetadata metadata = u_rsi.o();
			ColumnCollection<string> columns = metadata.N().w();
			string[] names = new string[columns.i()];
			for (int i = 0; i < columns.i(); i++) {
				names[i] = columns.r(i);
			}
			return names;
		}

		private void CopyRows(ResultBuffer target, ElementList<IStringList> rows) {
			// Transfer the rows
			IFieldCursor cursor = target.Pop();
			foreach (IStringList row in rows) {
				cursor.MoveFirst();
				for (int j = 0; j < fields.Length; j++) {
					// Missing values stay null; others are stored as strings.
					object value = row.UE(fields[j]);
					cursor.SetField(j, value == null ? null : value.ToString());
				}
			}
			target.Replace(cursor);
		}

		private void TracePage(string token, int count) {
			ConfigReader.G(connprops, token, (long)count, U);
		}

		private void WorkerFunc() {
			try {
				try {
					// Loop run until no page is left to prepare
					while (dataToPrepare || HasPendingTokens()) {
						PrepareNextPage();
					}
				} catch (Exception x) {
					// A missing-key error is kept separately so it does not surface through
					// GetError, unless ThrowsKeyNotFound is set.
					if (StringUtil2.Qi(x, typeof(KeyNotFoundException)) && !connprops.JZ("ThrowsKeyNotFound", false)) {
						bsu = x;
					} else {
						_exception = x;
					}
				}
			} finally {
				// Notify the buffer that there is no new row to add
				buffer.p();
			}
		}

		#region Fields
		private bool dataToPrepare;
		private int timeout;
		private string last_saved_nextpage;
		private string[] fields;
		private ResultBuffer buffer;
		private DataConnection connprops;
		private CommandRequest u_rsi;
		private Exception _exception;
		private string current_page_id = null;
		private Thread worker = null;
		#endregion

		private static readonly string AffectRows = "AffectRows";
	}
}
