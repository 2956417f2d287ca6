/*
 * Row-change event; CdcResultSet reads Rows for insert and delete groups and ChangedRows for
 * update groups.
 */
namespace DataProvider {
    internal class RowsEvent : BinlogEvent {
        public long TableId;

        public int Flags;

        public byte[] NullBitmap;

        public RecordList2<object[]> Rows;

        public RecordList2<object[]> ChangedRows;

        public RowsEvent(int eventType) : base(eventType) {
        }
    }
}
