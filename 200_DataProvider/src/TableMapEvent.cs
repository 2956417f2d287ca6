/*
 * Table-map event; CdcResultSet looks one up by a rows event's TableId and compares its SchemaName
 * and TableName with the target table.
 */
namespace DataProvider {
    internal class TableMapEvent : BinlogEvent {
        public long TableId;

        public int Flags;

        public string SchemaName;

        public string TableName;

        public int[] ColumnTypes;

        public int[] ColumnMetadata;

        public byte[] NullBitmap;

        public TableMapEvent() : base(19) {
        }
    }
}
