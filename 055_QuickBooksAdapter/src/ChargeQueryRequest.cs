/*
 * Handles a single-record lookup. Execute creates and configures a ChargeRequestBuilder, lets the
 * base class initialize it, then hands it to GetRecord. GetRecord checks the "id" input, sets it
 * as the transaction ID, calls ExecuteChargeQuery and logs before and after. WriteResponse then
 * emits the result into the context.
 */
using System;
namespace QuickBooksAdapter
{
	class ChargeQueryRequest : StatementChargeMapper, IRequestHandler
	{
		
		public void Execute(RequestContext context)
		{
			ChargeRequestBuilder request = new ChargeRequestBuilder();
			request.Config("WarningCodes=500");
			this.InitializeChargeRequest(context, request);
			this.GetRecord(context, request);
		}
		
		public string GetEmptyBody() { string body = ""; return body; }
		
		private void GetRecord(RequestContext context, ChargeRequestBuilder request)
		{ 
			string id = context.GetInput("id");
			string code, message;
			// A missing or empty id stops here, before any logging or query, with an error naming
			// StatementCharge.
			if (StringHelper2.IsNullOrEmpty(id)) 
			{ 
				code = "500"; 
				message = "Please enter the ID of the {0} you want to retrieve."; 
				throw QueryErrorFactory.CreateBadRequest(code, message, "StatementCharge");
			}
			
			this.LogRequest(context, "ChargeQuery", null);
			try 
			{ 
				request.SetTxnId(context.GetInput("id"));
				this.ExecuteChargeQuery(request);
			} 
			catch (Exception ex) 
			{ 
				throw new ProcessingException(ex); 
			} 
			finally 
			{ 
				this.LogRequest(context, null, request.GetLastRequest()); 
			}
			
			this.LogResponse(context, "ChargeQuery", null);
			this.WriteResponse(context, request);
		}
	}
}
