namespace QueryEngine
{
	// A low-level MySQL binlog WRITE_ROWS_EVENT_V1/DELETE_ROWS_EVENT_V1/
	// UPDATE_ROWS_EVENT_V1/WRITE_ROWS_EVENT_V2/DELETE_ROWS_EVENT_V2/
	// UPDATE_ROWS_EVENT_V2.
	internal class RowsEvent : BinlogEvent {
		// Fields.
		public byte[] ColumnBitmap;
		public int ColumnCount;
		public byte[] NullBitmapData;
		/// <summary>
		/// For update events, Rows and UpdatedRows hold the row images before and after the change.
		/// </summary>
		public TypedList<object[]> Rows;
		public TypedList<object[]> UpdatedRows;

		// Constructor, taking the event type id.
		public RowsEvent(int typeId) : base(typeId) {
		}
	}
}
