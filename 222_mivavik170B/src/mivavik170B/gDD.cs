using System;
using EvdeFen.Sql;

namespace mivavik170B {
	/// <summary>
	/// Class that represents a result set (records returned in a reply).
	/// </summary>
	internal sealed class gDD : IResultSet {
		/// <summary>
		/// BSON decoder helper class
		/// </summary>
		private readonly ggu cursor;
		/// <summary>
		/// Array of fields metadata
		/// </summary>
		private readonly ColumnInfo[] columns;
		/// <summary>
		/// An offset added to the field index when reading the values of a record.
		/// </summary>
		private readonly int columnOffset;
		private readonly IDataConnection connection;

		public gDD(ColumnInfo[] columns, ggu cursor, int columnOffset, IDataConnection connection){
			this.columns = columns;
			this.cursor = cursor;
			this.columnOffset = columnOffset;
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
			bool toGmt = VD.R(connection.GetConnectionProperty("convertdatetimetogmt"), false);

			// The offset moves reads past leading values of each record, for example offset 1
			// makes column 0 read value 1.
			object value = gVA.y(ow.S, columns[index].GetDataType(), wireType, cursor.oe(index + columnOffset));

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
			// This is the size of the current batch, not the total number of records.
			int result = cursor.@or();
			return result;
		}
		public void AddNextPageWatcher(INextPageWatcher watcher){
		}
	}
}
