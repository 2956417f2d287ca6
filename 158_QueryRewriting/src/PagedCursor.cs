/*
 * Wraps a CursorBase, held in bno, and presents the pages of an IPageSource as one forward-only
 * row stream. When the inner cursor runs out, LoadNextPage either replays a saved page state from
 * the PageBuffer or fetches a new page. A fetched page is handed to the inner cursor through
 * SetSource. Each page switch adds the old page's row count to rowOffset, so GetPosition stays
 * global across pages. EnablePaging saves the first page's state at index 0, and listeners are
 * called before each fetch.
 */
using System;

namespace QueryRewriting {
	internal class PagedCursor : ColumnReaderBase2 {

		private IPageSource pageSource = null;
		private ValueList<IHashSink> listeners = null;
		/// <summary>
		/// pageIndex counts page switches from 0, and rowOffset is the global index of the inner
		/// cursor's first row.
		/// </summary>
		private int pageIndex = 0;
		private int rowOffset = 0;
		private PagedCursor.PageBuffer buffer = null;

		public PagedCursor(ConfigSource config, IPageSource source, CursorBase cursor) : base(config, cursor) {
			pageSource = source;
			pageIndex = 0;
			rowOffset = 0;
			listeners = new ValueList<IHashSink>();
		}

		public void EnablePaging(int pageSize) {
			if (pageSize > 0) {
				((CursorBase)this.bno).SetPreserveState(true);
				this.buffer = new PagedCursor.PageBuffer(pageSize);
				this.buffer.AddRow(((CursorBase)this.bno).SaveState());
			}
		}

		/// <summary>
		/// Reaches LoadNextPage only when the current page has no further row.
		/// </summary>
		public override bool MoveNext() {
			bool result;
			if (this.bno.MoveNext()) {
				result = true;
			} else {
				result = this.LoadNextPage();
			}
			return result;
		}

		/// <summary>
		/// -1 rewinds to the first saved page when any state is buffered. Without a buffer, a
		/// rewind is refused once past page 0. Other indexes are global: with rowOffset 100, index
		/// 105 becomes inner position 5, and indexes before the current page throw.
		/// </summary>
		public override bool SetPosition(int index) {
			bool result;
			if (index == -1) {
				if (this.buffer != null && this.buffer.GetRowTotal() > 0) {
					result = this.RewindToBuffer();
				} else if (pageIndex > 0) {
					result = false;
				} else {
					rowOffset = 0;
					result = this.bno.SetPosition(-1);
				}
			} else {
				if (index < rowOffset) {
					throw CacheErrorFactory.W(ErrorCode.QueryError, "Index out of range: The index must be between {0} and {1}.", new object[]
					{
						rowOffset,
						rowOffset + ((ColumnReaderBase2)this.bno).GetRowCount() - 1
					});
				}
				int idx = index - rowOffset;
				result = this.bno.SetPosition(idx);
			}
			return result;
		}

		public override void AddListener(IHashSink listener) {
			if (listener != null && !listeners.Contains(listener)) {
				listeners.Add(listener);
			}
		}

		public override void Close() {
			if (!base.e) {
				if (this.buffer != null) {
					this.buffer.Clear();
				}
				listeners.Clear();
				pageIndex = 0;
				rowOffset = 0;
				if (pageSource != null) {
					try {
						// Failures in QO() are only logged as warnings, so base.Close still runs.
						pageSource.QO();
					} catch (Exception ex) {
						base.q.VV(1, LogCategory.ExecPage.WithExtra("Warning"), StringUtil.hR(ex), new object[0]);
					}
				}
				base.Close();
			}
		}

		public override int GetColumnCount() {
			int result = this.bno.GetColumnCount();
			return result;
		}

		public override ColumnDescriptor[] GetColumns() {
			ColumnDescriptor[] result = this.bno.GetColumns();
			return result;
		}

		public override int GetPosition() {
			int result = rowOffset + ((CursorBase)this.bno).GetPosition();
			return result;
		}

		/// <summary>
		/// Unlike SetPosition, the index goes to the inner cursor without shifting and is checked
		/// against the current page's row count only.
		/// </summary>
		public override bool TryMoveTo(int index) {
			bool result;
			if (index >= -1 && index < this.GetRowCount()) {
				this.bno.SetPosition(index);
				result = true;
			} else {
				result = false;
			}
			return result;
		}

