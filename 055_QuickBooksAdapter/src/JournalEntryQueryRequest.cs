/*
 * Handles a single-record lookup. Execute configures an IRequestBuilder and has the base class
 * initialize it. GetRecord checks "id", sets it as the transaction ID, calls
 * ExecuteJournalEntryQuery and logs around the call. QueryRecords then emits the result.
 */
using System;
namespace QuickBooksAdapter
{
	class JournalEntryQueryRequest : JournalEntryRequestBase, IRequestHandler
	{ 	
		
		public void Execute(RequestContext context)
		{
			IRequestBuilder request = new IRequestBuilder();
			request.Config("WarningCodes=500");
			this.InitializeJournalEntryRequest(context, request);
			this.GetRecord(context, request);
		}
		
		public string GetEmptyBody() { string body = ""; return body; }
		
		private void GetRecord(RequestContext context, IRequestBuilder request)
		{
			string id = context.GetInput("id");
			string code, message;
			// A missing or empty id throws before any logging, with an error naming JournalEntry.
			if (StringHelper2.IsNullOrEmpty(id)) 
			{ 
				code = "500"; 
				message = "Please enter the ID of the {0} you want to retrieve."; 
				throw QueryErrorFactory.CreateBadRequest(code, message, "JournalEntry");
			}
			
			this.LogRequest(context, "JournalEntryQuery", null);
			try 
			{ 
				request.SetTxnId(context.GetInput("id"));
				this.ExecuteJournalEntryQuery(request);
			} 
			catch (Exception ex) 
			{ 
				throw new ProcessingException(ex); 
			} 
			finally 
			{ 
				this.LogRequest(context, null, request.GetLastRequest()); 
			}
			
			this.LogResponse(context, "JournalEntryQuery", null);
			this.QueryRecords(context, request);
		}
	}
}
