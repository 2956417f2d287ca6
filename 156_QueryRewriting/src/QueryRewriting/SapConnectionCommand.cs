using System.Web;
using EvdeFen.Sql;

namespace QueryRewriting {
	internal class SapConnectionCommand : SapConnectionBase, IKeyProvider2 {
       public string GetKeyText() {
        string retVal = "";
        return retVal;
      }

		/// <summary>
		/// Main method of current handler
		/// </summary>
		/// <param name="Exchange">The current execution context</param>
		public void ApplyKey(RequestContext Exchange) {
			try {
				Connect(Exchange);
				// Connects only when the client is not already connected.
				if (!client.MD()) {
					client.Connect();
				}
			}
			catch (LogException) {
				// When a remote URL is configured and an error code was recorded, the error code
				// and message replace the original exception.
				if (hasError && !StringUtil2.CZ(Exchange.aa("RFCUrl"))) {
					throw SapMessages.CreateError("ERROR: {0}. Message: {1}", new object[] { errorCode, errorMessage });
				}
				throw; 
			}
			finally {
				// The client is disconnected unless the connection holds on to it, so a
				// transaction's client stays open.
				if (!HasClient(connection)) {
					client.Disconnect();
				}
			}
		}
	}

}
