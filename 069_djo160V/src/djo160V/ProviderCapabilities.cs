/*
 * Answers feature queries from a lazily built fixed set and supplies an array-result list that is
 * always empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace djo160V {
	internal sealed class ProviderCapabilities {
		public static Boolean supportsFeature(string feature) {
			if(m_support == null) {
				Dictionary<string, Boolean> set = new Dictionary<string, Boolean>();
				set.Add("oauth", true);
				set.Add("transactions", true);
				set.Add("assignedid", true);
				m_support = set;
			}
			// Only key presence counts, after lower-casing, so "OAuth" matches; the stored Boolean
			// values are never read. A null feature throws.
			return m_support.ContainsKey(feature.ToLower());
		}
		
        public static string[] getArrayResults() {
            if(m_arrayResults == null) {
                List<string> lstArrayResults = new List<string>();	
                m_arrayResults = lstArrayResults.ToArray();
            }
			return m_arrayResults;
		}
		
		private static string[] m_arrayResults;
		
		private static volatile Dictionary<string, Boolean> m_support;
				
		public static Boolean Enabled = true;		
	}
}
