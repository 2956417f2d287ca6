using System;
using EvdeFen.Sql;

namespace mivavik170B {
	/// <summary>
	/// Class that represents a paged result set (records returned in a reply).
	/// </summary>
	internal sealed class gDL : IResultSet, IPageResult {
		/// <summary>
		/// BSON decoder helper class
		/// </summary>
		private readonly ggu cursor;
		/// <summary>
		/// Array of fields metadata
		/// </summary>
		private readonly ColumnInfo[] columns;
		/// <summary>
		/// Dataconnection object for getting the connection property for timezone
		/// </summary>
		private readonly IDataConnection connection;

		public gDL(ColumnInfo[] columns, ggu cursor, IDataConnection connection){
			this.columns = columns;
			this.cursor = cursor;
			this.connection = connection;
		}
		/// <summary>
		/// Sets the index of the current record within the page.
		/// </summary>
		public bool SetIndexWithinPage(int index){
			// Sets the position directly with no range check against the rows in the page.
			bool result = cursor.ox(index);
			return result;
		}
		/// <summary>
		/// Returns the number of rows in the current page
		/// </summary>
		public int GetRowsInPage(){
			// Valid indexes for SetIndexWithinPage run from 0 to this count minus one.
			int result = cursor.@or();
			return result;
		}
		/// <summary>
		/// Not supported in paged buffered cursor.
		/// </summary>
		public void SetCacheSize(int size){
		}
		/// <summary>
		/// Not supported in paged buffered cursor.
		/// </summary>
		public int GetCacheSize(){
			int result = 0;
			return result;
		}
		/// <summary>
		/// Move to the first page.
		/// </summary>
		public bool MoveToFirstPage(){
			// Pages are kept in memory, so going back to the first page sends no new request.
			bool result = cursor.oU();
			return result;
		}
		/// <summary>
		/// Move to the next page.
		/// </summary>
		public bool NextPage(){
			bool result = cursor.oY();
			return result;
		}
		/// <summary>
		/// Return true if page is supported.
		/// </summary>
		public bool IsPagingSupport(){
			bool result = true;
			return result;
		}
		/// <summary>
		/// Not supported in paged buffered cursor.
		/// </summary>
		public bool Previous(){
			bool result = false;
			return result;
		}
		/// <summary>
		/// Move to the next record in the buffered batch. If no record, goes to the next batch; if no next batch,
		/// return false.
		/// </summary>
		public bool Next(){
			bool result = cursor.oM();
			return result;
		}
		/// <summary>
		/// Moves to the first page when the position is -1; other positions are not supported.
		/// </summary>
		public bool Absolute(int position){
			bool result;
			// Only -1 is accepted and it rewinds to the first page, leaving the cursor before its
			// first record.
			bool flag = !(-1 == position);
			if (!flag){
				result = MoveToFirstPage();
			} else{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Cleans up the buffered batches.
		/// </summary>
		public void Close(){
			cursor.oo();
		}
		/// <summary>
		/// Gets the metadata for each field.
		/// </summary>
		public ColumnInfo[] GetMetadata(){
			ColumnInfo[] result = columns;
			return result;
		}
		/// <param name="index">An index from 0 to the length of the columns array minus one.</param>
		/// <returns>The value of a specific field.</returns>
		public object GetValue(int index){
			int dataType = columns[index].GetDataType();
			object value = GetValue(index, dataType);
			return value;
		}
		/// <summary>
		/// Gets the value of field. This field is converted to the specific type being used.
		/// </summary>
		/// <param name="index">An index from 0 to the length of the columns array minus one.</param>
		/// <param name="wireType">The destination type the value should be deserialized to.</param>
		/// <returns>The value of a specific field.</returns>
		public object GetValue(int index, int wireType){
			bool toGmt = VD.R(connection.GetConnectionProperty("convertdatetimetogmt"), false);

			object value = gVA.y(ow.S, columns[index].GetDataType(), wireType, cursor.oe(index));

			// If it's a bson date and need to adjust timezone
			bool flag = !(value is Hs) || !toGmt;
			if (!flag){
				value = ((Hs)value).i();
			}

			object result = value;
			return result;
		}
		/// <summary>
		/// Gets the number of columns.
		/// </summary>
		public int GetColumnCount(){
			int result = columns.Length;
			return result;
		}
		/// <summary>
		/// Gets the number of records in the current page.
		/// </summary>
		public int GetRowsAffected(){
			int result = cursor.@or();
			return result;
		}
		public void AddNextPageWatcher(INextPageWatcher watcher){
		}
	}
}
