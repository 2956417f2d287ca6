/*
 * Write-side byte buffer over a fixed array. It tracks a cursor and the highest written length
 * separately, so earlier bytes can be overwritten without shortening the packet. Dispose hands the
 * buffer back to the connection set with SetOwner, so SetOwner must be called before disposal.
 */
namespace SapHanaConnector {
    internal sealed class PacketBuffer : PacketBase, System.IDisposable {
        private byte[] buffer;
        private int position;
        private int length;
        private HanaConnection2 owner;
        public PacketBuffer(byte[] buffer) {
            this.buffer = buffer;
            try {
                Reset();
            } catch (System.IO.IOException) {
            }
        }
        public int GetPosition() {
            return position;
        }
        public void SetPosition(int value) {
            // Only positions within the written length are allowed. With length 20, SetPosition(5)
            // followed by a 3-byte write leaves position 8 and length 20.
            if (value < 0 || value > this.length) {
                throw new System.IO.IOException("Position " + value + " is invalid for packet (max " + this.length + ")");
            }
            position = value;
        }
        public void MoveToEnd() {
            position = this.length;
        }
        public void SetOwner(HanaConnection2 connection) {
            owner = connection;
        }
        public override void Write(byte[] data, int offset, int count) {
            BufferHelper.G(data, offset, buffer, position, count);
            position += count;
            this.length = System.Math.Max(position, this.length);
        }
        public override int GetLength() {
            return this.length;
        }
        public override byte[] GetBuffer() {
            return buffer;
        }
        public override void Reset() {
            position = 0;
            this.length = position;
        }
        public int GetRemaining() {
            // Free capacity after the highest written byte, whatever the position.
            return buffer.Length - this.length;
        }
        public void Dispose() {
            owner.ReturnBuffer(this);
        }
    }
}
