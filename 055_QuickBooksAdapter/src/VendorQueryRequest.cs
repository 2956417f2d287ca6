/*
 * Fetches one vendor by list ID or by full name. Execute configures and initializes a
 * VendorLookupQuery. GetRecord chooses the key, calls ExecuteVendorQuery with logging before and
 * after, and passes the request to WriteAllOutputFields.
 */
using System;
namespace QuickBooksAdapter
{
	class VendorQueryRequest : VendorRequestBase, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			VendorLookupQuery request = new VendorLookupQuery();
			request.Config("WarningCodes=500");
			this.InitializeVendorRequest(context, request);
			this.GetRecord(context, request);
		}
		
		public string GetEmptyBody() { string body = ""; return body; }
		
		private void GetRecord(RequestContext context, VendorLookupQuery request)
		{ 
			string id = context.GetInput("id");
			string name = context.GetInput("name");
			// The lookup proceeds if either input is present and throws only when both are empty.
			if (StringHelper2.IsNullOrEmpty(id) && StringHelper2.IsNullOrEmpty(name)) 
			{ 
				throw QueryErrorFactory.CreateBadRequest("500", "Either id or name must be provided.");
			}
			
			this.LogRequest(context, "VendorQuery", null);			
			try 
			{ 
				// When both inputs are given, id is used and name is ignored.
				if (!StringHelper2.IsNullOrEmpty(id)) 
				{ 
					request.SetListId(context.GetInput("id")); 
				} 
				else 
				{ 
					 request.SetFullName(context.GetInput("name")); 
				} 
				this.ExecuteVendorQuery(request);
			} 
			catch (Exception ex) 
			{ 
				throw new ProcessingException(ex); 
			} 
			finally 
			{ 
				this.LogRequest(context, null, request.GetLastRequest()); 
			}
			
			this.LogResponse(context, "VendorQuery", null);
			this.WriteAllOutputFields(context, request);
		}
	}
}
