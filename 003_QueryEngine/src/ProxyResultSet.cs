/*
 * Wraps another IRowSet and forwards column, value and count calls unchanged while hooking
 * navigation. Each IsAtEnd that finds a row hands the inner set to the row callback, and Reset
 * calls the reset callback with true before resetting the inner set. If the row callback throws,
 * the finish callback gets false and the error is rethrown wrapped.
 */
using System;
using System.Data;
using System.Data.Common;
namespace QueryEngine {
		internal sealed class ProxyResultSet : IRowSet
	{
		private IRowSet inner;
		private System.Action<IRowSet> rowCallback;
		private System.Action<bool> resetCallback;
		private System.Action<bool> finishCallback;
		#region Constructors

		#region Constructors
		public ProxyResultSet(IRowSet rs, System.Action<IRowSet> callback, System.Action<bool> finishCallback)
		{
			this.inner = rs;
			this.rowCallback = callback;
			// One delegate serves two roles: it is called with true on Reset and with false when
			// the row callback fails.
			this.resetCallback = finishCallback;
			this.finishCallback = finishCallback;
		}
		private ProxyResultSet()
		{
		}
		#endregion
		#endregion
		#region Public Methods
		/// <summary>
		/// Returns false without asking the inner set; MoveToIndex does the same.
		/// </summary>
		public bool HasRows()
{
	bool result = false;
	return result;
}
		public bool IsAtEnd()
		{
			// The inner set advances first, and the callback runs only when that move found a row.
			bool hasRow = this.inner.IsAtEnd();
			try {
				if(((hasRow == true) 
							&& (this.rowCallback != null))) {
					rowCallback(this.inner);
				}
			}
			catch (System.Exception ex) {
				try {
					if((this.finishCallback != null)) {
						this.finishCallback(false);
					}
				}
				catch (System.Exception) {
				}
				throw new MetadataException("ProxyResultSet", ExceptionMapper.n(ex));
			}
			return hasRow;
		}
		public bool MoveToIndex(int index)
{
	bool result = false;
	return result;
}
		public void Reset()
		{
			try {
				if((this.resetCallback != null)) {
					this.resetCallback(true);
				}
				this.inner.Reset();
			}
			catch (System.Exception ex) {
				throw new MetadataException("ProxyResultSet", ExceptionMapper.n(ex));
			}
		}
		public ColumnInfo[] GetColumns()
{
	ColumnInfo[] result = this.inner.GetColumns();
	return result;
}
		public object GetValue(int index)
{
	object result = this.inner.GetValue(index);
	return result;
}
		public object GetValueAt(int row, int column)
{
	object result = this.inner.GetValueAt(row, column);
	return result;
}
		public int GetRowCount()
{
	int result = this.inner.GetRowCount();
	return result;
}
		public int GetColumnCount()
{
	int result = this.inner.GetColumnCount();
	return result;
}
		/// <summary>
		/// Listeners are registered on the inner set, not on this wrapper.
		/// </summary>
		public void Accept(ICompletable Context)
		{
			this.inner.Accept(Context);
		}
		#endregion
	}
}
