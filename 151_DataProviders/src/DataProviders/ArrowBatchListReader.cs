/*
 * Serves Arrow record batches from an in-memory list of serialized batches, one decoded batch per
 * NextBatch call. Each list entry is wrapped in a MessageReader held in the base class's
 * currentBuffer, LZ4-decompressed first when lossless type mapping is on. Messages are read from
 * that buffer until it gives no batch; then the next entry is loaded and NextBatch calls itself
 * again.
 */
namespace DataProviders {
    internal sealed class ArrowBatchListReader : ArrowBatchReader {
        private ItemList<TSparkArrowBatch> batches;
        private int batchIndex;
        private NamedFieldList fields;
        private bool useLosslessTypeMapping;

        public ArrowBatchListReader(DatabaseContext props, ItemList<TSparkArrowBatch> arrowBatches, NamedFieldList fieldsMeta, bool useLosslessTypeMapping) : base(props) {
            this.batches = arrowBatches;
            this.fields = fieldsMeta;
            // Starts before the first entry, so the first load increments the index to 0.
            this.batchIndex = -1;
            this.useLosslessTypeMapping = useLosslessTypeMapping;
        }

        public override RowCursor NextBatch() {
            RecordBatchBuilder _d;
            if (base.currentBuffer != null && base.currentBuffer.HasMoreData()) {
                _d = this.ReadBatch(base.currentBuffer, this.fields);
                if (_d != null) {
                    currentBatch = new RowCursor(_d);
                    return currentBatch;
                }
            }

            // When the buffer gives no batch and every entry has been loaded, null signals the
            // end. With three entries, indexes 0, 1 and 2 are loaded, and then 2 < 2 fails.
            if (this.batchIndex < this.batches.CountItems() - 1) {
                ++this.batchIndex;
                byte[] arrowData = this.batches.GetItemAt(this.batchIndex).GetBatch();
                if (this.useLosslessTypeMapping) {
                    byte[] decompressBytes = DecompressAll(arrowData);
                    base.currentBuffer = new MessageReader(decompressBytes, 0, decompressBytes.Length);
                } else {
                    base.currentBuffer = new MessageReader(arrowData, 0, arrowData.Length);
                }

                return this.NextBatch();
            }

            return null;
        }

        public override void ReleaseResources() {
        }

        private RecordBatchBuilder ReadBatch(MessageReader reader, NamedFieldList fieldList) {
            MessageInfo info = reader.ReadMessage();
            if (info != null) {
                MessageTable message = info.GetMessage();
                // Only a message whose header type is 3 yields a batch. Any other message, or no
                // message, returns null, which NextBatch treats as an exhausted buffer.
                if (message != null && message.GetHeaderType() == 3) {
                    RecordBatchBuilder _d = reader.BuildDictionaryBatch(message, info.GetBodyOffset(), info.GetBodyLengthValue(), fieldList);
                    return _d;
                }
            }

            return null;
        }
    }
}
