/*
 * Carries the fields of a table map event. CdcResultSet compares its DatabaseName and TableName
 * with the target table before reading any rows.
 */
using System;

namespace QueryEngine
{
	// A low-level MySQL binlog TABLE_MAP_EVENT.
	internal class TableMapEvent : BinlogEvent {
		// Fields.
		public byte[] RawPayload;
		public int TableId;
		public String DatabaseName;
		public String TableName;
		public int[] ColumnTypes;
		public int[] ColumnMetadata;
		public byte[] NullBitmap; 

		public TableMapEvent() : base(19 /* TABLE_MAP_EVENT */) {
		}
	}
}
