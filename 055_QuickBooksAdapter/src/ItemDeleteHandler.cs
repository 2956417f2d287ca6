/*
 * Deletes one item by id. Eq prepares a ResponseBuilder, Hq sends it for an ItemQuery after
 * Yt(id), and Hq sends it again for a ListDel after dG(). A failure in the first send prevents the
 * second, and Process wraps every exception in ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class ItemDeleteHandler : QbItemMapper, IRequestHandler {
		public void Process(RequestContext context) {
			ResponseBuilder request = new ResponseBuilder();
			try {
				Eq(context, request);
				DeleteRecord(context, request);
			}
			catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}
		
		/// <summary>
		/// Returns an empty string, so no operation name is given.
		/// </summary>
		public string GetOperationName() {
			string name = "";
			return name;
		}
		
		private void DeleteRecord(RequestContext context, ResponseBuilder request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "ItemQuery", (string) null);
				try {
					request.Yt(id);
					Hq(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so request.dq() is logged through v even when Hq
					// threw.
					v(context, (string) null, request.dq());
				}
				Y(context, "ItemQuery", request.ds());
				// This step is reached only after the query step completes.
				v(context, "ListDel", (string) null);
				try {
					request.dG();
					Hq(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, request.dq());
				}
				Y(context, "ListDel", request.ds());
				// These are written only after both sends succeed, and context.FI() comes after
				// them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"Item"
				};
				// Thrown when StringHelper2.No returns true for the id; {0} becomes "Item".
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
