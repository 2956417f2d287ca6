using EvdeFen.Sql;

namespace mivavik170B {
	/// <summary>
	/// Class that represents an empty result set.
	/// </summary>
	internal sealed class gDV : IResultSet {
		/// <summary>
		/// Not supported in forward only cursor.
		/// </summary>
		public bool Previous(){
			bool result = false;
			return result;
		}
		/// <summary>
		/// Returns false, as there are no records.
		/// </summary>
		public bool Next(){
			// Always false, so callers reading this set see no records.
			bool result = false;
			return result;
		}
		/// <summary>
		/// Not supported in forward only cursor.
		/// </summary>
		public bool Absolute(int position){
			bool result = false;
			return result;
		}
		public void Close(){
		}
		/// <summary>
		/// Gets the metadata for each field.
		/// </summary>
		public ColumnInfo[] GetMetadata(){
			// A new empty array is returned on every call.
			ColumnInfo[] result = new ColumnInfo[0];
			return result;
		}
		/// <param name="index">An index from 0 to the length of the columns array minus one.</param>
		/// <returns>Always null.</returns>
		public object GetValue(int index){
			object result = null;
			return result;
		}
		/// <summary>
		/// Always returns null, as there are no records.
		/// </summary>
		/// <param name="index">An index from 0 to the length of the columns array minus one.</param>
		/// <param name="wireType">The destination type the value should be deserialized to.</param>
		/// <returns>Always null.</returns>
		public object GetValue(int index, int wireType){
			object result = null;
			return result;
		}
		/// <summary>
		/// Gets the number of columns.
		/// </summary>
		public int GetColumnCount(){
			int result = 0;
			return result;
		}
		/// <summary>
		/// Always returns 0.
		/// </summary>
		public int GetRowsAffected(){
			int result = 0;
			return result;
		}
		public void AddNextPageWatcher(INextPageWatcher watcher){
		}
	}
}
