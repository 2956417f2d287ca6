/*
 * Deletes one customer by id. En prepares a CustomerQueryBuilder, f sends it for a CustomerQuery
 * after Yt(id), and f sends it again for a ListDel after lI(). The list-style "ListDel" name is
 * used here where transaction handlers use "TxnDel"; every exception reaches the caller as a
 * ProcessingException from Process.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class CustomerDeleteHandler : CustomerRequestBuilder, IRequestHandler {
		public void Process(RequestContext context) {
			CustomerQueryBuilder request = new CustomerQueryBuilder();
			try {
				En(context, request);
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
		
		private void DeleteRecord(RequestContext context, CustomerQueryBuilder request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "CustomerQuery", (string) null);
				try {
					request.Yt(id);
					f(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so request.wt() reaches v even after a failed send.
					v(context, (string) null, request.wt());
				}
				Y(context, "CustomerQuery", request.wp());
				// The ListDel step runs only after the query step completes without an exception.
				v(context, "ListDel", (string) null);
				try {
					request.lI();
					f(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, request.wt());
				}
				Y(context, "ListDel", request.wp());
				// The id and success "true" are written only after both sends succeed, and
				// context.FI() follows them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"Customer"
				};
				// Taken when StringHelper2.No returns true for the id; {0} is "Customer".
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
