using System;

namespace QueryEngine
{
	// A low-level MySQL binlog QUERY_EVENT.
	internal class QueryEvent : BinlogEvent {
		// Fields.
		public int SlaveProxyId;
		public int ExecutionTime;
		public int ErrorCode;
		public String SchemaName;
		public String Query;

		public QueryEvent() : base(2 /* QUERY_EVENT */) {
		}
	}
}
