/*
 * Implements IPacketReader by forwarding each call to a RawStream field.
 */
namespace Archiving {
    internal class StreamAdapter : IPacketReader {
        private RawStream stream;
        public override void Flush() {
            this.stream.V();
        }
        public override void Close() {
            this.stream.n();
        }
        public override void SetPosition(int offset) {
            this.stream.k(offset);
        }
        public override int ReadByte() {
            int origPos = this.stream.d();
            return origPos;
        }
        /// <summary>
        /// True only when d returns a positive value; ReadByte returns that same d value unchanged.
        /// </summary>
        public override bool HasData() {
            bool hasMore = this.stream.d() > 0;
            return hasMore;
        }
        /// <summary>
        /// Allocates a scratch array as large as the count and passes both to the stream's l
        /// method. A negative count throws OverflowException.
        /// </summary>
        public override void Discard(int ignore) {
            byte[] temp = new byte[ignore];
            this.stream.l(temp, ignore);
        }
        public override int ReadBytes(byte[] buf, int pos, int length) {
            int num = this.stream.n(buf, pos, length);
            return num;
        }
    }
}
