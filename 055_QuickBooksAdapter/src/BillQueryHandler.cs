/*
 * Fetches one bill by id. Execute builds BillQueryOptions with WarningCodes=500, applies the EE
 * setup, then sets se(true) before GetBill runs. GetBill throws a code-500 bad-request error when
 * the id fails the StringHelper2.No check; otherwise it calls v(request) and writes the response.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class BillQueryHandler: BillRequestWriter, IRequestHandler
	{
		public void Execute(RequestContext context) {
			BillQueryOptions request = new BillQueryOptions();
			request.ed("WarningCodes=500");
			this.EE(context, request);
			request.se(true);
			this.GetBill(context, request);
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		private void GetBill(RequestContext context, BillQueryOptions request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (!hasId) {
				string code = "500";
				string message = "Please enter the ID of the {0} you want to retrieve.";
				object[] args = { "Bill" };
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			v(context, "BillQuery",null);
			// The closing v call with request.wA() sits in finally, so it runs whether or not the
			// call succeeds. Errors are rethrown as ProcessingException.
			try {
				try {
					request.eR(context.DZ("id"));
					v(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.wA());
			}
			Y(context, "BillQuery", null);
			WriteResponse(context, request);
		}
	}
}
