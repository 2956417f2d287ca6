using System;
using EvdeFen.Sql;

namespace mivavik170B {
	/// <summary>
	/// Class that represents a result set (records returned in a reply).
	/// </summary>
	internal sealed class gDH : IResultSet {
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

		public gDH(ColumnInfo[] columns, ggu cursor, IDataConnection connection){
			this.columns = columns;
			this.cursor = cursor;
			this.connection = connection;
		}
		/// <summary>
		/// Not supported in forward only cursor.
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
		/// Not supported in forward only cursor.
		/// </summary>
		public bool Absolute(int position){
			bool result = false;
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
			// The property is read again on every value, so a change on the connection takes
			// effect for the next value read.
			bool toGmt = VD.R(this.connection.GetConnectionProperty("convertdatetimetogmt"), false);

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
		/// Gets the number of records in the current batch.
		/// </summary>
		public int GetRowsAffected(){
			// This is the size of the current batch held by the cursor, not the total number of
			// records for the query.
			int result = cursor.@or();
			return result;
		}
		public void AddNextPageWatcher(INextPageWatcher watcher){
		}
	}
}
