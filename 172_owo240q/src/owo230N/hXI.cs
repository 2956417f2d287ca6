/*
 * Downloads one result chunk and splits its records into pages. nC reads the chunk counters and
 * page size from this.a and takes column info, converters and the page buffer from the
 * "statestore" entry. It then calls K with this object and logs the time taken. Each record
 * reaching vp is copied, converted and appended to currentPage. A full page goes to chunkBuffer.Ls
 * under pageIndex plus pageOffset, and nC hands over the last page once K returns.
 */
using owo230N;
namespace owo230N {
    /// <summary>
    ///  The Snowflake data block download and parse implementation.
    /// </summary>
    internal class hXI : hXe ,pp ,hXh {
        /// <summary>
        ///  Get data block size.
        /// </summary>
        /// <return> Data block size.</return>
        public string pY() {
            // No size is computed; the result is always null.
            string size = null;
            return size;
        }
        /// <summary>
        ///  Fetch data block by block.
        /// </summary>
        /// <param name="transfer"> The transfer object request one block of data.
        ///  The content of result set should be added to cache.</param>
        public void nC(rlK transfer) {
            vj(transfer);

            string url = this.a.sk("chunkurl");

            this.rowCount = OK.Ax(this.a.sk("rowcount"), 0);
            this.chunkSize = OK.Ax(this.a.sk("chunksize"), 0);
            this.chunkIndex = OK.Ax(this.a.sk("chunkindex"), 0);
            this.pageIndex = OK.Ax(this.a.sk("pageindex"), 0);
            this.pageSize = OK.Ax(this.a.sk("PageSize"), 5000);

            hhb message = new hhb();
            message.kE("[Download Begin] #").kE(this.chunkIndex).kE(" ").
                kE(" Total Rows [").kE(this.rowCount).kE("], start page index [").kE(this.pageIndex).kE("].");

            if(this.g != null) {
                this.g.r(2, Th.F.l("ChunkDownloader3"), message.ToString());
            }

            gCw stateStore = (gCw)this.a.sw("statestore");
            hmp trunkInfo = (hmp)stateStore.ag("trunkinfo");
            // Without a "trunkinfo" entry, columnInfo and converters keep their previous values
            // (null on a first call), and convertValues then leaves rows as they are.
            if(trunkInfo != null) {
                columnInfo = trunkInfo.J();
                converters = trunkInfo.f();
            }

            // Cast without a null check, yet both vp and nC call Ls on it.
            chunkBuffer = (gNN)stateStore.ag("chunkbuffer");
            this.currentPage = new gCg<heX>(this.pageSize);
            long start, end;
            start = hrm.D();
            K(url, trunkInfo, this);
            end = hrm.D();

            // The last page is handed over even if it is empty. With pageIndex 3 and two pages
            // already flushed by vp under keys 3 and 4, pageOffset is 2, so this page goes under
            // key 5.
            this.chunkBuffer.Ls(this.pageIndex+this.pageOffset, this.currentPage);
            message = new hhb();
            // chunkSize / 1024 is integer division, so a chunkSize of 3000 gives 2 before dividing
            // by seconds.
            double seconds = (end - start) / 1000.0;
            message.kE("[Download End] #").kE(this.chunkIndex).kE(" ").kE((this.chunkSize / 1024 / seconds).ToString("#.00")).kE("(KB/S)").kE(" extra: ").kE(this.extraTime).kE("(ms)");
            if(this.g != null) {
                this.g.r(2, Th.F.l("ChunkDownloader3"), message.ToString());
            }
        }
        /// <summary>
        ///  Receive one record in result set.
        /// </summary>
        /// <param name="record"> One data record in result set.</param>
        public void vp(hrp record) {
            // Checked before the add, so a full page is handed over only when one more record
            // arrives; the last page is left for nC.
            if(this.currentPage.Ms() >= pageSize) {
                chunkBuffer.Ls(this.pageIndex+this.pageOffset, this.currentPage);
                this.currentPage = new gCg<heX>();
                this.pageOffset++;
            }

            long start = hrm.D();

            // Callers can reuse the record object (hXN clears and refills one row after each vp),
            // so values are copied into a fresh row before the record is cleared.
            hrp row = new hrp(record.O());
            for(int index = 0; index < record.O(); index++) {
                row.Add(record.l(index));
            }

            record.Clear();
            convertValues(row);
            heA result = new heA(false, columnInfo, row, null);
            rZI wrapper = new rZI(null, result);
            this.currentPage.Add(new heU(wrapper));

            // Time spent inside vp, reported as "extra" in the end log.
            extraTime += hrm.D() - start;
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
        private int rowCount;
        private int pageOffset;
        private int chunkSize;
        private int chunkIndex;
        private int pageIndex;
        private int pageSize;
        private hhN columnInfo;
        private gNN chunkBuffer;
        private gCg<heX> currentPage;
        private long extraTime = 0;
        private rVp<int, hmq> converters = null;
    }

    internal sealed class hXT {

    }

    internal sealed class hXO {
        private string value;

        public hXO(string value) {
            this.value = value;
        }

        public string W() {
            string result = this.value;
            return result;
        }
    }
}
