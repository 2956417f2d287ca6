/*
 * Provides cache-entry hooks where entry creation yields null and release does nothing.
 */
using Archiving;

namespace Archiving {
	internal sealed class CacheKeyMatcher : ICacheStore { 
		public ColumnMatch CreateEntry(FunctionCall a) {
			ColumnMatch b = null;
			return b;
		} 

		public ColumnMatch CreateEntryFor(string a, int b, string c) {
			ColumnMatch d = null;
			return d;
		} 

		public void ReleaseEntry(ColumnMatch a) {
		} 

		/// <summary>
		/// Returns false as soon as StringUtil.ContainsItem matches the alias against any
		/// ReservedFunctions entry, and true otherwise.
		/// </summary>
		public bool MatchesCacheKey(ObjectName a, FunctionCall b) {
			for (int c = 0; (c < CacheFunctionStatement.ReservedFunctions.Length); c++) {
				{
					if (StringUtil.ContainsItem(((Clause)(b)).GetAlias(), CacheFunctionStatement.ReservedFunctions[c])) {
						bool cT = false;
						return cT;
					}
				}
			}
			bool cU = true;
			return cU;
		} 
	}
}
