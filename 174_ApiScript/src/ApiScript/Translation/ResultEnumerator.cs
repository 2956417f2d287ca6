/*
 * Exposes cursor reply rows one at a time. Batches read by a CursorReplyReader are projected into
 * a MessageBuffer, and MoveNext walks that buffer, fetching and projecting the next batch when it
 * runs out. With an array path, rows come from ApplySortAndProjection instead of ApplyProjection.
 * Reader failures are rethrown as ServerVersionException.
 */
namespace ApiScript.Translation {

	using System;

	internal sealed class ResultEnumerator : ResultEnumeratorBase {

		private readonly CursorReplyReader reader;

		private readonly FieldPathNode[] columns;

		/// <summary>
		/// Index of the current row in buffer; -1 until the first successful MoveNext.
		/// </summary>
		private int position;

		private FieldPathNode[] parentColumns;

		private IMessageBuffer buffer;

		private FieldPathNode arrayPath;

		public ResultEnumerator(CursorReplyReader reader, FieldPathNode[] columns) : this(reader, null, null, columns) {
		}

		public ResultEnumerator(CursorReplyReader reader, FieldPathNode[] parentColumns, FieldPathNode arrayPath, FieldPathNode[] columns) {
			this.position = -1;
			this.buffer = null;
			this.reader = reader;
			this.columns = columns;
			this.parentColumns = parentColumns;
			this.arrayPath = arrayPath;
		}

		/// <summary>
		/// Creates the buffer on first use and projects the reader's first batch into it; both
		/// MoveNext and GetCount trigger this.
		/// </summary>
		private void FillBuffer() {
			if (this.buffer == null) {
				this.buffer = new MessageBuffer();
			}

			try {
				this.reader.TryReadNextBatch();
				if (this.arrayPath != null) {
					this.reader.ApplySortAndProjection(this.buffer, this.parentColumns, this.arrayPath, this.columns);
				} else {
					this.reader.ApplyProjection(this.buffer, this.columns);
				}
			} catch (Exception e) {
				throw new ServerVersionException((string)null, StringHelper.ExceptionMessage(e), e);
			}
		}

		public bool MoveNext() {
			if (this.buffer == null) {
				this.FillBuffer();
			}

			// Example: with a 3-row buffer, positions 0, 1 and 2 are returned before another batch
			// is requested.
			if (this.position + 1 < this.buffer.GetCount()) {
				this.position++;
				return true;
			}

			try {
				if (this.reader.TryReadNextBatch()) {
					// Old rows are dropped before projecting, so position restarts at 0 on the new
					// batch, and an empty new batch ends iteration.
					this.buffer.ClearMessages();
					if (this.arrayPath != null) {
						this.reader.ApplySortAndProjection(this.buffer, this.parentColumns, this.arrayPath, this.columns);
					} else {
						this.reader.ApplyProjection(this.buffer, this.columns);
					}

					if (this.buffer.GetCount() == 0) {
						return false;
					}

					this.position = 0;
					return true;
				}
			} catch (Exception e) {
				throw new ServerVersionException((string)null, StringHelper.ExceptionMessage(e), e);
			}

			return false;
		}

		public object GetValue(int ordinal) {
			object value = this.buffer.GetMessage(this.position)[ordinal];
			return value;
		}

		public int GetCount() {
			if (this.buffer == null) {
				this.FillBuffer();
			}

			return this.buffer.GetCount();
		}

		public void Close() {
			if (this.buffer != null) {
				this.buffer.ClearMessages();
				this.buffer = null;
			}
		}

		public bool CanSeek() {
			return false;
		}

		public bool IsNullAt(int ordinal) {
			return false;
		}

		public bool CanReset() {
			return false;
		}
	}
}
