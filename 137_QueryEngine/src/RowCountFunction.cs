/*
 * Evaluates the system variable @@ROWCOUNT by reading the count held by the session's schema
 * loader. Any other variable name, a missing argument or an unknown count yields null.
 */
using System.Data.SqlClient;

namespace QueryEngine {
internal sealed class RowCountFunction : SqlFunction {
	/// <summary>
	/// <para>Constructor.</para>
	/// </summary>
	public RowCountFunction() : base("SYSTEM_VARIABLE", 11, 1, 1) {
	}

	public override object Evaluate(EvaluationContext z, object[] args) {
		if (args != null && args.Length > 0) {
			IdentityLog stmt = null;
			if (z != null) {
				ISessionContext cmd = (ISessionContext)z.wr();
				if (cmd != null) {
					stmt = cmd.GetSchemaLoader();
				}
			}

			string varname = (string)args[0];
			// only @@ROWCOUNT is supported
			if (LikeMatcher.M(varname, "@@ROWCOUNT")) {
				// -1 stands in when there is no session, and any negative count becomes null.
				int rowCount = stmt != null ? stmt.S() : -1;
				return (rowCount > -1 ? (object)rowCount : null);
			}

		}

		return null;
	}
}
}
