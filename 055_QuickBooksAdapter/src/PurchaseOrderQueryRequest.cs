/*
 * Handles a single-record lookup. Execute configures a BillRequestBuilder, has the base class
 * initialize it and turns on line items. GetRecord validates "id", sets the transaction ID and
 * calls ExecutePurchaseOrderQuery, logging before and after. ExportDefault writes the result.
 */
using System;
namespace QuickBooksAdapter
{
	class PurchaseOrderQueryRequest : PurchaseOrderAdapter, IRequestHandler
	{
		//get purchase order
		public void Execute(RequestContext context)
		{
			BillRequestBuilder request = new BillRequestBuilder();
			request.Config("WarningCodes=500");
			this.InitializePurchaseOrderRequest(context, request);
			request.SetIncludeLineItems(true);
			this.GetRecord(context, request);
		}

		public string GetEmptyBody() { string body = ""; return body; }

		private void GetRecord(RequestContext context, BillRequestBuilder request)
		{ 
			string id = context.GetInput("id");
			string code, message;
			// A missing or empty id throws before any logging, with an error naming PurchaseOrder.
			if (StringHelper2.IsNullOrEmpty(id)) 
			{ 
				code = "500"; 
				message = "Please enter the ID of the {0} you want to retrieve."; 
				throw QueryErrorFactory.CreateBadRequest(code, message, "PurchaseOrder");
			}
			
			this.LogRequest(context, "PurchaseOrderQuery", null);
			try 
			{ 
				request.SetTxnId(context.GetInput("id"));
				this.ExecutePurchaseOrderQuery(request);
			} 
			catch (Exception ex) 
			{ 
				throw new ProcessingException(ex); 
			} 
			finally
			{ 
				this.LogRequest(context, null, request.GetLastRequest()); 
			}
			
			this.LogResponse(context, "PurchaseOrderQuery", null);
			this.ExportDefault(context, request);
		}
	}
}
