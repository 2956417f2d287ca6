/*
 * Deletes one purchase order by id. Ej prepares a BillRequestBuilder, HY sends it for a
 * PurchaseOrderQuery after ly(id), and HY sends it again for a TxnDel after sx(). Failures stop
 * the sequence and leave Process wrapped in ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class PurchaseOrderDeleteHandler : PurchaseOrderAdapter, IRequestHandler {
		public void Process(RequestContext context) {
			BillRequestBuilder request = new BillRequestBuilder();
			try {
				Ej(context, request);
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
		
		private void DeleteRecord(RequestContext context, BillRequestBuilder request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "PurchaseOrderQuery", (string) null);
				try {
					request.ly(id);
					HY(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so request.R() reaches v even after a failed send.
					v(context, (string) null, request.R());
				}
				Y(context, "PurchaseOrderQuery", request.si());
				// This step is reached only when the query step raised nothing.
				v(context, "TxnDel", (string) null);
				try {
					request.sx();
					HY(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, request.R());
				}
				Y(context, "TxnDel", request.si());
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
"PurchaseOrder"
				};
				// Thrown when StringHelper2.No returns true for the id; {0} becomes
				// "PurchaseOrder".
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
