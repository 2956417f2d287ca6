using System;

namespace QueryEngine
{
	// A low-level MySQL binlog ROTATE_EVENT.
	internal class RotateEvent : BinlogEvent {
		// Fields.
		public long Position;
		public String NextFileName;
		public int Flags;

		/// <summary>
		/// Position and NextFileName say where reading continues after the current log file ends.
		/// </summary>
		public RotateEvent() : base(4 /* ROTATE_EVENT */) {
		}
	}
}
