/*
 * Fixed array of ValuePart entries. ColumnReader casts column id 64 values to this type.
 */
namespace SapHanaConnector {
    internal class PartCollection : PartBase {
        private readonly ValuePart[] parts;
        public PartCollection(ValuePart[] parts) {
            this.parts = parts;
        }
        public int Count() {
            return parts.Length;
        }
        public ValuePart GetPart(int index) {
            return parts[index];
        }
    }
}
