/*
 * Checks whether a name is one of seven fixed SQL function names and computes the text value for
 * that name. Both methods upper-case the name first, so matching ignores case, and a null name
 * becomes an empty string that matches none of the names. EvaluateFunction casts its context
 * argument to ItemRow for every name except TIMEDIFF, which only reads the local clock's UTC
 * offset. Any other name ends in a RemotingProtocolException.
 */
namespace App.Buffering
{
	using System;

	/// <summary>
	/// Evaluates the built-in SQL functions.
	/// </summary>
	internal sealed class SqlFunctions
	{
		/// <summary>
		/// Returns true if fName is a recognized function.
		/// </summary>
		/// <param name="fName">The name of the function to check.</param>
		/// <returns></returns>
		public static bool IsSupportedFunction(string fName)
		{
			fName = (fName == null) ? "" : fName.ToUpper();
			// For example, "version" becomes "VERSION" and matches, while an empty name returns
			// false.
			bool result = (fName.Equals(ConnectionIdFunction) ||
				fName.Equals(CurrentUserFunction) ||
				fName.Equals(DatabaseFunction) ||
				fName.Equals(TimeDiffFunction) ||
				fName.Equals(VersionFunction) ||
				fName.Equals(ScopeIdentityFunction) ||
				fName.Equals(LastInsertIdFunction));
			return result;
		}

		/// <summary>
		/// Executes one of the recognized functions and returns the result.
		/// </summary>
		/// <param name="fName"></param>
		/// <param name="conn"></param>
		/// <returns></returns>
		public static string EvaluateFunction(string fName, object conn)
		{
			// A null or unknown name passes every test below and reaches the throw at the end.
			fName = (fName == null) ? "" : fName.ToUpper();

			if (fName.Equals(ConnectionIdFunction))
			{
				// A conn that is not an ItemRow fails this cast with an InvalidCastException; a
				// null conn passes the cast and then fails on the call.
				ItemRow context = (ItemRow)conn;
				return context.s();
			}

			if (fName.Equals(CurrentUserFunction))
			{
				ItemRow context = (ItemRow)conn;
				ItemValue t = context.N();
				return t == null ? "" : t.N();
			}

			if (fName.Equals(DatabaseFunction))
			{
				ItemRow context = (ItemRow)conn;
				string a = context.M();
				// A null or empty database name comes back as the literal text NULL.
				return a != null && a.Length > 0 ? a : "NULL";
			}

			if (fName.Equals(TimeDiffFunction))
			{
				TimeSpan diff = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
				// TimeSpan custom formats omit the sign, so it is added here. For example, an
				// offset of minus five hours gives -05:00:00, and plus five and a half hours gives
				// 05:30:00.
				string g = (diff < TimeSpan.Zero ? "-" : "") + diff.ToString("hh\\:mm\\:ss");
				return g;
			}

			if (fName.Equals(VersionFunction))
			{
				ItemRow context = (ItemRow)conn;
				string g = context.p().M(ColumnMeta.m);
				return g;
			}

			// Both names share one branch and return the same stored value.
			if (fName.Equals(ScopeIdentityFunction) || fName.Equals(LastInsertIdFunction))
			{
				ItemRow context = (ItemRow)conn;
				string r = context.W().M("last_insert_id");
				return r;
			}

			throw new RemotingProtocolException(-1, Messages.Format("The function '{0}' is not supported.", fName));
		}
		    
		/// <summary>
		/// Every name is compared against an upper-cased input, so each must stay upper-case to
		/// match at all.
		/// </summary>
		public static string ConnectionIdFunction = "CONNECTION_ID";
		private static string CurrentUserFunction = "CURRENT_USER";
		private static string TimeDiffFunction = "TIMEDIFF";
		private static string DatabaseFunction = "DATABASE";
		private static string VersionFunction = "VERSION";
		private static string ScopeIdentityFunction = "SCOPE_IDENTITY";
		private static string LastInsertIdFunction = "LAST_INSERT_ID";
	}
}
