/*
 * Wraps a KxJ reader as a row source that can also move through several results and read returned
 * values. The constructor and wZ build the column list from the reader's current metadata. KT
 * reads rows, and wZ moves to the next result through KxJ.v. XY and wi first drain all remaining
 * results, then search the collected tokens: XY looks for code-172 values by name, and wi takes
 * the first code-121 value. Cell values go through the base class and are converted to the
 * column's type unless another type is requested.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using System.Text;

namespace ruo240C
{
	internal sealed class Kxl : KxG, Jd, iE, ii, vKG
	{
        protected internal Kxl(KxJ reader, qm drv, GKJ[] parameters, xJ varMap, KxE schemaOpt)
            : base(new GOB(drv), schemaOpt)
        {
            this.reader = reader;
            this.parameters = parameters;
            this.varMap = varMap;

            // With no metadata the column list is empty, which makes Kh report the reader's count
            // instead of -1.
            if (reader.m().Length > 0)
            {
                this.columns = Kxi.p(varMap, reader.m(), base.Q);
            }
            else
            {
                this.columns = new GKH[0];
            }
        }

        public bool wZ()
        {
            bool result = this.reader.v();
            if (result)
            {
                // Columns are rebuilt only when v found another result, so column lookups follow
                // the result KT now reads.
                this.columns = Kxi.p(this.varMap, this.reader.m(), base.Q);
            }
            return result;
        }

        public bool ld()
        {
            return true;
        }

        public GKJ[] ls()
        {
            return this.parameters;
        }

        public object XY(string strName, int iType)
        {
            // v runs until it returns false, which passes every remaining result. This way the
            // reader's token list holds what follows them, and any rows not yet read are skipped.
            while (this.reader.v())
            {
            }
            vaG<KsJ> tokens = new vaG<KsJ>();
            Kdi.O<KsJ>(172, this.reader.C(), tokens);
            using (Kts<KsJ> kts = tokens.v())
            {
                while (kts.MoveNext())
                {
                    RHR rhr = (RHR)kts.get_Current();
                    // A name gets a leading @ unless UK.Eq holds for it or it already starts with
                    // @. So "total" and "@total" both match a token named @total.
                    if (!UK.Eq(strName) && strName[0] != '@')
                    {
                        strName = "@" + strName;
                    }
                    // The first token whose name matches is used, and if none matches the result
                    // is null.
                    if (UK.Xd(rhr.J, strName))
                    {
                        return rhr.c;
                    }
                }
            }
            return null;
        }

        public object wi(int i)
        {
            while (this.reader.v())
            {
            }
            vaG<KsJ> tokens = new vaG<KsJ>();
            Kdi.O<KsJ>(121, this.reader.C(), tokens);
            // Only the first code-121 token counts; with none, the result is null.
            if (tokens.Rl() > 0)
            {
                RHK rhk = (RHK)tokens.Vc(0);
                return rhk.A;
            }
            return null;
        }

        public bool Ku()
        {
            bool result = false;
            return result;
        }

        public bool KT()
        {
            // Each call moves to the next row of the current result only; wZ is needed to reach
            // the next result.
            bool result = this.reader.Ta();
            return result;
        }

        public bool wP(int i)
        {
            bool result = false;
            return result;
        }

        public void KB()
        {
            this.reader.q();
        }

        public GGH[] Ka()
        {
            GGH[] x = this.columns;
            return x;
        }

        public object wX(int i)
        {
            int type = this.columns[i].A();
            return this.PB(i, type);
        }

        public object PB(int i, int iType)
        {
            GGH column = this.columns[i];
            object value = this.reader.H(i);
            return base.I(value, column, iType);
        }

        public int KQ()
        {
            return this.columns.Length;
        }

        public int Kh()
        {
            int result;
            // Any columns mean a row result, so the count is -1. Otherwise the value from KWt.v is
            // returned, narrowed to int.
            if (this.columns.Length > 0)
            {
                result = -1;
            }
            else
            {
                result = (int)((KWt)this.reader).v();
            }
            return result;
        }

        public void wK(qE acR)
        {
        }

        protected internal override KxE BQ()
        {
            return this.reader.c;
        }

        public bool KJ(int iRow, int iCol)
        {
            // Only column index 16 is tested. For it, any dnc in the two listed sets gives true.
            if (16 == iCol)
            {
                KsE column = this.reader.m()[iRow];
                if (column.h.dnc == 175 || column.h.dnc == 167 || column.h.dnc == 35)
                {
                    return true;
                }
                if (column.h.dnc == 239 || column.h.dnc == 231 || column.h.dnc == 99 || column.h.dnc == 241)
                {
                    return true;
                }
            }
            return false;
        }

        public bool o(int row, out byte[] out_valBytes, out int out_valOffset, out int out_valLen, out System.Text.Encoding valEncoding)
        {
            object obj = this.reader.G(row, true);
            // A null value counts as success, with length -1, offset 0 and no bytes or encoding.
            if (obj == null)
            {
                out_valBytes = null;
                out_valOffset = 0;
                out_valLen = -1;
                valEncoding = null;
                return true;
            }
            KsE column = this.reader.m()[row];
            // The span runs from N to A. For example, N = 2 and A = 9 give 7 bytes starting at
            // offset 2, and a negative span leaves the bytes null.
            out_valLen = column.A - column.N;
            out_valBytes = ((out_valLen < 0) ? null : ((byte[])obj));
            out_valOffset = column.N;
            // These four codes use Kqv.l, and every other column uses the encoding from its own
            // dnd.
            if (column.h.dnc == 239 || column.h.dnc == 231 || column.h.dnc == 99 || column.h.dnc == 241)
            {
                valEncoding = Kqv.l;
            }
            else
            {
                valEncoding = column.h.dnd.b();
            }
            return true;
        }

        private readonly KxJ reader;

		private readonly GKJ[] parameters;

		private GKH[] columns;

		private xJ varMap;
	}
}
