namespace QueryEngine
{
	// A low-level MySQL binlog event base class.
	internal class BinlogEvent {
		// Fields
		public readonly int EventType;
		public int Timestamp;
		/// <summary>
		/// Position at which the following event starts in the log file.
		/// </summary>
		public int NextPosition;

		// Constructor.
		public BinlogEvent(int typeId) {
			this.EventType = typeId;
		}
	}
}
