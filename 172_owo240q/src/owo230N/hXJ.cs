/*
 * Downloads every chunk listed under "chunknodes" in the state store and fills pages of a row
 * buffer. nC takes the connection and page size from the transfer and throws IT when "trunkinfo"
 * is missing. It then walks the chunks from chunkIndex, calling K through retryDownload for each.
 * vp copies, converts and appends each record to currentPage. pushPage hands that page to
 * rowBuffer.vt, opens the next one at the running rowIndex through pageFactory.S, and calls
 * this.a.gY. A chunk's partial last page is pushed before the next chunk starts, so no page mixes
 * rows from two chunks.
 */
using owo230N;
namespace owo230N {
    /// <summary>
    ///  The Snowflake data block download and parse implementation.
    /// </summary>
    internal class hXJ : hXe ,pp ,hXh {
        /// <summary>
        ///  Get the data block size.
        /// </summary>
        /// <return> The data block size.</return>
        public string pY() {
            string size = null;
            return size;
        }
        /// <summary>
        ///  Fetch data block by block.
        /// </summary>
        /// <param name="transfer"> The transfer used to request one block of data.
        ///  The content of result set should be added to cache.</param>
        public void nC(rlK transfer) {
            vj(transfer);
            connection = (Sw)transfer.sw("connection");
            pageSize = OK.Ax(transfer.sk("PageSize"), 5000);

            gCw stateStore = (gCw)this.a.sw("statestore");
            // Checked before anything else is taken from the store, so a missing entry stops nC
            // with no page opened.
            if(stateStore.ag("trunkinfo") == null) {
                throw new IT("CoreException", "The trunk page info is missing.");
            }

            rowBuffer = (hUd)stateStore.ag("rowbuffer");
            pageFactory = rowBuffer.i();
            // rowIndex restarts at 0 on every nC call while chunkIndex does not, so a second call
            // resumes after the last chunk handled, and skips the loop once all chunks are done.
            this.rowIndex = 0;
            this.currentPage = pageFactory.S(0, pageSize);

            hmp trunkpageinfo = (hmp)stateStore.ag("trunkinfo");
            this.columnInfo = trunkpageinfo.J();
            this.converters = trunkpageinfo.f();
            hmd chunklist = ((hmd)stateStore.ag("chunknodes")).f();
            logChunks(chunklist);

            while(this.chunkIndex < chunklist.m()) {
                long t1 = hrm.D();
                hmK chunk = chunklist.S(this.chunkIndex);
                string url = chunk.U;

                // Reset per chunk so the push and end logs report only the current chunk.
                this.extraTime = 0;
                this.pushedPages = 0;
                // Integer division plus one: 12000 rows at 5000 per page gives 2 + 1 = 3. The
                // value is used only in the push log.
                this.pageCount = chunk.q / pageSize + 1;

                double sizeKb = chunk.i / 1024;
                hhb message = new hhb();
                message.kE("[Download Begin] #").kE(this.chunkIndex).kE(" ").kE(sizeKb.ToString("#.00")).kE("(KB) ").kE(this.pageCount).kE("(pages) ").kE(chunk.q).kE("(rows)");
                if(this.g != null) {
                    this.g.r(5, Th.F.l("ChunkDownloader2"), message.ToString());
                }

                retryDownload(url, trunkpageinfo, this);

                // For 12000 rows at 5000 per page, vp pushes when rows 5001 and 10001 arrive, and
                // the remaining 2000 are pushed here.
                if(this.currentPage.O() > 0) {
                    pushPage();
                }

                message.B(0);

                long t2 = hrm.D();
                double seconds = (t2 - t1) / 1000.0;
                double speed = chunk.i / 1024 / seconds;
                message.kE("[Download End] #").kE(this.chunkIndex).kE(" ").kE(speed.ToString("#.00")).kE("(KB/S)").kE(" extra: ").kE(this.extraTime).kE("(ms)");
                if(this.g != null) {
                    this.g.r(5, Th.F.l("ChunkDownloader2"), message.ToString());
                }

                this.chunkIndex++;
            }

            if(this.currentPage.O() > 0) {
                pushPage();
            }
        }
        /// <summary>
        ///  Log the url and row count of each chunk.
        /// </summary>
        /// <param name="chunks"> The chunk list.</param>
        private void logChunks(hmd chunks) {
            // Lists every chunk at level 5 before any download starts, only when g is set.
            for(int index = 0; index < chunks.m(); index++) {
                hmK chunk = chunks.S(index);
                string message = "Query Chunk [" + chunk.U + "] - Row Count: " + chunk.q;
                if(this.g != null) {
                    this.g.r(5, Th.F.l("ChunkDownloader2"), message);
                }
            }
        }
        /// <summary>
        ///  Retry read logic.
        /// </summary>
        /// <param name="url"> The query source.</param>
        /// <param name="pageInfo"> Query page data structure.</param>
        /// <param name="handler"> Data function.</param>
        private void retryDownload(string url, hmp pageInfo, hXh handler) {
            // attempt is counted before each call, and a TU failure is rethrown once attempt
            // exceeds maxRetries. So maxRetries 2 allows three calls in total. Exceptions of other
            // types leave at once without a retry.
            int attempt = 0;
            int maxRetries = gqp.qv(connection);
            int delay = gqp.qg(connection);
            while(true) {
                try {
                    attempt++;
                    K(url, pageInfo, this);
                    break;
                } catch(TU ex) {
                    if(attempt > maxRetries) {
                        throw;
                    }

                    // A positive value from the failure replaces the delay and stays in force for
                    // later attempts.
                    if(ex.x() > 0) {
                        delay = ex.x();
                    }

                    if(this.g != null) {
                        this.g.r(1, Th.F.l("ChunkDownloader2"), ZS.K("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, OK.pz(ex) } ));
                    }

                    // Thread.Sleep takes milliseconds, so delay is used as a millisecond wait.
                    System.Threading.Thread.Sleep(delay);
                }
            }
        }
        /// <summary>
        ///  Save each record in result set.
        /// </summary>
        /// <param name="record"> One data record.</param>
        public void vp(hrp record) {
            long start = hrm.D();
            // Checked before the add, so a page that reached pageSize is pushed only when another
            // record arrives or when its chunk ends in nC.
            if(this.currentPage.O() >= pageSize) {
                pushPage();
            }

            // Copied because the caller can reuse the record object (hXN clears and refills one
            // row after each vp), and the record is cleared right after.
            hrp row = new hrp(record.O());
            for(int index = 0; index < record.O(); index++) {
                row.Add(record.l(index));
            }

            record.Clear();
            convertValues(row);
            this.currentPage.D(row);
            // Counts rows across all chunks of this call; pushPage uses it as the start of the
            // next page.
            this.rowIndex++;

            extraTime += (hrm.D() - start);
        }
        private void pushPage() {
            rowBuffer.vt(this.currentPage);
            // The new page starts at the running row count: after 5000 rows with pageSize 5000,
            // the second page starts at 5000.
            this.currentPage = pageFactory.S(this.rowIndex, pageSize);
            // Called once per pushed page, after the page is handed over and its successor opened.
            this.a.gY();

            this.pushedPages++;
            hhb message = new hhb();
            message.kE("[Download push] #").kE(this.chunkIndex).kE(" ").kE(this.pushedPages).kE("/").kE(this.pageCount).kE("(pages)");
            if(this.g != null) {
                this.g.r(5, Th.F.l("ChunkDownloader2"), message.ToString());
            }
        }
        private void convertValues(hrp row) {
            if(this.converters == null) {
                return;
            }

            System.Collections.IDictionaryEnumerator enumerator = this.converters.GetEnumerator();
            while(enumerator.MoveNext()) {
                int column = (int)enumerator.Key;
                hmq converter = (hmq)enumerator.Value;
                // Converter keys at or beyond the row's field count are skipped; the cast requires
                // that field to hold a string or null.
                if(column < row.O()) {
                    row.i(column, converter.P.ra((string)row.l(column), converter));
                }
            }
        }
        private hhN columnInfo;
        private hUd rowBuffer;
        private hUJ pageFactory;
        private hUN currentPage;
        private int rowIndex;
        private int pageSize;
        private Sw connection;
        /// <summary>
        /// Kept across nC calls; the chunk loop resumes from it and leaves it equal to the chunk
        /// count.
        /// </summary>
        private int chunkIndex = 0;
        private rVp<int, hmq> converters = null;
        private int pageCount = 0;
        private int pushedPages = 0;
        private long extraTime = 0;
    }
}
