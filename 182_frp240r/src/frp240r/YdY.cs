/*
 * Builds a DELETE that removes rows by a tuple IN list over the hash columns, appending row tuples
 * until the SQL passes a length limit.
 */
using System;

using frp240r;

namespace frp240r {
	sealed class YdY : Olz {

		// Constructors
		protected internal YdY(int maxSize, JFY<JbG> hashCols, JMJ<JMJ<object>> rows, 
			OGV parStat, OSW connection)
			: base(maxSize, rows, hashCols, parStat, connection) {}

		// Methods
		protected internal override OKc Z(int maxSize, JMJ<JMJ<object>> rows, String tableName, 
				JFY<JbG> fields, OGV parStat) {
			OKc sql = new OKc();
			sql.NH("DELETE FROM ").NH(tableName).NH(" WHERE (");
			bool first = false;
			JFV<JbG> fieldIterator = fields.P();
			try {
				while (fieldIterator.MoveNext())
				{
					JbG f = fieldIterator.Current;
					if (first) sql.NH(",");
					// Each column name is wrapped in double quotes after OlS.P processes it,
					// giving DELETE FROM t WHERE ("a","b") IN ((...), (...)).
					sql.NH('"').NH(OlS.P(f.I())).NH('"');
					first = true;
				}
			} finally {
				if (fieldIterator != null) {
					((IDisposable)fieldIterator).Dispose();
				}
			}
			sql.NH(") IN (");

			first = false;
			int oldLen = 0;
			int len = parStat.AU();
			int cnt = 0;
			Ydd l = new Ydd(len, parStat.AD());
			while (rows.Ty() > 0) {
				len = l.h(sql, cnt++);
				JMJ<object> r = rows.XC(0);
				if (first) {
					sql.NH(", (");
				} else {
					sql.NH("(");
				}
				ObG.n((ObG.uN)null, parStat, sql, r);
				sql.NH(")");
				first = true;
				// The first row is always kept, so the DELETE header is never cut off.
				if (sql.O() > len && oldLen > 0) {
					sql.j(oldLen);
					break;
				}
				rows.RemoveAt(0);
				oldLen = sql.O();				
			}
			// The closing parenthesis is added after any cut-back, so the statement stays
			// balanced.
			return sql.NH(")");
		}

		public override int Dr(int ind) {
			// Only index 0 gets a value, JZ(); every other index gets 0.
			return ind == 0 ? this.JZ() : 0;
		}
	};
} // namespace
