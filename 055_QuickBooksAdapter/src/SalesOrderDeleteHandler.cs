/*
 * Deletes one sales order. Execute applies the EP setup, then DeleteSalesOrder validates the id
 * and runs two calls on one request: Qe(id) with dH under "SalesOrderQuery", then Nz with dH under
 * "TxnDel". Any exception is wrapped in ProcessingException, once inside and again in Execute.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class SalesOrderDeleteHandler: SalesOrderAdapter, IRequestHandler
	{
		public void Execute(RequestContext context) {
			SalesOrderRequestBuilder request = new SalesOrderRequestBuilder();
			try {
				EP(context, request);
				this.DeleteSalesOrder(context, request);
			} catch (Exception ex) 
			{
				throw new ProcessingException(ex);
			}
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		private void DeleteSalesOrder(RequestContext context, SalesOrderRequestBuilder request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (!hasId) {
				string code = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = { "SalesOrder" };
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			v(context, "SalesOrderQuery",null);
			try {
				try {
					request.Qe(id);
					this.dH(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.NK());
			}
			Y(context, "SalesOrderQuery", request.NQ());
			// The delete step runs only if the lookup succeeded, because an exception there leaves
			// the method. Nz gets no arguments and acts on the same request instance. The id and
			// success=true are written only after both steps.
			v(context, "TxnDel",null);
			try {
				try {
					request.Nz();
					this.dH(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.NK());
			}
			Y(context, "TxnDel", request.NQ());
			context.yw("id", id);
			context.yw("success", "true");
			context.FI();
		}
	}
}
