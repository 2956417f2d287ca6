/*
 * Default column resolver: Qc maps a column to its field text through xWV.n on the query's base
 * table, and always maps an IkP column to Id.
 */
namespace rfo230H {
	internal class xgJ {
		protected internal ft i;
		protected internal InJ C;
		protected internal bool u;
		protected internal bool s;
		protected internal bool X;

		protected internal xgJ(ft connection, Ifk query) {
			this.C = query;
			this.i = connection;
			this.s = connection.sv("AlwaysConvertCurrency", false);
			this.u = !connection.sv("IncludeBinaryFieldValues", true);
			// X is set when either display-name setting is on, and it is passed on to xWV.n.
			this.X = connection.sv("UseDisplayNames", false) || connection.sv("StripCustomSuffix", false);
		}

		public virtual xgV Qc(IQt column) {
			xgV mapping = new xgV();

			if (column is IkP) {
				mapping.N = "Id";
				mapping.B = this.C.W();
				mapping.I = "Id";
			} else {
				mapping.N = column.B();
				mapping.B = this.C.W();
				mapping.I = xWV.n(this.X, (Po)this.i, this.C.W(), column.B());
			}

			xgV result = mapping;
			return result;
		}
	}
}
