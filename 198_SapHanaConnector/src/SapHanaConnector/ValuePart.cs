/*
 * Holds a byte array and three ints. ColumnReader uses the ints as a value's stream position, its
 * inline length and its full length.
 */
namespace SapHanaConnector {
    internal class ValuePart : PartBase {
        private byte[] data;
        private readonly int[] values = new int[3];
        public ValuePart() {
        }
        public void SetSecondValue(int value) {
            this.values[1] = value;
        }
        public void SetFirstValue(int value) {
            this.values[0] = value;
        }
        /// <summary>
        /// GetSecondValue reads the slot that SetFirstValue writes, and GetFirstValue reads the
        /// slot that SetSecondValue writes, so pair setters and getters by slot rather than by
        /// name.
        /// </summary>
        public int GetSecondValue() {
            return this.values[0];
        }
        public int GetFirstValue() {
            return this.values[1];
        }
        public void SetData(byte[] value) {
            data = value;
        }
        public byte[] GetData() {
            return data;
        }
        public void SetThirdValue(int value) {
            this.values[2] = value;
        }
        public int GetThirdValue() {
            return this.values[2];
        }
    }
}
