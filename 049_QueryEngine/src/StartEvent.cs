using System;

namespace QueryEngine
{
	// A low-level MySQL binlog START_EVENT_V3.
	internal class StartEvent : BinlogEvent {
		// Fields.
		public int BinlogVersion;
		public String ServerVersion;
		public int CreateTimestamp;

		/// <summary>
		/// The number passed to the base is the binlog type code that identifies this event.
		/// </summary>
		public StartEvent() : base(1 /* START_EVENT_V3 */) {
		}
	}
}
