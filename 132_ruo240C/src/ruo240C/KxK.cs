/*
 * Adapts a KWt reader to the row interface. The columns are built lazily by LoadColumns on the
 * first KT or Ka call. Values are read from the reader by column index and converted through the
 * base class. LoadColumns collects tokens 165 and 164 from the reader's token list and uses them
 * to fill each described column's K and U before Kxi.p builds the column array.
 */
namespace ruo240C
{
	internal sealed class KxK : KxG, Jd, vKG
	{
		public KxK(KWt conn, qm drv, xJ varMap, KxE schemaOpt)
			: base(new GOB(drv), schemaOpt)
		{
			this.conn = conn;
            this.varMap = varMap;
		}

		private void LoadColumns()
		{
			vaG<KsJ> tokens = new vaG<KsJ>();
			Kdi.O<KsJ>(165, this.conn.C(), tokens);
			Kdi.O<KsJ>(164, this.conn.C(), tokens);
			KsE[] array = this.conn.m();
			// The extra column details apply only when exactly two tokens were collected. The
			// first is read as KsF and the second as KqH; otherwise the columns keep the reader's
			// own metadata.
			if (tokens.Rl() == 2)
			{
				KsF columnInfo = (KsF)tokens.Vc(0);
				KqH tableNames = (KqH)tokens.Vc(1);
				for (int i = 0; i < columnInfo.t(); i++)
				{
					// The column numbers and table indexes in the tokens are one-based. For
					// example, column number 1 maps to array[0] and table index 2 to
					// tableNames.p(1).
					KsE column = array[columnInfo.H(i) - 1];
					column.K = tableNames.p(columnInfo.v(i) - 1);
					column.U = columnInfo.G(i);
				}
			}
			this.columns = Kxi.p(this.varMap, array, this.Q);
		}

		public bool Ku()
		{
			return false;
		}

		public bool KT()
		{
			if (this.columns == null)
			{
				this.LoadColumns();
			}
			return this.conn.Ta();
		}

		public bool wP(int i)
		{
			return false;
		}

		public void KB()
		{
			this.conn.q();
		}

		public GGH[] Ka()
		{
			if (this.columns == null)
			{
				this.LoadColumns();
			}
			return this.columns;
		}

		public object wX(int i)
		{
			// wX converts to the column's own type; PB lets the caller ask for another.
			int type = this.columns[i].A();
			return this.PB(i, type);
		}

		public object PB(int i, int iType)
		{
			GGH column = this.columns[i];
			object value = this.conn.H(i);
			return base.I(value, column, iType);
		}

		public int KQ()
		{
			return this.columns.Length;
		}

		public int Kh()
		{
			return -1;
		}

        public void wK(qE acR)
        {
        }

		protected internal override KxE BQ()
		{
			return this.conn.c;
		}

		public bool KJ(int iRow, int iCol)
		{
			// Only iCol 16 is checked. For it, a column whose dnc is in either listed set gives
			// true.
			if (16 == iCol)
			{
				KsE column = this.conn.m()[iRow];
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
			object obj = this.conn.G(row, true);
			// A null value is reported as success with a length of -1 and no bytes.
			if (obj == null)
			{
				out_valBytes = null;
				out_valOffset = 0;
				out_valLen = -1;
				valEncoding = null;
				return true;
			}
			KsE column = this.conn.m()[row];
			// The length is the column's end A minus its start N. For example, A = 10 and N = 4
			// give 6 bytes from offset 4. A negative length leaves the byte array null.
			out_valLen = column.A - column.N;
			out_valBytes = (out_valLen < 0) ? null : ((byte[])obj);
			out_valOffset = column.N;
			// Codes 239, 231, 99 and 241 use the fixed encoding Kqv.l, and other columns take
			// theirs from dnd.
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

		private readonly KWt conn;

		private GKH[] columns;

        private xJ varMap;
	}
}
