using System;
using System.Collections.Generic;
using System.Linq;

namespace djo160V {
	internal sealed class ProviderCapabilities {
		/// <summary>
		/// The lookup lowercases the name, so keys must be lowercase. Only key presence counts, so
		/// an entry stored as false would still report as supported.
		/// </summary>
		public static Boolean supportsFeature(string feature) {
			if(m_support == null) {
				m_support = new Dictionary<string, Boolean>();
				m_support.Add("oauth", true);
				m_support.Add("transactions", true);
				m_support.Add("assignedid", true);
			}
			return m_support.ContainsKey(feature.ToLower());
		}
		
        /// <summary>
        /// Always returns an empty array, which is cached after the first call.
        /// </summary>
        public static string[] getArrayResults() {
            if(m_arrayResults == null) {
                List<string> lstArrayResults = new List<string>();	
                m_arrayResults = lstArrayResults.ToArray();
            }
			return m_arrayResults;
		}
		
		private static string[] m_arrayResults;
		
		private static Dictionary<string, Boolean> m_support;
				
		public static Boolean Enabled = true;		
	}
}