		public override int GetRowCount() {
			int result = ((CursorBase)this.bno).GetRowCount();
			return result;
		}

		public override void SetBufferSize(int size) {
			if (this.buffer != null) {
				this.buffer.SetPageSize(size);
			}
		}

		public override int GetBufferSize() {
			int result;
			if (this.buffer != null) {
				result = this.buffer.GetPageSize();
			} else {
				result = 0;
			}
			return result;
		}

		public override bool RewindToBuffer() {
			bool result;
			// Possible only while no saved state has been trimmed, so that entry 0 is still the
			// first page.
			if (this.buffer != null && this.buffer.GetDiscardedCount() == 0) {
				object cache = this.buffer.GetRow(0);
				((CursorBase)this.bno).RestoreState(cache);
				pageIndex = 0;
				rowOffset = 0;
				result = true;
			} else {
				result = false;
			}
			return result;
		}

		public override bool MoveNextRow() {
			bool result = this.LoadNextPage();
			return result;
		}

		public override bool IsForwardOnly() {
			bool result = true;
			return result;
		}

		public IPageSource GetSource() {
			IPageSource result = pageSource;
			return result;
		}

		/// <summary>
		/// When a saved state exists for the new pageIndex, it is replayed. Otherwise a new page is
		/// fetched, and an empty page recurses to the next one until a page has a row or the source
		/// runs dry. Only fetched pages with at least one row are saved.
		/// </summary>
		private bool LoadNextPage() {
			pageIndex++;
			CursorBase bQB = (CursorBase)bno;
			bool result;
			if (this.buffer != null && pageIndex < this.buffer.GetRowTotal()) {
				rowOffset += bQB.GetRowCount();
				bQB.RestoreState(this.buffer.GetRow(pageIndex));
				result = bno.MoveNext();
			} else {
				object obj = this.FetchNextPage();
				if (obj == null) {
					result = false;
				} else {
					rowOffset += bQB.GetRowCount();
					bQB.SetSource(obj);
					if (!bQB.MoveNext()) {
						result = this.LoadNextPage();
					} else {
						if (this.buffer != null) {
							this.buffer.AddRow(((CursorBase)bno).SaveState());
						}
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null when there is no source or QU() reports no further page. Listeners run
		/// ApplyNextPageToken before the page is read, and failures are logged and rethrown
		/// wrapped.
		/// </summary>
		private object FetchNextPage() {
			object result;
			if (pageSource == null) {
				result = null;
				return result;
			}
			try {
				if (!pageSource.QU()) {
					result = null;
					return result;
				}
				int i;
				for (i = 0; i < listeners.lK(); i++) {
					listeners.RX(i).ApplyNextPageToken(this);
				}
				if (pageSource is ReaderBase) {
					result = ((ReaderBase)pageSource).QI();
					return result;
				}
				result = pageSource.Qn();
			} catch (Exception ex) {
				if (base.q != null) {
					base.q.VK(0, LogCategory.SqlResultSet, ex);
				}
				throw ExceptionFactory.u(ex);
			}
			return result;
		}

		/// <summary>
		/// Holds one saved cursor state per page. Trim never removes entries; it only raises
		/// discarded to the total minus pageSize, so pageSize 2 with 5 states gives 3. A pageSize
		/// of 0 or less disables trimming.
		/// </summary>
		internal sealed class PageBuffer {

			private ValueList<object> rows;
			private int pageSize;
			private int discarded;

			public PageBuffer(int size) {
				pageSize = size;
				rows = new ValueList<object>();
				discarded = 0;
			}

			public int GetDiscardedCount() {
				int result = discarded;
				return result;
			}

			public void SetPageSize(int size) {
				pageSize = size;
				this.Trim();
			}

			public int GetPageSize() {
				int result = pageSize;
				return result;
			}

			public void AddRow(object row) {
				rows.Add(row);
				this.Trim();
			}

			public object GetRow(int index) {
				object result = rows.RX(index);
				return result;
			}

			public int GetRowTotal() {
				int result = rows.lK();
				return result;
			}

			private void Trim() {
				if (pageSize > 0) {
					for (int i = discarded; i < this.GetRowTotal() - pageSize; i++) {
						discarded = i + 1;
					}
				}
			}

			public void Clear() {
				rows.Clear();
				discarded = 0;
			}

		}

	}
}
