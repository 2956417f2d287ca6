/*
 * Deletes one inventory adjustment by id. Ey prepares an InvoiceRequestEnvelope, Hm sends it for
 * an InventoryAdjustmentQuery after wf(id), and Hm sends it again for a TxnDel after Sd(). Any
 * exception stops the sequence, and Process rethrows it as a ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class InventoryAdjustmentDeleteHandler : TransactionRequestMapper, IRequestHandler {
		public void Process(RequestContext context) {
			InvoiceRequestEnvelope request = new InvoiceRequestEnvelope();
			try {
				Ey(context, request);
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
		
		private void DeleteRecord(RequestContext context, InvoiceRequestEnvelope request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "InventoryAdjustmentQuery", (string) null);
				try {
					request.wf(id);
					Hm(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so request.q() is passed to v even when Hm threw.
					v(context, (string) null, request.q());
				}
				Y(context, "InventoryAdjustmentQuery", request.l());
				// This step begins only after the query step completes without an exception.
				v(context, "TxnDel", (string) null);
				try {
					request.Sd();
					Hm(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, request.q());
				}
				Y(context, "TxnDel", request.l());
				// These values are written only after both sends succeed, and context.FI() comes
				// after them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"InventoryAdjustment"
				};
				// Reached when StringHelper2.No returns true for the id; the message becomes
				// "Please enter the ID of the InventoryAdjustment you want to delete."
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
