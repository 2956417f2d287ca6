/*
 * Handles a single-record lookup. Execute configures a QbTxnWriter, initializes it and enables
 * line items. GetRecord validates "id", sets the transaction ID and calls
 * ExecuteVendorCreditQuery, logging before and after. WriteLinkedTxns then emits the result.
 */
using System;
namespace QuickBooksAdapter
{
	class VendorCreditQueryRequest : VendorCreditRequestBuilder, IRequestHandler
	{
		
		public void Execute(RequestContext context)
		{	
			QbTxnWriter request = new QbTxnWriter();
			request.Config("WarningCodes=500");
			this.InitializeVendorCreditRequest(context, request);
			request.SetIncludeLineItems(true);
			this.GetRecord(context, request);
		}
		
		public string GetEmptyBody() { string body = ""; return body; }
		
		private void GetRecord(RequestContext context, QbTxnWriter request)
		{ 
			string id = context.GetInput("id");
			string code, message;
			// A missing or empty id throws before any logging, with an error naming VendorCredit.
			if (StringHelper2.IsNullOrEmpty(id)) 
			{ 
				code = "500"; 
				message = "Please enter the ID of the {0} you want to retrieve."; 
				throw QueryErrorFactory.CreateBadRequest(code, message, "VendorCredit");
			}
			
			this.LogRequest(context, "VendorCreditQuery", null);
			try 
			{ 
				request.SetTxnId(context.GetInput("id"));
				this.ExecuteVendorCreditQuery(request);
			} 
			catch (Exception ex) 
			{ 
				throw new ProcessingException(ex); 
			} 
			finally 
			{ 
				this.LogRequest(context, null, request.GetLastRequest()); 
			}
			
			this.LogResponse(context, "VendorCreditQuery", null);
			this.WriteLinkedTxns(context, request);
		}
	}
}
