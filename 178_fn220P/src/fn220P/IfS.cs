/*
 * A reader over an in-memory byte array: position holds the index of the last consumed byte, so
 * every read starts at position + 1 and advances position by the number of bytes taken. kR saves
 * position as a mark and ku returns to it once.
 */
namespace fn220P {
    internal class IfS : IfA {
        public override void kR() {
            mark = position;
        }
        /// <summary>
        /// Goes back to the mark only if one is set, then clears the mark to -1, so a second call
        /// without a new kR leaves position unchanged.
        /// </summary>
        public override void ku() {
            if (mark > -1) {
                position = mark;
            }
            mark = -1;
        }
        /// <summary>
        /// Stores index - 1 so that the next read starts exactly at index.
        /// </summary>
        public override void Ni(int index) {
            position = index - 1;
        }
        public override int kp() {
            // With length 10 and position 3, bytes 4 to 9 remain, so the result is 6.
            int remaining = this.length - (position + 1);
            return remaining;
        }
        public override bool wl() {
            bool hasMore = position + 1 < this.length;
            return hasMore;
        }
        public override void Nl(int count) {
            position += count;
        }
        public override int wE() {
            // Position is incremented before the byte is read, so the byte returned is the one at
            // the new position.
            int value = 255 & data[position = position + 1];
            return value;
        }
        public override int hp(byte[] buffer, int offset, int count) {
            // Passes data from position + 1 and the target buffer to ktP.o, then advances position
            // by count and reports count as the number read.
            ktP.o(data, position + 1, buffer, offset, count);
            position += count;
            int read = count;
            return read;
        }
        private byte[] data;
        private int position;
        private int length;
        private int mark;
        private static byte[] Empty = new byte[0];
    }
}
