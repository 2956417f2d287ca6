/*
 * Base for readers that hand out Arrow record batches as RowCursor objects. Subclasses fill
 * currentBuffer and currentBatch in NextBatch, and callers read the latest batch back through
 * GetCurrentBatch. Two helpers undo LZ4 frame compression into byte arrays: one grows its buffer
 * until the whole frame fits, and the other fills a buffer of a size the caller already knows.
 */
namespace DataProviders {
    internal abstract class ArrowBatchReader {
        protected internal DatabaseContext context;
        protected internal MessageReader currentBuffer;
        protected internal RowCursor currentBatch;

        public ArrowBatchReader(DatabaseContext props) {
            this.context = props;
        }

        public abstract RowCursor NextBatch();

        public RowCursor GetCurrentBatch() {
            return this.currentBatch;
        }

        public abstract void ReleaseResources();

        protected internal byte[] DecompressAll(byte[] compressedBytes) {
            byte[] decompressedAllBytes = null;
            // The size is doubled before the first allocation, so the first buffer is eight times
            // the input. For example, 100 compressed bytes give 800, then 1600 on a retry.
            int size = compressedBytes.Length << 2;

            Lz4FrameInputStream stream = null;
            bool complete = false;
            do {
                size <<= 1;
                decompressedAllBytes = new byte[size];
                stream = new Lz4FrameInputStream(new MemoryResponse(compressedBytes));

                try {
                    int decompressedAllLen = 0;
                    int free = decompressedAllBytes.Length;
                    int decompressedLen;

                    while (free > 0 && (decompressedLen = stream.Read(decompressedAllBytes, decompressedAllLen, free)) > -1) {
                        decompressedAllLen += decompressedLen;
                        free = decompressedAllBytes.Length - decompressedAllLen;
                    }
                    // Done when the stream ended before the buffer filled, or when the frame ended
                    // exactly at the buffer's end. Otherwise the stream is reopened from the start
                    // with a buffer twice as large.
                    complete = free > 0 || stream.IsFrameEnded();
                } finally {
                    stream.Close();
                }
            } while (!complete);

            byte[] decompressAll = decompressedAllBytes;
            return decompressAll;
        }


        protected internal byte[] DecompressSized(byte[] compressedBytes, int bytesNum) {
            if (bytesNum <= 0) {
                throw new NotSupportedException2("RecordBatchIterator", "Expected bytes number must be greater than 0");
            }

            byte[] decompressBytes = new byte[bytesNum];
            Lz4FrameInputStream stream = new Lz4FrameInputStream(new MemoryResponse(compressedBytes));

            try {
                int decompressedLen = 0;
                int free = decompressBytes.Length;

                int n;
                while (free > 0 && (n = stream.Read(decompressBytes, decompressedLen, free)) > -1) {
                    decompressedLen += n;
                    free = decompressBytes.Length - decompressedLen;
                }

                // A frame shorter than bytesNum ends the read early, and the shortfall is raised
                // as an error instead of returning a partly filled array.
                if (decompressedLen < bytesNum) {
                    throw new NotSupportedException2("RecordBatchIterator", "Expect " + bytesNum + " bytes of compressed data, but got " + decompressedLen);
                }
            } finally {
                stream.Close();
            }

            return decompressBytes;
        }
    }
}
