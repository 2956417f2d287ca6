/*
 * Deletes one statement charge. Execute applies the Ek setup, then DeleteStatementCharge checks
 * the id and runs two phases on the same request. Op(id) with ds runs under "ChargeQuery", then qn
 * with ds runs under "TxnDel". All exceptions end up wrapped in ProcessingException by Execute.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class StatementChargeDeleteHandler: StatementChargeMapper, IRequestHandler
	{
		public void Execute(RequestContext context) {
			ChargeRequestBuilder request = new ChargeRequestBuilder();
			try {
				Ek(context, request);
				DeleteStatementCharge(context, request);
			} catch (Exception ex) 
			{
				throw new ProcessingException(ex);
			}
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		private void DeleteStatementCharge(RequestContext context, ChargeRequestBuilder request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (!hasId) {
				string code = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = { "StatementCharge" };
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			v(context, "ChargeQuery",null);
			try {
				try {
					request.Op(id);
					ds(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.qi());
			}
			Y(context, "ChargeQuery", request.qq());
			// qn takes no id and is called on the request object that Op(id) filled, so this order
			// cannot be swapped. A failure in the lookup stops the method before the delete runs.
			v(context, "TxnDel",null);
			try {
				try {
					request.qn();
					ds(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.qi());
			}
			Y(context, "TxnDel", request.qq());
			context.yw("id", id);
			context.yw("success", "true");
			context.FI();
		}
	}
}
