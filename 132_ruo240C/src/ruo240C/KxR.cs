/*
 * Serves rows held in memory. KT moves a cursor that starts at -1 through the row list. PB reads
 * the cell at the current row and converts it only when the requested type differs from the
 * column's. The one-argument constructor gives no columns and no rows, only a count that Kh
 * reports.
 */
using System.Data.Common;
using System.Data.SqlTypes;

namespace ruo240C
{
	internal sealed class KxR : Jd
	{
		public KxR(GKH[] columns, vaG<object[]> rows, int count, qm driver)
		{
			this.columns = columns;
			this.rows = rows;
			this.count = count;
            this.driver = driver;
			this.position = -1;
		}

		public KxR(int count)
			: this(new GKH[0], new vaG<object[]>(), count, qm.f)
		{
		}

		public bool Ku()
		{
			return false;
		}

		public bool KT()
		{
			// Because of the pre-increment, the first call moves to row 0. With three rows, the
			// fourth call returns false.
			return ++this.position < this.rows.Rl();
		}

		public bool wP(int i)
		{
			return false;
		}

		public void KB()
		{
		}

		public GGH[] Ka()
		{
			return this.columns;
		}

		public object wX(int i)
		{
			int type = this.columns[i].A();
			return this.PB(i, type);
		}

		public object PB(int iCol, int iType)
		{
			object obj = this.rows.Vc(this.position)[iCol];
			GGH column = this.columns[iCol];
			object result;
			// With a matching type the stored object is returned as is. Otherwise the driver turns
			// it into text and parses that text into iType, using the column's k().
			if (iType == column.A())
			{
				result = obj;
			}
			else
			{
				string text = this.driver.Yl(obj);
				result = this.driver.Xd(text, iType, column.k());
			}
			return result;
		}

		public int KQ()
		{
			return this.columns.Length;
		}

		public int Kh()
		{
			return this.count;
		}

        public void wK(qE resultCount)
        {
        }

		private readonly GKH[] columns;

		private readonly int count;

		private readonly qm driver;

		private readonly vaG<object[]> rows;

		private int position;
	}
}
