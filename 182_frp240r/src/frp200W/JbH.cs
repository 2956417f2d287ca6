/*
 * Builds one DELETE statement that matches rows by a tuple of key columns, for example DELETE FROM
 * "t" WHERE ("id","k") IN ((...), (...)). Rows are taken from the front of the shared list until
 * the JbW limit is reached. Rows that did not fit stay in the list, and RR reports how many were
 * consumed.
 */
using System;

namespace frp200W
{
	internal sealed class JbH : JbQ
	{
		private int deletedCount;

		protected internal JbH(UbV table, string query, UoP<Uoo> keyColumns, Uxx<Uxx<object>> rows, JxR connection) : base(table, query, rows, keyColumns, connection)
		{
		}

		protected internal override PHR iA(Uxx<Uxx<object>> rows, string tableName, UoP<Uoo> columns, JxR connection)
		{
			PHR builder = new PHR();
			builder.vR("DELETE FROM ").vR(tableName).vR(" WHERE (");
			bool hasPreviousColumn = false;
			Uox<Uoo> enumerator = columns.m();
			try
			{
				while (enumerator.MoveNext())
				{
					Uoo column = enumerator.Current;
					if (hasPreviousColumn)
					{
						builder.vR(",");
					}
					builder.vR('"').vR(column.w()).vR('"');
					hasPreviousColumn = true;
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			builder.vR(") IN (");
			bool hasPreviousRow = false;
			int lastLength = 0;
			// This is the starting limit. limiter.n may lower it at its checkpoints when the text
			// encodes to more bytes than it has characters.
			int maxLength = connection.bb();
			int iteration = 0;
			JbW limiter = new JbW(maxLength, connection.bI());
			while (rows.dv() > 0)
			{
				maxLength = limiter.n(builder, iteration++);
				Uxx<object> row = rows.lW(0);
				if (hasPreviousRow)
				{
					builder.vR(", (");
				}
				else
				{
					builder.vR("(");
				}
				JJQ.n(connection, builder, row, "'", "''", ',');
				builder.vR(")");
				hasPreviousRow = true;
				// The same truncate-and-stop rule as the insert builder. The rejected row stays in
				// the list; the first row is always kept.
				if (builder.F() > maxLength && lastLength > 0)
				{
					builder.t(lastLength);
					break;
				}
				this.deletedCount++;
				rows.RemoveAt(0);
				lastLength = builder.F();
			}
			return builder.vR(")");
		}

		public override int RR()
		{
			int result = this.deletedCount;
			return result;
		}

		public override int Ud(int index)
		{
			// Only index 0 reports base.Jd(), and every other index reports zero.
			int result = (index == 0) ? base.Jd() : 0;
			return result;
		}
	}
}
