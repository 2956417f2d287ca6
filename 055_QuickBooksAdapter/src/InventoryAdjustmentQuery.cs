/*
 * Looks up one InventoryAdjustment by the id in the request context. ProcessRequest prepares an
 * InvoiceRequestEnvelope with WarningCodes=500 and Ey. QueryById rejects a missing id with a
 * bad-request error naming InventoryAdjustment, then runs wf and Hm between two v calls.
 */
using System;

namespace QuickBooksAdapter
{
	internal class InventoryAdjustmentQuery : TransactionRequestMapper, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			InvoiceRequestEnvelope request = new InvoiceRequestEnvelope();
			request.wO("WarningCodes=500");
			this.Ey(context, request);
			this.QueryById(context, request);
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}

		private void QueryById(RequestContext context, InvoiceRequestEnvelope request)
		{
			string id = context.DZ("id");
			if (StringHelper2.No(id))
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to retrieve.";
				object[] args = new object[1];
				args[0] = "InventoryAdjustment";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			this.v(context, "InventoryAdjustmentQuery", null);
			try
			{
				request.wf(context.DZ("id"));
				this.Hm(request);
			}
			catch (System.Exception ex)
			{
				throw new ProcessingException(ex);
			}
			finally
			{
				this.v(context, null, request.q());
			}
			this.Y(context, "InventoryAdjustmentQuery", null);
			// Reached only after Y, which itself runs only when wf and Hm did not throw; all
			// failures were rethrown as ProcessingException.
			this.WriteAllItems(context, request);
		}
	}
}
