/*
 * Fetches one transaction's details. Execute sets WarningCodes=500, runs SetParameters before
 * Parameters is read, and applies Ef. It falls back to QueryTransaction only when TryExecuteQuery
 * reports it did not handle the request. QueryTransaction adds optional flags, runs the call and
 * sends the response.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class TxnDetailQueryHandler: QbRequestProcessor, IRequestHandler
	{
		public void Execute(RequestContext context) {
			AddressRecord request = new AddressRecord();
			request.f("WarningCodes=500");
			try {
				SetParameters(context);
				Ef(Parameters, request);
				// When TryExecuteQuery returns true, QueryTransaction is skipped entirely,
				// including its id check.
				bool handled = TryExecuteQuery(request);
				if (!handled) {
					QueryTransaction(Parameters, request);
				}
			} catch (Exception ex) 
			{
				throw new ProcessingException(ex);
			}
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		private void QueryTransaction(RequestContext context, AddressRecord request) {
			string id = context.DZ("id");
			// Unlike the other handlers, this check is explicit: null and "" are rejected, while a
			// value such as " " passes.
			bool flag = id != null && !id.Equals("");
			if (!flag) {
				throw QueryErrorFactory.CreateBadRequest("500", "The id must be specified.", new object[] { });
			}
			// IncludeLineItems=True is added only when StringHelper2.sT returns true for the
			// includelineitems value.
			flag = !StringHelper2.sT(context.DZ("includelineitems"), false);
			if (!flag) {
				request.f("IncludeLineItems=True");
			}
			flag = !StringHelper2.sT(context.DZ(""), false);
			if (!flag) {
				request.f("IncludeLinkedTxns=True");
			}
			// The operation name is built from request.q(). If q() returns "Invoice", v receives
			// "InvoiceQuery".
			v(context, request.q() + "Query",null);
			try {
				try {
					request.n(id);
					VV(request, null);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.E());
			}
			this.SendResponse(context, request, false, "Query");
		}
	}
}
