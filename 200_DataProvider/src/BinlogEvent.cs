/*
 * Base record for a parsed binlog event: a fixed type code plus settable timestamp and log
 * position.
 */
namespace DataProvider {
    internal class BinlogEvent {
        public readonly int EventType;

        public int Timestamp;

        public int LogPosition;

        public BinlogEvent(int eventType) {
            EventType = eventType;
        }
    }
}
