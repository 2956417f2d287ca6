/*
 * Exposes a bounded window of another TWm: the constructor positions the source with iz, then
 * reads pass through one byte at a time until maxLength bytes are used, where -1 means no limit.
 */
using System.IO;

namespace reo220Q {
    internal sealed class TRI : TWm {

        private TWm source;
        private long remaining;
        private IOException pendingError = null;
        private bool closeSource = true;

        internal TRI(TWm inputStream, long offsetToStartPoint, long maxLength, bool important) {
            source = inputStream;
            // A failed or short positioning is stored instead of thrown, so construction still
            // succeeds and the error is raised on the first Wt or ES call.
            try {
                if (inputStream.iz(offsetToStartPoint) != offsetToStartPoint) //seek to start of the part
                    pendingError = new IOException();
            }
            catch (IOException e) {
                pendingError = e;
            }
            remaining = maxLength;
            closeSource = important;
        }

        public override int ES(byte[] bufferArg, int offset, int byteCount) {
            // Keeps writes inside the buffer; for example, length 10, offset 8 and count 5 becomes
            // count 2.
            if (offset + byteCount > bufferArg.Length)
                byteCount = bufferArg.Length - offset;
            var count = 0;
            while (count < byteCount) {
                int c = Wt();
                if (c == -1) break;
                bufferArg[offset++] = (byte)c;
                count++;
            }
            return count;
        }

        public override int Wt() {
            if (pendingError != null) throw pendingError;

            if (remaining == -1L) //length -1 -> unlimited -> we do not decrement
            return source.Wt();
            if (remaining > 0) {
                remaining--;
                return source.Wt();
            }
            return -1;

        }

        public override void WY() {
            // With important false, the source stays open for its owner.
            if (closeSource)
            source.WY();
        }

    }
}
