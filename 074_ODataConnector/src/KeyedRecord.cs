/*
 * Defines a record type that can only be built from both an index and a value.
 */
namespace ODataConnector {
    class KeyedRecord : RecordBase {
        public KeyedRecord(int index, string value) : base(index, value) { }
    }
}
