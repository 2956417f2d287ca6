/*
 * Extends the PostgreSQL dialect so that a first token matching PUT or OGS.e becomes a
 * PutStatement or an OGS built from the remaining reader text.
 */
namespace evdefen.odbc {
	internal class RedshiftSqlDialect : PgsqlSqlDialect {

		public RedshiftSqlDialect() {
		}

		public override JbN JU(Tdd reader) {
			Jzz token = reader.q();
			if (cJ.DE(token.cgc, PutStatement.t)) {
				JbN statement = new PutStatement(reader.n());
				// The reader then skips all of that text, because the command consumes the rest of
				// the statement.
				reader.n(reader.n().Length);
				return statement;
			}
			if (cJ.DE(token.cgc, OGS.e)) {
				JbN statement = new OGS(reader.n());
				reader.n(reader.n().Length);
				return statement;
			}
			return base.JU(reader);
		}
	}
}
