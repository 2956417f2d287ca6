using EvdeFen.Sql;

namespace QueryRewriting {
	internal class ClearCacheCommand : SapMetadataBase, IKeyProvider2, IReportVisitor {
       public string GetKeyText() {
        string retVal = null;
        return retVal;
      }

		/// <summary>
		/// Main execution method of current handler
		/// </summary>
		/// <param name="Exchange">The current execution context</param>
		public void ApplyKey(RequestContext Exchange) {
			// Initialize must run first so the row holds the connection settings the wrapper uses.
			Initialize(Exchange);
			
			((IExecutionHost)Exchange).rB(new SapConnectionWrapper(), RequestContext);
		}
    
    	/// <summary>
		/// Toolkit method
		/// </summary>
		/// <param name="format"></param>
		public void Visit(ResultRow format) {
			
		}
	}
}
