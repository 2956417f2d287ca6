/*
 * Writes the header of a bulk load: RN, the quoted table, the quoted column list, then RA, for
 * example COPY "t" ("a","b") FROM STDIN WITH CSV. JbS overrides only the two keywords to produce
 * INSERT INTO ... VALUES. No rows are consumed here.
 */
using System;

namespace frp200W
{
	internal class Jba : JbQ
	{
		protected internal Jba(UbV table, string query, Uxx<Uxx<object>> rows, JxR connection) : base(table, query, rows, table.dS(), connection)
		{
		}

		protected internal virtual string RN()
		{
			string result = "COPY ";
			return result;
		}

		protected internal virtual string RA()
		{
			string result = " FROM STDIN WITH CSV";
			return result;
		}

		protected internal override PHR iA(Uxx<Uxx<object>> rows, string tableName, UoP<Uoo> columns, JxR connection)
		{
			PHR builder = new PHR();
			builder.vR(this.RN()).vR(tableName).vR(" (");
			bool hasPrevious = false;
			Uox<Uoo> enumerator = columns.m();
			try
			{
				while (enumerator.MoveNext())
				{
					Uoo column = enumerator.Current;
					if (hasPrevious)
					{
						builder.vR(",");
					}
					builder.vR('"').vR(column.w()).vR('"');
					hasPrevious = true;
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			builder.vR(")").vR(this.RA());
			return builder;
		}

		public override int Ud(int index)
		{
			// Reports 1 for every index.
			int result = 1;
			return result;
		}
	}
}
