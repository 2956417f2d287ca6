/*
 * Handles a single-record lookup. Execute configures and initializes a
 * ReceivePaymentRequestBuilder. GetRecord checks "id", sets the transaction ID, calls
 * ExecuteReceivePaymentQuery and logs around it. ReadPayments then emits the records along with a
 * success message.
 */
using System;
namespace QuickBooksAdapter
{
	class ReceivePaymentQueryRequest : ReceivePaymentResponseBase, IRequestHandler
	{	
		public string GetEmptyBody() { string body = ""; return body; }

		public void Execute(RequestContext context)
		{
			ReceivePaymentRequestBuilder request = new ReceivePaymentRequestBuilder();
			request.Config("WarningCodes=500");
			this.InitializeReceivePaymentRequest(context, request);
			this.GetRecord(context, request);
		}

		private void GetRecord(RequestContext context, ReceivePaymentRequestBuilder request)
		{ 
			string id = context.GetInput("id");
			string code, message;
			// A missing or empty id throws before any logging or query, with an error naming
			// ReceivePayment.
			if (StringHelper2.IsNullOrEmpty(id)) 
			{ 
				code = "500"; 
				message = "Please enter the ID of the {0} you want to retrieve."; 
				throw QueryErrorFactory.CreateBadRequest(code, message, "ReceivePayment");
			}
			
			this.LogRequest(context, "ReceivePaymentQuery", null);
			try 
			{ 
				request.SetTxnId(context.GetInput("id"));
				this.ExecuteReceivePaymentQuery(request);
			} 
			catch (Exception ex) 
			{ 
				throw new ProcessingException(ex); 
			} 
			finally 
			{ 
				this.LogRequest(context, null, request.GetLastRequest()); 
			}
			
			this.LogResponse(context, "ReceivePaymentQuery", null);
			this.ReadPayments(context, request, "Get ReceivePayment Success.");
		}
	}
}
