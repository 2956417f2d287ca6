/*
 * Deletes one invoice by id. EC prepares a QbxmlMessage, Hf sends it for an InvoiceQuery after
 * fP(id), and Hf sends it again for a TxnDel after Ul(). Exceptions stop the sequence and reach
 * the caller wrapped in ProcessingException by Process.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class InvoiceDeleteHandler : InvoiceQbxmlMapper, IRequestHandler {
		public void Process(RequestContext context) {
			QbxmlMessage message = new QbxmlMessage();
			try {
				EC(context, message);
				DeleteRecord(context, message);
			}
			catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}
		
		/// <summary>
		/// Returns an empty string, so this handler gives no operation name.
		/// </summary>
		public string GetOperationName() {
			string name = "";
			return name;
		}
		
		private void DeleteRecord(RequestContext context, QbxmlMessage message) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "InvoiceQuery", (string) null);
				try {
					message.fP(id);
					Hf(message);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so message.mc() reaches v even after a failed send.
					v(context, (string) null, message.mc());
				}
				Y(context, "InvoiceQuery", message.mj());
				// The TxnDel step runs only if the query step above raised nothing.
				v(context, "TxnDel", (string) null);
				try {
					message.Ul();
					Hf(message);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, message.mc());
				}
				Y(context, "TxnDel", message.mj());
				// These are written only after both sends succeed, and context.FI() follows them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string errorMessage = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"Invoice"
				};
				// Taken when StringHelper2.No returns true for the id; {0} becomes "Invoice".
				throw QueryErrorFactory.CreateBadRequest(statusCode, errorMessage, args);
			}
		}
	}
}
