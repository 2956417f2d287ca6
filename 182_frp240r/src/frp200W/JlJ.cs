/*
 * Builds the query object a statement sends: a named, parameter-carrying JcQ when preparation or
 * the HZ option checks apply, otherwise a plain JcW. UZ hands the generated statement name back to
 * the connection's K and forgets it.
 */
using frp200W;
namespace frp200W  {
	class JlJ : JlP {
		public JlJ(string commandText, string tag, JxR connection, UdT parameters, int options, bool prepare) : base(connection, commandText, "***", parameters, options) {
			// Preparation needs both the request and a non-null parameter set whose F() is above
			// zero.
			this.usePrepared = prepare && parameters != null && parameters.F() > 0;
		}
		public JlJ(string commandText, JxR connection, UdT parameters, int options, bool prepare) : this(commandText, "qi" + counter++, connection, parameters, options, prepare) {
		}
		protected internal override Jcx yU(JcE kind, bool option, Jcx prepared) {
			bool extended = this.usePrepared || HZ.o(this.I()) || HZ.x(this.I());
			Jcx query;
			if (extended) {
				// A new name is drawn on each build. It is empty when the connection's bC() is
				// false (see JlP.g).
				this.statementName = this.g();
				query = new JcQ((JcE) 4, option, this.Q(), this.u(), this, this.L(), prepared, this.statementName, this.I());
			}  else {
				query = new JcW((JcE) 5, option, this.Q(), this.u(), this, "");
			}
			return query;
		}
		protected internal override Jcx Uf() {
			Jcx result = null;
			return result;
		}
		protected internal override void UZ() {
			this.u().K(this.statementName, this);
			this.statementName = null;
		}
		public void e(string value) {
			this.c(value);
		}
		private bool usePrepared;
		private string statementName;
		private static int counter = 0;
	}
}
