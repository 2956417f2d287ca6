/*
 * Wraps another DataReaderBase and passes every reader call through to it, adding two callbacks.
 * After each successful MoveNext, the record callback receives the inner reader. The state
 * callback gets false when MoveNext throws and true when Close is called.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace cos160P {
	internal sealed class CallbackDataReader : DataReaderBase {
		private DataReaderBase inner;
		private Action<IRecordSource> onRecord;
		private Action<bool> onClose;
		private Action<bool> onError;


		internal CallbackDataReader(DataReaderBase inner, Action<IRecordSource> onRecord, Action<bool> onState) {
			this.inner = inner;
			this.onRecord = onRecord;
			// One state callback serves both events, and its bool argument tells a close (true)
			// from a failed read (false).
			onError = onClose = onState;
		}

		public override System.Collections.Generic.List<HOT> GetColumnList() {
			return this.inner.GetColumnList();
		}

		public override object GetValue(int i) {
			return this.inner.GetValue(i);
		}

		/// <summary>
		/// 次のレコードを読み込んでいるか
		/// </summary>
		public override bool HasCurrent() {
			return this.inner.HasCurrent();
		}

		/// <summary>
		/// 次のレコードを読み込む
		/// </summary>
		public override bool MoveNext() {
			bool flag;
			try {
				flag = this.inner.MoveNext();
				if (flag) {
					if (this.onRecord != null) {
						// The cast requires the inner reader to implement IRecordSource; a failed
						// cast throws inside the try, so the state callback is told false.
						this.onRecord((IRecordSource)this.inner);
					}
				}
				return flag;
			} catch (Exception exception) {
				if (onError != null) {
					onError(false);
				}
				throw exception;
			}
		}

		/// <summary>
		/// 抽出結果を終了
		/// </summary>
		public override void Close() {
			if (onClose != null) {
				// The callback fires before the inner reader is closed, even if that close then
				// throws.
				onClose(true);
			}

			this.inner.Close();
		}

		public override DataTable GetScriptSchema() {
			return this.inner.GetScriptSchema();
		}

		public override bool GetHasRows() {
			return this.inner.GetHasRows();
		}

		public override int GetResultCount() {
			return this.inner.GetResultCount();
		}
	}
}
