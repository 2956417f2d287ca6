/*
 * Deletes one journal entry by id. Es prepares the request object, Hv sends it for a
 * JournalEntryQuery after TH(id), and Hv sends it again for a TxnDel after O(). Each step is
 * logged by v before and after sending and by Y when it finishes, and Process turns all exceptions
 * into ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class JournalEntryDeleteHandler : JournalEntryRequestBase, IRequestHandler {
		public void Process(RequestContext context) {
			IRequestBuilder request = new IRequestBuilder();
			try {
				Es(context, request);
				DeleteRecord(context, request);
			}
			catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}
		
		/// <summary>
		/// Returns an empty string, so this handler reports no operation name.
		/// </summary>
		public string GetOperationName() {
			string name = "";
			return name;
		}
		
		private void DeleteRecord(RequestContext context, IRequestBuilder request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "JournalEntryQuery", (string) null);
				try {
					request.TH(id);
					Hv(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so request.v() reaches v even after a failed send.
					v(context, (string) null, request.v());
				}
				Y(context, "JournalEntryQuery", request.K());
				// The TxnDel step is reached only when the query step raised nothing.
				v(context, "TxnDel", (string) null);
				try {
					request.O();
					Hv(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, request.v());
				}
				Y(context, "TxnDel", request.K());
				// These are written only after both sends succeed, and context.FI() follows them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"JournalEntry"
				};
				// Taken when StringHelper2.No returns true for the id; {0} is "JournalEntry".
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
