/*
 * Swaps the connection for an OGH and sends statements whose parsed SQL W() is a
 * FileCommandStatement to that connection's Al() handler in place of the normal query path.
 */
namespace evdefen.odbc {
	internal class PgsqlDataAccessForBulkMode : PgsqlDataAccess
	{
		public PgsqlDataAccessForBulkMode(qO configSource) : base(configSource) {
		}

		protected internal override OGV Tv(qY config, int mode) {
			return new OGH(config, mode, this);
		}

		public override El rm(qq statement, TOV args, int behaviour) {
			// File commands skip base.rm entirely. args and behaviour are ignored, statement.Ql()
			// is cast to qY, and f() requires an open connection.
			if( statement.Qi() != null && statement.Qi().n() != null && statement.Qi().n().W() is FileCommandStatement ) {
				FileCommandStatement command = (FileCommandStatement) statement.Qi().n().W();
				return ((OGH) f()).Al().O(command, (qY) statement.Ql());
			}
			return base.rm(statement, args, behaviour);
		}

		public override void lX(qq statement) {
			if( statement.Qi() != null && statement.Qi().n() != null && statement.Qi().n().W() is FileCommandStatement ) {
				((OGH) f()).Al().R((FileCommandStatement) statement.Qi().n().W());
			}
			else { 
				base.lX(statement);
			}
		}
	}
}
