using System;

using frp240r;

namespace frp240r {
	sealed class YdT : OGd {

		// Constructors
		protected internal YdT(int maxSize, JMJ<JMJ<object>> rows,  OGV parStat, OSW connection):
            base(maxSize, rows, parStat, connection) {}		

		// Methods
		protected internal override string vH() {
			string sql = "INSERT INTO ";
			return sql;
		}
		
		protected internal override string vD() {
			string sql = " VALUES ";
			return sql;
		}

		/// <summary>
		/// Appends as many value tuples as fit under the size limit. Rows that are used are removed
		/// from the list, and any rows left over belong to the next batch.
		/// </summary>
		protected internal override OKc Z(int maxSize, JMJ<JMJ<object>> rows, String tableName, 
				JFY<JbG> fields, OGV parStat) {
			OKc sql = base.Z(maxSize, rows, tableName, fields, parStat);
			bool first = false;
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
				// A tuple that overflows is cut back to the last good length and stays in the list
				// for the next call. A first tuple is always kept, even when it overflows.
				if (sql.O() > len && oldLen > 0) {
					sql.j(oldLen);
					break;
				}
				// The row is removed only after it has fit or is the first, so no row is lost on overflow.
				rows.RemoveAt(0);
				oldLen = sql.O();				
			}
			OKc instance = sql;
			return instance;
		}

	};
} // namespace
