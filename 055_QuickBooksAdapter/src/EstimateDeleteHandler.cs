/*
 * Deletes one estimate by id. Eu prepares a RequestEnvelopeItem, HK sends it for an EstimateQuery
 * after Qr(id), and HK sends it again for a TxnDel after wN(). An exception ends the sequence
 * early and leaves Process as a ProcessingException that wraps the inner ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class EstimateDeleteHandler : EstimateAdapter, IRequestHandler {
		public void Process(RequestContext context) {
			RequestEnvelopeItem request = new RequestEnvelopeItem();
			try {
				Eu(context, request);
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
		
		private void DeleteRecord(RequestContext context, RequestEnvelopeItem request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "EstimateQuery", (string) null);
				try {
					request.Qr(id);
					HK(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so request.we() is logged through v even when HK
					// threw.
					v(context, (string) null, request.we());
				}
				Y(context, "EstimateQuery", request.wA());
				// This step runs only if the query step above completed.
				v(context, "TxnDel", (string) null);
				try {
					request.wN();
					HK(request);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, request.we());
				}
				Y(context, "TxnDel", request.wA());
				// These are written only after both sends succeed, and context.FI() follows them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"Estimate"
				};
				// Thrown when StringHelper2.No returns true for the id; {0} becomes "Estimate".
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
