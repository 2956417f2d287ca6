/*
 * Derives from dsF, passing null and the given connection to its base, and overrides pHy to return
 * a WFP.
 */
namespace dds240O {
    using System.Data.Common;
    using System.Transactions;
    
    internal sealed class WFd : dsF {
    
        public WFd(object connection) : 
                base(null, connection) {
        }
        
        #region factory objects
        
        protected internal override dUy pHy() {
        	// Each call builds a new WFP from false and this instance; nothing is cached between
        	// calls.
        	dUy factory = new WFP(false, this);
            return factory;
        }
        
        #endregion
    }
}
