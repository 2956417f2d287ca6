/*
 * Fetches one bill payment by its id. Execute builds a BillPaymentData with WarningCodes=500 and
 * applies the EV setup. GetBillPayment throws a code-500 bad-request error when StringHelper2.No
 * holds for the id. Otherwise it runs the call and exports the payment with a success message.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class BillPaymentCheckQueryHandler: BillPaymentBase, IRequestHandler
	{
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		public void Execute(RequestContext context) {
			BillPaymentData request = new BillPaymentData();
			request.wu("WarningCodes=500");
			EV(context, request);
			this.GetBillPayment(context, request);
		}
		
		private void GetBillPayment(RequestContext context, BillPaymentData request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (!hasId) {
				string code = "500";
				string message = "Please enter the ID of the {0} you want to retrieve.";
				object[] args = { "BillPayment" };
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			v(context, "BillPaymentCheckQuery",null);
			// The outer finally makes the closing v call run even when the call throws. Any
			// failure reaches the caller wrapped in ProcessingException, and the trailing Y call
			// and export are then skipped.
			try {
				try {
					request.wN(context.DZ("id"));
					Y(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.mm());
			}
			Y(context, "BillPaymentCheckQuery", null);
			this.ExportPayment(context, request, "Get BillPayment Success.");
		}
	}
}
