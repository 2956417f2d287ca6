/*
 * Recognizes a fixed set of seven function names and finds the first such call in a select
 * statement. IsSessionFunction compares upper-cased text against the seven name fields, and
 * FindSessionFunctionName applies it to each FunctionExpression enumerated from a
 * CursorSelectStatement.
 */
using System;

namespace App.Keyed
{
	internal sealed class SessionFunctions {
		public static string ConnectionIdName = "CONNECTION_ID";
		public static string CurrentUserName = "CURRENT_USER";
		public static string TimeDiffName = "TIMEDIFF";
		public static string DatabaseName = "DATABASE";
		public static string VersionName = "VERSION";
		public static string ScopeIdentityName = "SCOPE_IDENTITY";
		public static string LastInsertIdName = "LAST_INSERT_ID";
		
		/// <summary>
		/// Returns the matching b() value as it stands, not upper-cased, or null for any other
		/// statement type or when nothing matches; the enumerator is disposed even on the early
		/// return.
		/// </summary>
		public static string FindSessionFunctionName(Statement statement) {
			string result;
			
			if (statement is CursorSelectStatement) {
				ExpressionEnumerator<Expression> enumerator = statement.Uf().W();
				try {
					while (enumerator.MoveNext()) {
						Expression expression = enumerator.Current;
						if (expression is FunctionExpression && SessionFunctions.IsSessionFunction(expression.b())) {
							result = expression.b();
							return result;
						}
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			result = null;
			return result;
		}
		
		public static bool IsSessionFunction(string whereComponentString) {
			// Null becomes an empty string and so never matches; "version" matches once
			// upper-cased.
			whereComponentString = whereComponentString == null ? "" : whereComponentString.ToUpper();
			return whereComponentString.Equals(SessionFunctions.ConnectionIdName) || whereComponentString.Equals(SessionFunctions.CurrentUserName) || whereComponentString.Equals(SessionFunctions.DatabaseName) 
			|| whereComponentString.Equals(SessionFunctions.TimeDiffName) || whereComponentString.Equals(SessionFunctions.VersionName) || whereComponentString.Equals(SessionFunctions.ScopeIdentityName) 
			|| whereComponentString.Equals(SessionFunctions.LastInsertIdName);
		}
	}
}
