/*
 * Defines a record type that can be built three ways, each passing its arguments unchanged to a
 * RecordBase constructor.
 */
namespace ODataConnector {
    class FlexibleRecord : RecordBase {
        public FlexibleRecord() : base(0) { }
        public FlexibleRecord(int index, string value) : base(index, value) { }
        public FlexibleRecord(string value) : base(value) { }
    }
}
