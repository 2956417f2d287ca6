using System;
using System.Collections.Generic;


namespace YouTubeAnalytics {
	internal sealed class QueryOperators {
		private static string[] operators;
		private static Dictionary<string, bool> pushdownKeywords;

		/// <summary>
		/// Compares in lower case, so "OrderBy" and "ORDERBY" both match. A null argument throws.
		/// </summary>
		public static bool IsPushdownKeyword(string s) {
			// Lazy initialisation is not synchronised; two threads arriving at once could both
			// build the dictionary.
			if (pushdownKeywords == null) {
				pushdownKeywords = new Dictionary<string, bool>();
				pushdownKeywords.Add("oauth", true);
				pushdownKeywords.Add("transactions", true);
				pushdownKeywords.Add("orderby", true);
				pushdownKeywords.Add("limit", true);
			}
			return pushdownKeywords.ContainsKey(s.ToLower());
		}
			
		public static string[] GetOperators() {
			if (operators == null) {
				// Two-word operators such as "NOT LIKE" are single entries.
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
