/*
 * Deletes one bill by id. EE prepares a BillQueryOptions, a BillQuery step sends it after
 * request.eR(id), and a TxnDel step sends it again after request.wr(). Process wraps every
 * exception from these steps in ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class BillDeleteHandler : BillRequestWriter, IRequestHandler {
		public void Process(RequestContext context) {
			BillQueryOptions request = new BillQueryOptions();
			try {
				EE(context, request);
				DeleteRecord(context, request);
			}
			catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}
		
		/// <summary>
		/// Returns an empty string, so no operation name is reported.
		/// </summary>
		public string GetOperationName() {
			string name = "";
			return name;
		}
		
		private void DeleteRecord(RequestContext context, BillQueryOptions request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "BillQuery", (string) null);
				try {
					request.eR(id);
					v(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so request.wA() reaches v even when v(request) threw.
					v(context, (string) null, request.wA());
				}
				Y(context, "BillQuery", request.wH());
				// The TxnDel step is reached only if the query step raised nothing.
				v(context, "TxnDel", (string) null);
				try {
					request.wr();
					v(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, request.wA());
				}
				Y(context, "TxnDel", request.wH());
				// The id and success "true" are written, and then context.FI() is called, only
				// after both sends succeed.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				// Taken when StringHelper2.No returns true for the id; "Bill" fills {0} in the
				// message.
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to delete.", new object[1] {
"Bill"
				});
			}
		}
	}
}
