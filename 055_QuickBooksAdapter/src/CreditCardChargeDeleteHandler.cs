/*
 * Deletes one credit card charge by id. El prepares a ChargeQueryRequest, a CreditCardChargeQuery
 * step sends it through z after bX(id), and a TxnDel step sends it again after wC(). Any exception
 * stops the sequence and leaves Process as a ProcessingException, which wraps ones already wrapped
 * inside DeleteRecord.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class CreditCardChargeDeleteHandler : TransactionXmlBuilder, IRequestHandler {
		public void Process(RequestContext context) {
			ChargeQueryRequest request = new ChargeQueryRequest();
			try {
				El(context, request);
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
		
		private void DeleteRecord(RequestContext context, ChargeQueryRequest request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "CreditCardChargeQuery", (string) null);
				try {
					request.bX(id);
					z(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so request.wI() is passed to v even when z threw.
					v(context, (string) null, request.wI());
				}
				Y(context, "CreditCardChargeQuery", request.wj());
				// The TxnDel step is reached only after the query step completes without an
				// exception.
				v(context, "TxnDel", (string) null);
				try {
					request.wC();
					z(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, request.wI());
				}
				Y(context, "TxnDel", request.wj());
				// These are written only after both sends succeed, and context.FI() follows them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"CreditCardCharge"
				};
				// Taken when StringHelper2.No returns true for the id; the message becomes "…ID of
				// the CreditCardCharge you want to delete."
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
