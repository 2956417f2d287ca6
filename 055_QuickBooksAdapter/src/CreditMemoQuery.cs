/*
 * Looks up one CreditMemo by the id in the request context. ProcessRequest builds a
 * CreditMemoRequest with WarningCodes=500, runs EA, then sets wS(true) before QueryById. QueryById
 * checks the id, runs lN and Hs between two v calls, and reaches ProcessTransaction only when they
 * succeed.
 */
using System;

namespace QuickBooksAdapter
{
	internal class CreditMemoQuery : CreditMemoMapper, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			CreditMemoRequest request = new CreditMemoRequest();
			request.lu("WarningCodes=500");
			this.EA(context, request);
			// Set after EA and before QueryById, so the flag is already on the request when lN and
			// Hs receive it.
			request.wS(true);
			this.QueryById(context, request);
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}

		private void QueryById(RequestContext context, CreditMemoRequest request)
		{
			string id = context.DZ("id");
			if (StringHelper2.No(id))
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to retrieve.";
				object[] args = new object[1];
				args[0] = "CreditMemo";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			this.v(context, "CreditMemoQuery", null);
			try
			{
				request.lN(context.DZ("id"));
				this.Hs(request);
			}
			catch (System.Exception ex)
			{
				throw new ProcessingException(ex);
			}
			finally
			{
				this.v(context, null, request.nb());
			}
			this.Y(context, "CreditMemoQuery", null);
			this.ProcessTransaction(context, request);
		}
	}
}
