/*
 * Reads Arrow record batches from files behind download links. The first call downloads the first
 * link synchronously. When there are more links, it also starts a ParallelChunkDownloader that
 * fills an ArrowBatchPrefetcher with the rest, and later calls take those files from the
 * prefetcher in turn. Each file's bytes, LZ4-decompressed when lossless mapping is on, become
 * currentBuffer, and record batches are read from it until it gives none.
 */
namespace DataProviders {
    internal sealed class LinkBatchReader : ArrowBatchReader {
        private ArrowResultSet resultSet;
        private ItemList<TSparkArrowResultLink> resultLinks;
        private int linkIndex;
        private HttpRequestWrapper request;
        /// <summary>
        /// Schema from the first schema message seen; schemas in later files are skipped, and their
        /// batches are built against this one.
        /// </summary>
        private SchemaTable arrowSchema;
        private ParallelChunkDownloader downloader;
        private ArrowBatchPrefetcher prefetcher;
        private bool useLosslessTypeMapping;


        public LinkBatchReader(ArrowResultSet outer, DatabaseContext props, ItemList<TSparkArrowResultLink> arrowDownloadLocation, HttpRequestWrapper downloadCallback, bool useLosslessTypeMapping) : base(props) {
            this.resultSet = outer;
            this.resultLinks = arrowDownloadLocation;
            this.linkIndex = -1;
            this.request = downloadCallback;
            this.useLosslessTypeMapping = useLosslessTypeMapping;
        }

        public override RowCursor NextBatch() {
            RecordBatchBuilder batch;
            TSparkArrowResultLink link;
            if (base.currentBuffer != null && base.currentBuffer.HasMoreData()) {
                batch = ReadBatch(base.currentBuffer);
                if (batch != null) {
                    currentBatch = new RowCursor(batch);
                    return currentBatch;
                }
            }

            // linkIndex -1 marks the first call. After it, the index only counts files taken from
            // the prefetcher.
            if (this.linkIndex == -1) {
                ++this.linkIndex;
                link = this.resultLinks.GetItemAt(this.linkIndex);
                this.request.SetUrl(link.GetFileLink());
                HttpDownloader httpDownloader = new HttpDownloader(request);
                ConfigHelper executor = new ConfigHelper(this.resultSet.context, httpDownloader);
                // The download runs through ConfigHelper, and its bytes are read from
                // httpDownloader after Execute returns.
                executor.Execute();
                byte[] arrowData = httpDownloader.GetData();
                this.resultSet.LogMessage(2, "ArrowLink", "Arrow data is downloaded, index: -1");

                if (useLosslessTypeMapping) {
                    // The link does not carry the decompressed size, so growing-buffer
                    // decompression is used.
                    byte[] decompressBytes = DecompressAll(arrowData);
                    base.currentBuffer = new MessageReader(decompressBytes, 0, decompressBytes.Length);
                } else {
                    base.currentBuffer = new MessageReader(arrowData, 0, arrowData.Length);
                }

                // With a single link there is no prefetcher, so once its file is exhausted
                // NextBatch returns null.
                if (this.resultLinks.CountItems() > 1) {
                    ArrowBatchDescriptor[] descriptors = new ArrowBatchDescriptor[this.resultLinks.CountItems() - 1];

                    for (int i = 0; i < descriptors.Length; ++i) {
                        // Descriptors cover links from the second onward, numbered from 0. Three
                        // links give two descriptors: descriptor 0 for link 1 and descriptor 1 for
                        // link 2.
                        TSparkArrowResultLink nextLink = this.resultLinks.GetItemAt(i + 1);
                        int counts = (int)nextLink.GetRowCount();
                        string url = nextLink.GetFileLink();
                        long start_rowOffset = nextLink.GetStartRowOffset();
                        long the_file_bytes = nextLink.GetBytesNum();
                        descriptors[i] = new ArrowBatchDescriptor(i, counts, (int)start_rowOffset, url, the_file_bytes);
                    }

                    this.prefetcher = new ArrowBatchPrefetcher(this.resultSet, descriptors);
                    this.downloader = new ParallelChunkDownloader(this.prefetcher, base.context);
                    this.downloader.Start(descriptors);
                }

                // The recursive call reads the first batch from the buffer just loaded. If the
                // buffer holds none, it moves on to the prefetched files.
                return this.NextBatch();
            } else {
                ++this.linkIndex;
                if (this.prefetcher != null) {
                    // Blocks until the next prefetched file is ready. Null means all downloads are
                    // done and ends the results.
                    byte[] batchData = this.WaitNextBatch();
                    if (batchData != null) {

                        if (useLosslessTypeMapping) {
                            link = this.resultLinks.GetItemAt(this.linkIndex);
                            byte[] decompressBytes = DecompressAll(batchData);
                            base.currentBuffer = new MessageReader(decompressBytes, 0, decompressBytes.Length);
                        } else {
                            base.currentBuffer = new MessageReader(batchData, 0, batchData.Length);
                        }

                        return this.NextBatch();
                    }
                }
            }
            return null;
        }

        private byte[] WaitNextBatch() {
            // One-element array, so TakeNextBatch can report back that no more batches will come.
            bool[] finished = new bool[1];
            while (true) {
                byte[] data = this.prefetcher.TakeNextBatch(finished);
                if (data != null) {
                    return data;
                }

                if (finished[0]) {
                    break;
                } else {
                    // Nothing is ready yet and downloads are still running, so this waits for the
                    // downloader before asking again.
                    this.downloader.WaitAll();
                }
            }

            return null;
        }

        public override void ReleaseResources() {
            // Only a reader that started parallel downloads has anything to stop.
            if (this.downloader != null) {
                this.downloader.Shutdown();
            }
        }

        private RecordBatchBuilder ReadBatch(MessageReader reader) {
            MessageInfo info = reader.ReadMessage();
            MessageTable message = null;
            if (info != null) {
                message = info.GetMessage();
                // A leading schema message, header type 1, is consumed and the next message read.
                // A file may therefore start with a schema or go straight to a batch.
                if (message != null && message.GetHeaderType() == 1) {
                    if (this.arrowSchema == null) {
                        this.arrowSchema = reader.ReadSchema(message);
                    }
                    info = reader.ReadMessage();
                }
            }

            if (info != null) {
                message = info.GetMessage();
                // Header type 3 builds a record batch with the cached schema. Any other message,
                // or the end of the data, gives null, which NextBatch treats as an empty buffer.
                if (message != null && message.GetHeaderType() == 3) {
                    RecordBatchBuilder batch = reader.BuildRecordBatch(message, info.GetBodyOffset(), info.GetBodyLengthValue(), arrowSchema);
                    return batch;
                }
            }

            return null;
        }
    }
}
