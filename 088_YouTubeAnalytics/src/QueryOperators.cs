/*
 * Provides a case-insensitive check against a fixed set of four keywords and the list of supported
 * SQL operators. Both are built on first use and then cached in static fields.
 */
using System;
using System.Collections.Generic;


namespace YouTubeAnalytics {
	internal sealed class QueryOperators {
		private static string[] operators;
		private static volatile Dictionary<string, bool> pushdownKeywords;

		public static bool IsPushdownKeyword(string s) {
			// There is no lock, so concurrent first calls may each build a dictionary with
			// identical keys. The last one assigned wins, and volatile publishes it to other
			// threads.
			if (pushdownKeywords == null) {
				Dictionary<string, bool> set = new Dictionary<string, bool>();
				set.Add("oauth", true);
				set.Add("transactions", true);
				set.Add("orderby", true);
				set.Add("limit", true);
				pushdownKeywords = set;
			}
			// The input is lowercased first, so "OrderBy" matches, and a null s throws.
			return pushdownKeywords.ContainsKey(s.ToLower());
		}
			
		public static string[] GetOperators() {
			if (operators == null) {
				List<string> l = new List<string> {
					"=", ">", "<", ">=", "<=", "<>", "!=", "LIKE", "NOT LIKE", "AND", "OR"
				};
				operators = l.ToArray();
			}
			return operators;
		}

		public static bool Enabled = true;
	}
}
