/*
 * Keeps a sliding window over a stream in buffer E for match finding. The call order is XU to size
 * E, K to attach the stream, then A to reset and fill. Positions are relative: S is where the
 * window starts in E, D is the current position, and J is how far reading has got past S. W
 * advances one byte and, past posLimit, compacts E with G and refills it with O.
 */
namespace owo230N {
    internal class LzInWindow {
        System.IO.Stream stream;
        uint posLimit;
        bool streamEndReached = false;
        uint safePosition;
        public uint S;
        public uint F;
        public uint D;
        uint keepSizeBefore;
        uint keepSizeAfter;
        public uint J;
        /// <summary>
        /// Moves the bytes still needed to the front of E: from keepSizeBefore bytes behind D (one
        /// more when that offset is nonzero) up to J. S may wrap as a uint, but the sums S + D and
        /// S + J stay correct modulo 2^32.
        /// </summary>
        public void G() {
            uint offset = S + D - keepSizeBefore;

            if (offset != 0) {
                offset--;
            }

            uint count = S + J - offset;

            {
                for (uint h = 0; h < count; h++) {
                    E[h] = E[offset + h];
                }
            }

            S -= offset;
        }

        public virtual void O() {
            {
                while (true) {
                    if (streamEndReached) {
                        break;
                    }

                    {
                        // Free space at the tail of E is F minus S minus J.
                        int size = 0 - (int)S + (int)F - (int)J;

                        if (size == 0) {
                            break;
                        }

                        int read = stream.Read(E, (int)(S + J), size);

                        // At stream end every read byte becomes usable, but posLimit is capped so
                        // that S + posLimit never passes safePosition.
                        if (read == 0) {
                            this.posLimit = this.J;

                            uint end = this.S + this.posLimit;

                            if (end > safePosition) {
                                this.posLimit = safePosition - this.S;
                            }

                            this.streamEndReached = true;

                            break;
                        }

                        this.J += (uint)read;

                        // Once enough is buffered, posLimit stays keepSizeAfter bytes short of J
                        // to keep lookahead.
                        if (this.J >= (D + keepSizeAfter)) {
                            this.posLimit = this.J - this.keepSizeAfter;
                        }
                    }
                }
            }

        }

        void Free() {
            E = null;
        }

        /// <summary>
        /// Reallocates E only when it is absent or its size changes. For example, 4096 before, 273
        /// after and 256 reserve give F = 4625 and safePosition = 4352.
        /// </summary>
        public void XU(uint keepBefore, uint keepAfter, uint reserve) {
            keepSizeBefore = keepBefore;
            keepSizeAfter = keepAfter;
            uint blockSize = keepBefore + keepAfter + reserve;

            if (E == null || F != blockSize) {
                Free();
                F = blockSize;
                E = new byte[F];
            }

            safePosition = F - keepAfter;
        }

        public void K(System.IO.Stream input) {
            stream = input;
        }

        public void c() {
            stream = null;
        }

        public void A() {
            S = 0;
            D = 0;
            J = 0;
            streamEndReached = false;
            O();
        }

        public void W() {
            D++;

            if (D > posLimit) {
                uint end = S + D;

                if (end > safePosition) {
                    G();
                }

                O();
            }
        }

        public byte O(int index) {
            return this.E[S + D + (uint)index];
        }

        /// <summary>
        /// Counts bytes from D + index that equal those distance + 1 bytes earlier, up to limit.
        /// After stream end, limit is cut to the bytes actually read.
        /// </summary>
        public uint XL(int index, uint distance, uint limit) {
            if (streamEndReached) {
                if ((D + index + limit) > J) {
                    limit = (uint)(J - (D + index));
                }
            }

            distance++;
            uint start = S + D + (uint)index;
            uint length = 0;

            {
                while ((length < limit) && (E[start + length] == E[start + length - distance])) {
                    length++;
                }
            }

            return length;
        }

        public uint Q() {
            return J - D;
        }

        /// <summary>
        /// S grows by offset while D, J and posLimit shrink by it, so S + D and S + J are
        /// unchanged.
        /// </summary>
        public void B(int offset) {
            this.S += (uint)offset;
            this.posLimit -= (uint)offset;
            this.D -= (uint)offset;
            this.J -= (uint)offset;
        }

        public byte[] E = null;
    }
}
