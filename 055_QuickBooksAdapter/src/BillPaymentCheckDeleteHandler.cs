/*
 * Deletes one bill payment paid by check. EV prepares a BillPaymentData, wf(0) is set, a
 * BillPaymentCheckQuery step sends the payment after wN(id), and a TxnDel step sends it again
 * after mF(). Failures stop the sequence and leave Process wrapped in ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class BillPaymentCheckDeleteHandler : BillPaymentBase, IRequestHandler {
		public void Process(RequestContext context) {
			BillPaymentData payment = new BillPaymentData();
			try {
				EV(context, payment);
				DeleteRecord(context, payment);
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
		
		private void DeleteRecord(RequestContext context, BillPaymentData payment) {
			// The credit-card handler passes 1 here. Apart from that and the query name, the two
			// handlers match.
			payment.wf(0);
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "BillPaymentCheckQuery", (string) null);
				try {
					payment.wN(id);
					Y(payment);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so payment.mm() is logged through v even on a failed
					// send.
					v(context, (string) null, payment.mm());
				}
				Y(context, "BillPaymentCheckQuery", payment.mU());
				v(context, "TxnDel", (string) null);
				try {
					payment.mF();
					Y(payment);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, payment.mm());
				}
				Y(context, "TxnDel", payment.mU());
				// These values are written only after both sends succeed, and context.FI() follows
				// them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"BillPayment"
				};
				// Reached when StringHelper2.No returns true for the id; the message becomes "…ID
				// of the BillPayment you want to delete."
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
