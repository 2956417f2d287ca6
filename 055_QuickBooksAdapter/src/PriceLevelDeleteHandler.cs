/*
 * Deletes one price level by id. Vn prepares a PriceLevelBuilder, db sends it for a
 * PriceLevelQuery after R(id), and db sends it again for a ListDel after B(). The two steps run in
 * that order, and Process turns any exception into ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class PriceLevelDeleteHandler : PriceLevelBase, IRequestHandler {
		public void Process(RequestContext context) {
			PriceLevelBuilder request = new PriceLevelBuilder();
			try {
				Vn(context, request);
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
		
		private void DeleteRecord(RequestContext context, PriceLevelBuilder request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "PriceLevelQuery", (string) null);
				try {
					request.R(id);
					db(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so request.v() is passed to v even when db threw.
					v(context, (string) null, request.v());
				}
				Y(context, "PriceLevelQuery", request.t());
				// The ListDel step starts only after the query step completes without an
				// exception.
				v(context, "ListDel", (string) null);
				try {
					request.B();
					db(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, request.v());
				}
				Y(context, "ListDel", request.t());
				// These are written only after both sends succeed, and context.FI() follows them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"PriceLevel"
				};
				// Reached when StringHelper2.No returns true for the id; the message becomes "…ID
				// of the PriceLevel you want to delete."
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
