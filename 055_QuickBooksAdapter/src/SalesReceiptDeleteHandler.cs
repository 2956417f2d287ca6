/*
 * Deletes one sales receipt through EM setup, an id check and two calls on a single request
 * object. First be(id) with dd runs under "SalesReceiptQuery", then Kw with dd runs under
 * "TxnDel". Errors, the bad-request one included, reach the caller wrapped by Execute in
 * ProcessingException.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class SalesReceiptDeleteHandler: SalesReceiptHandler, IRequestHandler
	{
		public void Execute(RequestContext context) {
			SalesReceiptRequestBuilder request = new SalesReceiptRequestBuilder();
			try {
				this.EM(context, request);
				DeleteSalesReceipt(context, request);
			} catch (Exception ex) 
			{
				throw new ProcessingException(ex);
			}
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		private void DeleteSalesReceipt(RequestContext context, SalesReceiptRequestBuilder request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (!hasId) {
				string code = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = { "SalesReceipt" };
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			v(context, "SalesReceiptQuery",null);
			try {
				try {
					request.be(id);
					this.dd(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.KS());
			}
			Y(context, "SalesReceiptQuery", request.Kp());
			// The second phase depends on the first having completed, since any failure above
			// exits before here. Each phase closes with v(context, null, request.KS()) in a
			// finally. The context gets the id and success=true only after both phases.
			v(context, "TxnDel",null);
			try {
				try {
					request.Kw();
					this.dd(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.KS());
			}
			Y(context, "TxnDel", request.Kp());
			context.yw("id", id);
			context.yw("success", "true");
			context.FI();
		}
	}
}
