/*
 * Deletes one received payment in two calls on the same request object. First it looks the payment
 * up by id under "ReceivePaymentQuery", then it deletes it under "TxnDel". Execute applies the EW
 * setup and wraps every failure, including the bad-request error and inner ProcessingException, in
 * another ProcessingException. On success it writes the id and success=true.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class ReceivePaymentDeleteHandler: ReceivePaymentResponseBase, IRequestHandler
	{
		public void Execute(RequestContext context) {
			ReceivePaymentRequestBuilder request = new ReceivePaymentRequestBuilder();
			try {
				EW(context, request);
				DeleteReceivePayment(context, request);
			} catch (Exception ex) 
			{
				throw new ProcessingException(ex);
			}
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		private void DeleteReceivePayment(RequestContext context, ReceivePaymentRequestBuilder request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (!hasId) {
				string code = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = { "ReceivePayment" };
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			v(context, "ReceivePaymentQuery",null);
			try {
				try {
					request.yT(id);
					dg(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.JY());
			}
			Y(context, "ReceivePaymentQuery", request.JB());
			// The delete phase starts only after the query phase returns without throwing. Jx
			// takes no id, so it works on the request object the first phase used. A failed lookup
			// therefore stops before any delete.
			v(context, "TxnDel",null);
			try {
				try {
					request.Jx();
					dg(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.JY());
			}
			Y(context, "TxnDel", request.JB());
			context.yw("id", id);
			context.yw("success", "true");
			context.FI();
		}
	}
}
