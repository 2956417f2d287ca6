/*
 * Processes every connectionguid value in the request. For each value with a matching key in gig,
 * it casts the stored entry to QueryBatch and passes it to Hg with the guid. Values with no
 * matching key are skipped without any error.
 */
using Microsoft.VisualBasic.CompilerServices;
namespace QuickBooksAdapter {
	internal class CloseConnectionHandler : BaseRequestBuilder, IRequestHandler {
		public void Process(RequestContext context) {
			// context.DV gives the loop bound, and each index from 0 up to that bound is handed to
			// yb. A count of zero means nothing runs.
			int count = context.DV("connectionguid");
			for (int index = 0; index < count; index++) {
				string guid = context.yb("connectionguid", index);
				bool exists = gig.ContainsKey(guid);
				if (exists) {
					QueryBatch batch = (QueryBatch) gig.J(guid);
					Hg(context, batch, guid);
				}
			}
		}
		
		/// <summary>
		/// Returns an empty string, so no operation name is given.
		/// </summary>
		public string GetOperationName() {
			string name = "";
			return name;
		}
	}
}
