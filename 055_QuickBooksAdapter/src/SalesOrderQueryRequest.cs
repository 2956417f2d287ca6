/*
 * Handles a single-record lookup. Execute configures a SalesOrderRequestBuilder, initializes it
 * and enables line items. GetRecord validates "id", sets the transaction ID and calls
 * ExecuteSalesOrderQuery, logging before and after. WriteResponse emits the result.
 */
using System;
namespace QuickBooksAdapter
{
	class SalesOrderQueryRequest : SalesOrderAdapter, IRequestHandler
	{
		
		public void Execute(RequestContext context)
		{
			SalesOrderRequestBuilder request = new SalesOrderRequestBuilder();
			request.Config("WarningCodes=500");
			this.InitializeSalesOrderRequest(context, request);
			request.SetIncludeLineItems(true);
			this.GetRecord(context, request);
		}
		
		public string GetEmptyBody() { string body = ""; return body; }

		private void GetRecord(RequestContext context, SalesOrderRequestBuilder request)
		{ 
			string id = context.GetInput("id");
			string code, message;
			// A missing or empty id throws before any logging, with an error naming SalesOrder.
			if (StringHelper2.IsNullOrEmpty(id)) 
			{ 
				code = "500"; 
				message = "Please enter the ID of the {0} you want to retrieve."; 
				throw QueryErrorFactory.CreateBadRequest(code, message, "SalesOrder");
			}
			
			this.LogRequest(context, "SalesOrderQuery", null);
			try 
			{ 
				request.SetTxnId(context.GetInput("id"));
				this.ExecuteSalesOrderQuery(request);
			} 
			catch (Exception ex) 
			{ 
				throw new ProcessingException(ex); 
			} 
			finally 
			{ 
				this.LogRequest(context, null, request.GetLastRequest()); 
			}
			
			this.LogResponse(context, "SalesOrderQuery", null);
			this.WriteResponse(context, request);
		}	
	}
}
