/*
 * Abstract base for iterators that hand out Arrow row batches as ChG objects over a connection.
 * Subclasses implement it() to advance and iY(), and keep the current ChG in G so that F() can
 * return it again. The two protected T overloads inflate a compressed byte array through a CCC
 * reader over an hdA: one guesses the output size, the other checks an exact expected length.
 */
namespace fi240Q {
    internal abstract class ChC {
        protected internal sV Q;
        /// <summary>
        /// Reader over the current decoded batch bytes; it is left null here and set by subclasses.
        /// </summary>
        protected internal hAA n;
        protected internal ChG G;

        public abstract ChG it();

        public abstract void iY();

        /// <summary> Constructor for the RecordBatchIterator object </summary>
        /// <param name="connection"></param>
        public ChC(sV connection) {
            this.Q = connection;
        }

        /// <summary> Return the current data rows </summary>
        /// <returns></returns>
        public ChG F() {
            ChG rows = this.G;
            return rows;
        }

        protected internal byte[] T(byte[] compressed) {
            byte[] output = null;
            // Starts at four times the input length and doubles before the first allocation, so a
            // 100-byte input is first tried with an 800-byte buffer, then 1600, and so on.
            int capacity = compressed.Length << 2;
            CCC reader = null;
            bool done = false;
            do {
                capacity <<= 1;
                output = new byte[capacity];
                // Each attempt re-reads the whole input from the start with a fresh reader,
                // because the previous buffer was too small.
                reader = new CCC(new hdA(compressed));

                try {
                    int offset = 0;
                    int remaining = output.Length;
                    int read = 0;
                    while (remaining > 0 && (read = reader.WO(output, offset, remaining)) > -1) {
                        offset += read;
                        remaining = output.Length - offset;
                    }

                    // A pass is accepted when the data ended before the buffer filled, or when
                    // reader.D() reports true after an exact fill; otherwise the loop retries with
                    // double the capacity. The returned array is the whole buffer, so it can be
                    // longer than the inflated data, with zero bytes after it.
                    done = remaining > 0 || reader.D();
                } finally {
                    reader.GE();
                }
            } while (!done);

            byte[] result = output;
            return result;
        }

        protected internal byte[] T(byte[] compressed, int expectedLength) {
            bool invalid = expectedLength <= 0;
            if (!invalid) {
                byte[] output = new byte[expectedLength];
                CCC reader = new CCC(new hdA(compressed));

                try {
                    int offset = 0;
                    int remaining = output.Length;
                    int read = 0;
                    while (remaining > 0 && (read = reader.WO(output, offset, remaining)) > -1) {
                        offset += read;
                        remaining = output.Length - offset;
                    }

                    // Fewer bytes than expected is an error; input beyond expectedLength is never
                    // read.
                    bool complete = offset >= expectedLength;
                    if (!complete) {
                        throw new tW("RecordBatchIterator", "Expect " + expectedLength + " bytes of compressed data, but got " + offset);
                    }
                } finally {
                    reader.GE();
                }

                byte[] result = output;
                return result;
            }

            throw new tW("RecordBatchIterator", "Expected bytes number must be greater than 0");
        }
    }
}
