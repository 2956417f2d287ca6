/*
 * Handles the single connectionguid value. When it is present in gig, the stored QueryBatch is
 * passed to Hg with the guid. Otherwise the method returns without doing anything.
 */
using Microsoft.VisualBasic.CompilerServices;
namespace QuickBooksAdapter {
	internal class ConnectionGuidHandler : BaseRequestBuilder, IRequestHandler {
		public void Process(RequestContext context) {
			string guid = context.DZ("connectionguid");
			// The || stops early, so gig.ContainsKey is not called when StringHelper2.No returns
			// true for the guid.
			bool missing = (
			  StringHelper2.No(guid) || 
			  !gig.ContainsKey(guid)
			);
			if (!missing) {
				QueryBatch batch = (QueryBatch) gig.J(guid);
				Hg(context, batch, guid);
			}
		}
		
		/// <summary>
		/// Returns an empty string, so this handler reports no operation name.
		/// </summary>
		public string GetOperationName() {
			string name = "";
			return name;
		}
	}
}
