/*
 * Carries the next file name CdcResultSet switches to on rotation.
 */
namespace DataProvider {
    internal class RotateEvent : BinlogEvent {
        public long Position;

        public string NextFileName;

        public int ReservedFlags;

        public RotateEvent() : base(4) {
        }
    }
}
