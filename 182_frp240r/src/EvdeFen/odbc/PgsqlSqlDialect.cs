/*
 * This dialect changes one thing from JbM: Jo() returns the shared OzN.K.
 */
namespace evdefen.odbc {
	internal class PgsqlSqlDialect : JbM {

		public PgsqlSqlDialect() {
		}

		public override Jbc Jo() {
			return OzN.K;
		}
	}
}
