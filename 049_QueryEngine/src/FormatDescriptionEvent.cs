/*
 * Carries the fields of a binlog format description event, and its constructor sets the base event
 * type id to 15.
 */
using System;

namespace QueryEngine
{
	// A low-level MySQL binlog FORMAT_DESCRIPTION_EVENT.
	internal class FormatDescriptionEvent : BinlogEvent {
		// Fields.
		public int BinlogVersion;
		public String ServerVersion;
		public int CreateTimestamp;
		public int HeaderLength;
		public byte[] EventTypeLengths;

		public FormatDescriptionEvent() : base(15 /* FORMAT_DESCRIPTION_EVENT */) {
		}
	}
}
