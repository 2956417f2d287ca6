/*
 * Deletes one vendor credit. Execute applies the Ei setup. DeleteVendorCredit checks the id, then
 * runs ba(id) with dt under "VendorCreditQuery", and TH with dt under "TxnDel". Both phases use
 * one QbTxnWriter. Any exception reaching Execute, including ProcessingException, is wrapped
 * again.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class VendorCreditDeleteHandler: VendorCreditRequestBuilder, IRequestHandler
	{
		public void Execute(RequestContext context) {
			QbTxnWriter request = new QbTxnWriter();
			try {
				this.Ei(context, request);
				DeleteVendorCredit(context, request);
			} catch (Exception ex) 
			{
				throw new ProcessingException(ex);
			}
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		private void DeleteVendorCredit(RequestContext context, QbTxnWriter request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (!hasId) {
				string code = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = { "VendorCredit" };
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			v(context, "VendorCreditQuery",null);
			try {
				try {
					request.ba(id);
					this.dt(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.d());
			}
			Y(context, "VendorCreditQuery", request.m());
			// The delete starts only after the lookup returned normally. TH takes no id, so it
			// relies on the same request instance that ba(id) set. Each phase calls v with
			// request.d() in a finally, even on failure.
			v(context, "TxnDel",null);
			try {
				try {
					request.TH();
					this.dt(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.d());
			}
			Y(context, "TxnDel", request.m());
			context.yw("id", id);
			context.yw("success", "true");
			context.FI();
		}
	}
}
