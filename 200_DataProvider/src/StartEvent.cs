/*
 * Start event with type code 1, holding versions and a creation timestamp.
 */
namespace DataProvider {
    internal class StartEvent : BinlogEvent {
        public int BinlogVersion;

        public string ServerVersion;

        public int CreateTimestamp;

        public StartEvent() : base(1) {
        }
    }
}
