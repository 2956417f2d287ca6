/*
 * Handles a single-record lookup. Execute configures and initializes a SalesReceiptRequestBuilder.
 * GetRecord checks "id", sets the transaction ID, calls ExecuteSalesReceiptQuery with logging
 * before and after, and hands the result to ProcessAllFields.
 */
using System;
namespace QuickBooksAdapter
{
	class SalesReceiptQueryRequest : SalesReceiptHandler, IRequestHandler
	{
		
		public void Execute(RequestContext context)
		{
			SalesReceiptRequestBuilder request = new SalesReceiptRequestBuilder();
			request.Config("WarningCodes=500");
			this.InitializeSalesReceiptRequest(context, request);
			this.GetRecord(context, request);
		}
		
		public string GetEmptyBody() { string body = ""; return body; }
		
		private void GetRecord(RequestContext context, SalesReceiptRequestBuilder request)
		{ 
			string id = context.GetInput("id");
			string code, message;
			// A missing or empty id throws before any logging. The error names "SalesReceipts", in
			// the plural.
			if (StringHelper2.IsNullOrEmpty(id)) 
			{ 
				code = "500"; 
				message = "Please enter the ID of the {0} you want to retrieve."; 
				throw QueryErrorFactory.CreateBadRequest(code, message, "SalesReceipts");
			}
			
			this.LogRequest(context, "SalesReceiptQuery", null);
			try 
			{ 
				request.SetTxnId(context.GetInput("id"));
				this.ExecuteSalesReceiptQuery(request);
			} 
			catch (Exception ex) 
			{ 
				throw new ProcessingException(ex); 
			} 
			finally 
			{ 
				this.LogRequest(context, null, request.GetLastRequest()); 
			}
			
			this.LogResponse(context, "SalesReceiptQuery", null);
			this.ProcessAllFields(context, request);
		}
	}
}
