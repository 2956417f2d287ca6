/*
 * Reads table rows one page at a time. When aEk.FU holds for "rows@next", the call only sets the
 * page provider's size and start row and fetches nothing. Otherwise the token is decoded into a
 * start row, the end row is cut to the sheet's used rows, and that block is requested as a range.
 * Hs emits each row and passes the next token once b rows have arrived.
 */
namespace fx220U
{
    internal class Djf : Djy, aii, azk
    {
        private sCC pageProvider;
        private string nextPage;
        private int columnOffset;

        public void Hu(Cwv context)
        {
            this.w(context);
            sQQ firstColumn = fvx.S(0);
            this.pageProvider = (sCC)fvt.Gr("PageProvider");
            this.nextPage = fvs.Gb("rows@next");
            // b is capped at 20000, which also covers -1, and then at fvu.K().n() when that is
            // positive. Example: PageSize 50000 with fvu.K().n() of 500 gives 500.
            this.b = fvw.@do("PageSize", 20000);
            bool check = this.b != -1 && this.b <= 20000;

            if (!check) {
                this.b = 20000;
            }
            check = fvu.K().n() <= 0;

            if (!check) {
                this.b = System.Math.Min(this.b, fvu.K().n());
            }
            check = !aEk.FU(this.nextPage);

            if (!check) {
                this.startRow = this.fwc;
                ((sCz)(object)this.pageProvider).I(this.b);
                ((sCz)(object)this.pageProvider).J(this.startRow);
                h(fvs, fvv);
                this.pageProvider.rv("foo");
            } else {
                int[] position = new int[1];
                this.startRow = sCz.T(this.nextPage, position);
                // The block starts no earlier than fvu.K().J() and ends at startRow + b, cut to
                // the used row count. An empty block returns before any request. Example: startRow
                // 1, b 20000 and 350 used rows give rows 1 to 350.
                int firstRow = System.Math.Max(this.startRow, fvu.K().J());
                int lastRow = this.startRow + this.b;
                x();
                string worksheetsUrl = O((string)null) + "/items/" + fvz + "/workbook/worksheets/";
                int usedRows = I(fvt, fvs, worksheetsUrl, m);
                string lastColumn = firstColumn.jv("other:lastColumn");
                check = lastRow <= usedRows;

                if (!check) {
                    lastRow = usedRows;
                }
                check = firstRow <= lastRow;

                if (!check) {
                    return;
                }
                // The header index and last column come from the first column's metadata, under
                // the keys DjN's WriteKeyColumn writes.
                this.fwc = aEk.WG(firstColumn.jv("OTHER:HEADERINDEX"), 1);
                this.columnOffset = this.A();
                CzU url = new CzU();
                url.vQ(worksheetsUrl).vQ(m);
                string range = this.K(lastColumn, lastRow, firstRow);
                q(url, range, this.columnOffset, lastColumn, usedRows + "", firstColumn);
                fvs.mu("url", url.ToString());
                fvs.mu("elementmap:path#", "json/rowIndex");
                fvs.mu("elementmap:name#", "__startrow");
                h(fvs, fvv);
                fvt.aQ((aii)new DTx(), fvs, (azk)this);
            }
        }

        public void Hs(CQf row)
        {
            // The row number given to q counts from the header index. When rowsRead reaches b, the
            // next token is startRow + b; startRow 1 and b 500 give "501".
            bool accepted = q(row, this.rowsRead + this.startRow - this.fwc, this.columnOffset, this.fwc);
            bool check = !accepted;

            if (!check) {
                fvt.lo();
            }
            ++this.rowsRead;
            check = this.rowsRead != this.b;

            if (!check) {
                this.pageProvider.rv(string.Concat((object)(this.startRow + this.b)));
            }
        }

        protected internal string K(string lastColumn, int endRow, int startRow)
        {
            // Example: startRow 2 and endRow 50 give "A2:" + aEk.WH(lastColumn, "Z") + "50".
            string range = "A" + startRow + ":" + aEk.WH(lastColumn, "Z") + endRow;
            return range;
        }

        public string HZ()
        {
            string result = null;
            return result;
        }

        private int startRow = 0;
        private int rowsRead = 0;
    }
}
