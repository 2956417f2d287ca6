/*
 * Walks a list of TSparkArrowBatch blobs in order. Each blob is inflated first when compressed is
 * set, then wrapped in an hAA reader from which Arrow messages are read one at a time. Each it()
 * call wraps the next record batch in a ChG and moves on to the next blob whenever the current
 * reader yields nothing more; null means every blob is used up.
 */
namespace fi240Q {
    internal sealed class ChI : ChC {
        private OGI<TSparkArrowBatch> batches;
        private int batchIndex;
        private hAL allocator;
        private bool compressed;

        /// <summary> Constructor for the IncrementalBatchIterator object </summary>
        /// <param name="connection"></param>
        /// <param name="batches"></param>
        /// <param name="allocator"></param>
        /// <param name="compressed"></param>
        public ChI(sV connection, OGI<TSparkArrowBatch> batches, hAL allocator, bool compressed) : base(connection) {
            this.batches = batches;
            this.allocator = allocator;
            // -1 so that the first it() call loads blob 0.
            this.batchIndex = -1;
            this.compressed = compressed;
        }

        public override ChG it() {
            heI batch;
            byte[] raw, decompressed;
            ChG rows;
            // Reads from the current reader only while it exists and Kq() is true.
            bool noReader = base.n == null || !base.n.Kq();
            if (!noReader) {
                batch = this.ReadNextBatch(base.n, this.allocator);
                bool noBatch = batch == null;
                if (!noBatch) {
                    this.G = new ChG(batch);
                    rows = this.G;
                    return rows;
                }
            }

            bool atEnd = this.batchIndex >= this.batches.fU() - 1;
            if (!atEnd) {
                this.batchIndex++;
                raw = this.batches.US(this.batchIndex).o();
                bool plain = !this.compressed;
                if (!plain) {
                    // No expected size is known here, so the growing T overload is used.
                    decompressed = this.T(raw);
                    base.n = new hAA(decompressed, 0, decompressed.Length);
                } else {
                    base.n = new hAA(raw, 0, raw.Length);
                }

                // Recurses to read from the new reader; a blob that yields no record batch makes
                // it move on to the next blob.
                rows = this.it();
            } else {
                rows = null;
            }

            return rows;
        }

        public override void iY() {
        }

        /// <summary>
        /// Returns a batch only for a message whose header type j() is 3. Any other message, or
        /// none at all, gives null, and it() then moves to the next blob.
        /// </summary>
        private heI ReadNextBatch(hAA reader, hAL allocator) {
            heC message = reader.KJ();
            bool noMessage = message == null;
            if (!noMessage) {
                heh header = message.n();
                bool notRecordBatch = header == null || !(header.j() == 3);
                if (!notRecordBatch) {
                    return reader.o(header, message.B(), message.F(), allocator);
                }
            }

            return null;
        }
    }
}
