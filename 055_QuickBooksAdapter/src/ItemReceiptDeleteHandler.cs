/*
 * Deletes one item receipt by id. Vg prepares a RequestMessage, dW sends it for an
 * ItemReceiptQuery after eq(id), and dW sends it again after sL() under the name "TxtDel". Any
 * exception ends the sequence, and Process rethrows it as a ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class ItemReceiptDeleteHandler : ItemReceiptXmlBuilder, IRequestHandler {
		public void Process(RequestContext context) {
			RequestMessage request = new RequestMessage();
			try {
				Vg(context, request);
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
		
		private void DeleteRecord(RequestContext context, RequestMessage request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "ItemReceiptQuery", (string) null);
				try {
					request.eq(id);
					dW(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so request.ss() reaches v even after a failed send.
					v(context, (string) null, request.ss());
				}
				Y(context, "ItemReceiptQuery", request.sX());
				// The second step is logged as "TxtDel" in both v and Y. It starts only if the
				// query step raised nothing.
				v(context, "TxtDel", (string) null);
				try {
					request.sL();
					dW(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, request.ss());
				}
				Y(context, "TxtDel", request.sX());
				// These are written only after both sends succeed, and context.FI() follows them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"ItemReceipt"
				};
				// Taken when StringHelper2.No returns true for the id; {0} is "ItemReceipt".
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
