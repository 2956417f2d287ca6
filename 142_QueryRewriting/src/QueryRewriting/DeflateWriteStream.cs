/*
 * Adapts a DeflateCore to OutputStream: every write is passed to the core's D method with a false
 * flag, and Close makes one last call flagged true before calling rn on the core, but only if the
 * stream was built with release set.
 */
using System;

namespace QueryRewriting {
    internal sealed class DeflateWriteStream : OutputStream {
        private DeflateCore core;
        private bool releaseCore = false;
        public DeflateWriteStream(DeflateCore deflateCore, bool release) {
            core = deflateCore;
            releaseCore = release;
        }
        /// <summary>
        /// The int is cut to its low eight bits, so 0x1FF is written as 0xFF.
        /// </summary>
        public override void WriteByte(int value) {
            DeflateWriteStream stream = this;
            byte[] b = new byte[1];
            b[0] = (byte)value;
            stream.Write(b, 0, 1);
        }
        public override void Write(byte[] buffer, int offset, int count) {
            core.D(buffer, offset, count, false);
        }
        public override void Close() {
            try {
                try {
                    core.D(StringUtil.E, 0, 0, true);
                } catch (Exception b) {
                    throw new InteropException(b);
                }
            } finally {
                // With release false, rn is skipped and the caller keeps using the core.
                bool keep = !releaseCore;
                if (!keep) {
                    core.rn();
                }
            }
        }
    }
}
