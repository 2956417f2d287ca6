/*
 * Handles an item-add request: Handle runs PrepareToSend and then ItemAdd on one shared
 * ResponseBuilder, and wraps any exception in ProcessingException. ItemAdd needs a "name"
 * parameter and builds the request. When "writetofile" is empty, it formats the request, saves it
 * to a file and writes a response; otherwise it sends the request text and reads the result.
 */
using System;

namespace QuickBooksAdapter{
	class ItemAddHandler : QbItemMapper, IRequestHandler
	{
		#region public methods
		public void Handle(RequestContext context)
		{
			ResponseBuilder response = new ResponseBuilder();
			try
			{
				PrepareToSend(context, response);
				ItemAdd(context, response);
			}
			catch (Exception e)
			{
				throw new ProcessingException(e);
			}
		}

		public string Describe()
		{
			string description = "";
			return description;
		}
		#endregion public methods

		#region private methods

		private void ItemAdd(RequestContext context, ResponseBuilder response)
		{
			// This check runs before BuildItemRequest, so nothing is built for an item with no
			// name.
			if (StringHelper2.IsEmpty(context.GetParameter("name")))
				throw QueryErrorFactory.CreateBadRequest("500", "Item name is missing.");

			BuildItemRequest(context, response);

			StartNewRequestItem(context, "ItemAdd", null);

			if (StringHelper2.IsEmpty(context.GetParameter("writetofile")))
			{
				//save the request to file, format it first
				try
				{
					response.Format();
					CreateRequestFile(response);
				}
				catch (Exception e)
				{
					throw new ProcessingException(e);
				}
				finally
				{
					// This runs in finally, so the response text is recorded even when formatting
					// or file creation throws.
					StartNewRequestItem(context, null, response.GetText());
				}
				CloseCurrentRequestList(context, "ItemAdd", null);
				AddCustomFields(context, response);
				WriteItemResponse(context, response);
			}
			else
			{
				//Set the Full Detail Report flag for ItemAdd
				response.AddAttribute("FullRequest=True");
				// The FullRequest attribute is added before GetText, so the sent text includes it.
				SendRequestAndReadResult(context, response.GetText());
			}
		}
		#endregion private methods
		protected internal override int GetPriority()
		{
			int iMaxTrxnPerRequest = 0;
			return iMaxTrxnPerRequest;
		}
	}
}
