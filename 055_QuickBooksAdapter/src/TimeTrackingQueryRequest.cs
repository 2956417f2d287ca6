/*
 * Handles a single-record lookup. Execute configures and initializes a TimeTrackingRequestBuilder.
 * GetRecord validates "id", sets the transaction ID, calls ExecuteTimeTrackingQuery and logs
 * before and after. WriteResponse emits the result.
 */
using System;
namespace QuickBooksAdapter
{
	class TimeTrackingQueryRequest : TimeTrackingMapper, IRequestHandler
	{
		
		public void Execute(RequestContext context)
		{	
			TimeTrackingRequestBuilder request = new TimeTrackingRequestBuilder();
			request.Config("WarningCodes=500");
			this.InitializeTimeTrackingRequest(context, request);
			this.GetRecord(context, request);
		}
		
		public string GetEmptyBody() { string body = ""; return body; }

		
		private void GetRecord(RequestContext context, TimeTrackingRequestBuilder request)
		{ 
			string id = context.GetInput("id");
			string code, message;
			// A missing or empty id throws before any logging or query, with an error naming
			// TimeTracking.
			if (StringHelper2.IsNullOrEmpty(id)) 
			{ 
				code = "500"; 
				message = "Please enter the ID of the {0} you want to retrieve."; 
				throw QueryErrorFactory.CreateBadRequest(code, message, "TimeTracking");
			}
			
			this.LogRequest(context, "TimeTrackingQuery", null);
			try 
			{ 
				request.SetTxnId(context.GetInput("id"));
				this.ExecuteTimeTrackingQuery(request);
			} 
			catch (Exception ex) 
			{ 
				throw new ProcessingException(ex); 
			} 
			finally 
			{ 
				this.LogRequest(context, null, request.GetLastRequest()); 
			}
			
			this.LogResponse(context, "TimeTrackingQuery", null);
			this.WriteResponse(context, request);
		}
	}
}
