/*
 * Fetches one price level by list ID or by full name. Execute configures and initializes a
 * PriceLevelBuilder. GetRecord picks the lookup key, calls ExecutePriceLevelQuery with logging
 * before and after, and passes the request to AppendLineItems.
 */
using System;
namespace QuickBooksAdapter
{
	class PriceLevelQueryRequest : PriceLevelBase, IRequestHandler
	{
		
		public void Execute(RequestContext context)
		{	
			PriceLevelBuilder request = new PriceLevelBuilder();
			request.Config("WarningCodes=500");
			this.InitializePriceLevelRequest(context, request);
			this.GetRecord(context, request);
		}
		
		public string GetEmptyBody() { string body = ""; return body; }
			
		private void GetRecord(RequestContext context, PriceLevelBuilder request)
		{ 
			string id = context.GetInput("id");
			string name = context.GetInput("name");
			string code, message;
			// The lookup proceeds if either input is present; only when both are empty does it
			// throw. The message asks only for an ID.
			if (StringHelper2.IsNullOrEmpty(id) && StringHelper2.IsNullOrEmpty(name)) 
			{ 
				code = "500"; 
				message = "Please enter the ID of the {0} you want to retrieve."; 
				throw QueryErrorFactory.CreateBadRequest(code, message, "PriceLevel");
			}
			
			this.LogRequest(context, "PriceLevelQuery", null);
			try 
			{ 
				// When both inputs are given, id wins and name is ignored.
				if (!StringHelper2.IsNullOrEmpty(id)) 
				{ 
					request.SetListId(context.GetInput("id")); 
				} else { 
					request.SetFullName(context.GetInput("name")); 
				} 
				this.ExecutePriceLevelQuery(request);
			} 
			catch (Exception ex) 
			{ 
				throw new ProcessingException(ex); 
			} 
			finally 
			{ 
				this.LogRequest(context, null, request.GetLastRequest()); 
			}
			
			this.LogResponse(context, "PriceLevelQuery", null);
			this.AppendLineItems(context, request, "");
		}
	}
}
