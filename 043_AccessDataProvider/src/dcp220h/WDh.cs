/*
 * Keeps a growable byte store in memory as an array of 4096-byte blocks in c, with N as the stored
 * length and X as the current position. The sequential calls ccA, cck, lW and ld go through the
 * positional Jd and JW and then advance X. JW and ly call EnsureCapacity before they touch any
 * block, ccz shrinks the store, and cXc resets it to the shared empty array K.
 */
using System;

namespace dcp220h {
    internal partial class WDh : WDJ {
        private static int BlockIndex(long position) {
            // For example, position 5000 falls in block 1.
            int index = (int)(position / 4096L);
            return index;
        }
        private static int BlockOffset(long position) {
            // For example, position 5000 sits at offset 904 in its block.
            int offset = (int)(position % 4096L);
            return offset;
        }
        private static int BlockCount(long size) {
            // Rounds up to whole blocks: a size of 4096 needs 1 block, 4097 needs 2, and 0 needs
            // none.
            int count = BlockIndex(size + 4096L - 1L);
            return count;
        }

        public override Wvf cXV() {
            Wvf result = flv;
            return result;
        }

        public override int ccA(WcU buffer) {
            int read = Jd(buffer, X);
            // The -1 end marker from Jd leaves X unchanged.
            if (read > 0) {
                X += read;
            }
            return read;
        }
        public override int Jd(WcU buffer, long position) {
            if (position >= N) {
                return -1;
            }
            // For example, with N at 5000, position 4000 and buffer.x() at 2000, count is 1000.
            // That is 96 bytes from block 0 at offset 4000, then 904 bytes from block 1.
            int count = (int)System.Math.Min((long)buffer.x(), N - position);
            int remaining = count;
            while (remaining > 0) {
                byte[] block = c[BlockIndex(position)];
                int offset = BlockOffset(position);
                int length = System.Math.Min(remaining, 4096 - offset);
                buffer.lm(block, offset, length);
                remaining -= length;
                position += length;
            }
            return count;
        }

        public override int cck(WcU buffer) {
            int written = this.JW(buffer, X);
            X += written;
            return written;
        }
        public override int JW(WcU buffer, long position) {
            int count = buffer.x();
            long end = position + count;
            // Allocating before the loop means every block the copy reaches exists, even when
            // position lies past N.
            this.EnsureCapacity(end);
            int remaining = count;
            while (remaining > 0) {
                byte[] block = c[BlockIndex(position)];
                int offset = BlockOffset(position);
                int length = System.Math.Min(remaining, 4096 - offset);
                buffer.lp(block, offset, length);
                remaining -= length;
                position += length;
            }
            // Writing inside the current length leaves N alone.
            if (end > N) {
                N = end;
            }
            return count;
        }
        public override long cXH() {
            long position = X;
            return position;
        }
        public override WDJ ccq(long position) {
            if (position < 0L) {
                throw new System.ArgumentException("negative position");
            }
            X = position;
            return this;
        }
        public override long cXs() {
            long size = N;
            return size;
        }
        public override WDJ ccz(long size) {
            if (size < 0L) {
                throw new System.ArgumentException("negative size");
            }

            // Growing the size does not extend N; only X is clamped below.
            if (size < N) {
                // Blocks wholly past the new size are dropped, and the last kept block has its
                // bytes beyond the size cleared.
                if (BlockOffset(size) > 0) {
                    // Without this clearing, a later write past these bytes would raise N over
                    // them and expose the old data, since EnsureCapacity does not reallocate a
                    // block that is kept.
                    System.Array.Clear(c[BlockIndex(size)], BlockOffset(size), 4096 - BlockOffset(size));
                }
                for (int index = BlockCount(size); index < BlockCount(N); index++) {
                    c[index] = null;
                }
                N = size;
            }
            X = System.Math.Min(size, X);
            return this;
        }
        public override void cVE(bool metaData) {
        }
        public override long ly(WDb source, long position, long count) {
            int blockIndex = BlockIndex(position);
            int offset = BlockOffset(position);
            long transferred = 0L;
            while (count > 0L) {
                // The call covers just the next byte, so one block more is allocated each time the
                // transfer crosses into it.
                this.EnsureCapacity(position + transferred + 1L);
                int length = (int)System.Math.Min(count, (long)(4096 - offset));
                WcU target = WcU.t(c[blockIndex], offset, length);
                do {
                    int read = source.ccA(target);
                    // A failed or empty read returns the count so far, and X is never moved here.
                    if (read <= 0) {
                        return transferred;
                    }
                    transferred += read;
                    count -= read;
                    // N tracks the furthest byte received, so a partial transfer still counts as
                    // stored.
                    N = System.Math.Max(N, position + transferred);
                } while (((WDg)target).h());
                blockIndex++;
                offset = 0;
            }
            return transferred;
        }
        protected override void cXc() {
            // K has length 0, so the next EnsureCapacity starts the array at 128 entries.
            c = K;
            N = X = 0L;
        }
        private void EnsureCapacity(long size) {
            if (size <= N) {
                return;
            }
            int needed = BlockCount(size);
            int existing = BlockCount(N);
            if (needed > c.Length) {
                // Capacity doubles from at least 128. For example, 300 needed blocks on an empty
                // array grow 128, 256, then 512.
                int capacity = System.Math.Max(c.Length, 128);
                while (capacity < needed) {
                    capacity <<= 1;
                }
                byte[][] grown = new byte[capacity][];
                bEo.u(c, 0, grown, 0, existing);
                c = grown;
            }
            // Blocks from the old end onward are allocated fresh, so they read as zeros.
            for (int index = existing; index < needed; index++) {
                c[index] = new byte[4096];
            }
        }

        public override long ld(WcU[] buffers, int offset, int length) {
            long total = 0L;
            for (int index = offset; index < offset + length; index++) {
                total += cck(buffers[index]);
            }
            return total;
        }
        public override long lW(WcU[] buffers, int offset, int length) {
            long total = 0L;
            for (int index = offset; index < offset + length; index++) {
                if (X >= N) {
                    // -1 comes back only when the position is already at the end before any byte
                    // is read.
                    return total > 0L ? total : -1L;
                }
                total += ccA(buffers[index]);
            }
            return total;
        }

        static WDh() {
            K = new byte[0][];
        }
    }
}
