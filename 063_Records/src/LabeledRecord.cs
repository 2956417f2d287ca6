/*
 * Sealed KeyedRecord subtype whose constructor forwards its key and label unchanged to the base.
 */
namespace Records {
    internal sealed class LabeledRecord : KeyedRecord {
        public LabeledRecord(int key, string label) : 
                base(key, label) {
        }
    }
}
