/*
 * Serves an in-memory result set from two liK lists: one holds a ljX metadata row per column, the
 * other holds one liK of values per row. A cursor starts at -1 and hr() moves it, so hr() must be
 * called before the first hr(int). The static l builds the keyed metadata row that Nk reads back.
 */
namespace ck150I
{
	using System;

	sealed class Ouv : OuS
	{
		private liK columns;

		private liK rows;

		private int rowIndex;

		public Ouv(liK a, liK b)
		{
			this.columns = a;
			this.rows = b;
			this.rowIndex = -1;
		}

		public int hw()
		{
			int result = this.columns.O();
			return result;
		}

		public void Nk(int a, OuM b)
		{
			ljX row = (ljX)this.columns.H(a);
			try
			{
				b.o = row.Xe("COLUMN_NAME");
				// Each key has a default given to lMu: type 231, size 2000, precision equal to the
				// size just read, scale 0, nullable true, read-only and key false.
				b.P = lMu.Y(row.Xe("TDS_TYPE"), (byte)231);
				b.V = lMu.p(row.Xe("COLUMN_SIZE"), 2000);
				b.A = lMu.p(row.Xe("NUMERICPRECISION"), b.V);
				b.T = lMu.p(row.Xe("NUMERICSCALE"), 0);
				b.j = lMu.z(row.Xe("NULLABLE"), true);
				b.R = lMu.z(row.Xe("ISREADONLY"), false);
				b.e = lMu.z(row.Xe("ISKEY"), false);
			}
			catch (lWX ex)
			{
				throw new OlC(20, lgC.v(ex));
			}
		}

		public bool hr()
		{
			this.rowIndex++;
			// A null rows list reports no rows; each call advances one step, so after the last row
			// it keeps returning false.
			bool result = this.rows != null && this.rowIndex < this.rows.O();
			return result;
		}

		public object hr(int a)
		{
			object result;
			try
			{
				liK values = (liK)this.rows.H(this.rowIndex);
				result = values.H(a);
			}
			catch (Exception ex)
			{
				throw new OlC(20, lgC.v(ex));
			}
			return result;
		}

		public OOB hF()
		{
			OOB result = null;
			return result;
		}

		public static ljX l(OuM a)
		{
			ljX row = new OlS();
			ljX result;
			try
			{
				row.jo("COLUMN_NAME", a.o);
				// Every value but the name is stored as text through string.Concat, so a size of
				// 2000 is stored as "2000".
				row.jo("TDS_TYPE", string.Concat(a.P));
				row.jo("COLUMN_SIZE", string.Concat(a.V));
				row.jo("NUMERICPRECISION", string.Concat(a.A));
				row.jo("NUMERICSCALE", string.Concat(a.T));
				row.jo("NULLABLE", string.Concat(a.j));
				row.jo("ISREADONLY", string.Concat(a.R));
				row.jo("ISKEY", string.Concat(a.e));
				result = row;
			}
			catch (lWX ex)
			{
				throw new OlC(20, lgC.v(ex));
			}
			return result;
		}
	}
}
