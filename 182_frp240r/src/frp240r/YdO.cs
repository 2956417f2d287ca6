/*
 * Builds a multi-row INSERT that carries bound parameters. Tuples are added until the SQL passes a
 * length limit, and the remaining rows are left for a later call.
 */
using System;

using frp240r;

namespace frp240r {
	sealed class YdO : OGd {

		// Constructors
		protected internal YdO(int maxSize, JMJ<JMJ<object>> rows,  OGV parStat, OSW connection):
            base(maxSize, rows, parStat, connection) {}		
    
		// Methods
		void appendNewParameters(JMJ<TOu> parameters) {
			// Copies only the collected parameters past those W already holds, so repeated calls
			// add each parameter once.
			int rn = this.W().q();
			while (rn < parameters.Ty()) {
				this.W().Add(parameters.XC(rn));
				rn++;
			}
		}

		protected internal override string vH() {
			string sql = "INSERT INTO ";
			return sql;
		}
		
		protected internal override string vD() {
			string sql = " VALUES ";
			return sql;
		}

		protected internal override OKc Z(int maxSize, JMJ<JMJ<object>> rows, String tableName, 
				JFY<JbG> fields, OGV parStat) {
			OKc sql = base.Z(maxSize, rows, tableName, fields, parStat);
			B();
			bool first = false;
			int oldLen = 0;
			int len = parStat.AU();
			int cnt = 0;
			Ydd l = new Ydd(len, parStat.AD());
			ObG.uN parameters = new ObG.uN();
			while (rows.Ty() > 0) {
				len = l.h(sql, cnt++);
				JMJ<object> r = rows.XC(0);
				if (first) {
					sql.NH(", (");
				} else {
					sql.NH("(");
				}
				// Parameters are copied one row behind, before this row's parameters are
				// collected. A tuple cut off on overflow therefore leaves its parameters out, and
				// the call after the loop copies those of the last kept row.
				appendNewParameters(parameters.t());
				ObG.n(parameters, parStat, sql, r);
				sql.NH(")");
				first = true;
				if (sql.O() > len && oldLen > 0) {
					sql.j(oldLen);
					return sql;
				}
				rows.RemoveAt(0);
				oldLen = sql.O();				
			}
			appendNewParameters(parameters.t());
			return sql;
		}

	};
} // namespace
