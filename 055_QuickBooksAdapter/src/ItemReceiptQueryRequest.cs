/*
 * Handles a single-record lookup. Execute configures a RequestMessage, has the base class
 * initialize it and asks for line items to be included. GetRecord then checks "id", sets it as the
 * transaction ID and calls ExecuteItemReceiptQuery, logging before and after. ReadResponse emits
 * the result.
 */
using System;
namespace QuickBooksAdapter
{
	class ItemReceiptQueryRequest : ItemReceiptXmlBuilder, IRequestHandler
	{
		
		public void Execute(RequestContext context)
		{
			RequestMessage request = new RequestMessage();
			request.Config("WarningCodes=500");
			this.InitializeItemReceiptRequest(context, request);
			request.SetIncludeLineItems(true);
			this.GetRecord(context, request);
		}
		
		public string GetEmptyBody() 
		{ 
			string body = "";
			return body; 
		}
		
		private void GetRecord(RequestContext context, RequestMessage request)
		{
			string id = context.GetInput("id");
			string code, message;
			// A missing or empty id throws before any logging, with an error naming ItemReceipt.
			if (StringHelper2.IsNullOrEmpty(id)) 
			{ 
				code = "500"; 
				message = "Please enter the ID of the {0} you want to retrieve."; 
				throw QueryErrorFactory.CreateBadRequest(code, message, "ItemReceipt");
			}
			
			this.LogRequest(context, "ItemReceiptQuery", null);
			try 
			{ 
				request.SetTxnId(context.GetInput("id"));
				this.ExecuteItemReceiptQuery(request);
			} 
			catch (Exception ex) 
			{ 
				throw new ProcessingException(ex); 
			} 
			finally 
			{ 
				this.LogRequest(context, null, request.GetLastRequest()); 
			}
			
			this.LogResponse(context, "ItemReceiptQuery", null);
			this.ReadResponse(context, request);
		}
	}
}
