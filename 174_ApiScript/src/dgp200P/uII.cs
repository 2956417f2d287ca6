/*
 * Forward-only Io reader over the rows held in a uIE. bJ advances a cursor that starts before the
 * first row. FF reads the current row's text by a key made from the column's t(), and passes it to
 * Kc.T.M with the requested type. The count reported by bU is taken once at construction, so rows
 * added to the source later are still visited by bJ but not counted. When nullable is set, bU
 * reports -1 instead of that count.
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class uII : Io
    {
        private readonly uIE source;
        private int rowCount = 0;
        /// <summary>
        /// -1 means no row is selected yet; the first successful bJ moves the cursor to 0.
        /// </summary>
        private int position = -1;
        private bool nullable = false;

        public uII(uIE sinweap) : this(sinweap, false)
        {
        }

        public uII(uIE sinweap, bool nullable)
        {
            this.source = sinweap;
            this.rowCount = sinweap.n.UP();
            this.nullable = nullable;
        }

        public bool bb()
        {
            return false;
        }

        public bool bJ()
        {
            bool hasRow = false;
            // Checked against the live list on each call, not against rowCount. Example: with 2
            // rows, three calls return true, true and false, and position stops at 1.
            hasRow = this.position + 1 < this.source.n.UP();
            if (hasRow)
            {
                this.position++;
            }
            return hasRow;
        }

        public bool hm(int columnIndex)
        {
            return false;
        }

        public void bg()
        {
        }

        public laK[] br()
        {
            laK[] r = this.source.r;
            return r;
        }

        public object hS(int columnIndex)
        {
            laK col = this.source.r[columnIndex];
            // hS uses the column's own o() as the requested type.
            return this.FF(columnIndex, col.o());
        }

        public object FF(int columnIndex, int expectedDataType)
        {
            // Reads the row at position, so bJ must have returned true first; before that,
            // position is still -1.
            YQB datum = this.source.n.cF(this.position);
            laK col = this.source.r[columnIndex];
            string key = NJ.iZ(col.t());
            string v = datum.wr(key);
            object result = Kc.T.M(v, expectedDataType, 255);
            return result;
        }

        public int bc()
        {
            int count = this.source.r.Length;
            return count;
        }

        public int bU()
        {
            int count = 0;
            if (this.nullable)
            {
                // With nullable set, -1 is reported in place of the row count taken at
                // construction.
                count = -1;
            }
            else
            {
                count = this.rowCount;
            }
            int result = count;
            return result;
        }

        public void hT(Gl callback)
        {
        }

        public static readonly string a = "index";
        public static readonly string v = "code";
        public static readonly string P = "errmsg";
    }
}
