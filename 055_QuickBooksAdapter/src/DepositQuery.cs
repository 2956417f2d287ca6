/*
 * Looks up one Deposit by the id in the request context. ProcessRequest gives a DepositRequest
 * WarningCodes=500 and runs Ed on it. QueryById validates the id, passes it to wu and runs Ht
 * between two v calls.
 */
using System;

namespace QuickBooksAdapter
{
	internal class DepositQuery : DepositRequestBase, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			DepositRequest request = new DepositRequest();
			request.wy("WarningCodes=500");
			this.Ed(context, request);
			this.QueryById(context, request);
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}

		private void QueryById(RequestContext context, DepositRequest request)
		{
			string id = context.DZ("id");
			if (StringHelper2.No(id))
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to retrieve.";
				object[] args = new object[1];
				args[0] = "Deposit";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			this.v(context, "DepositQuery", null);
			try
			{
				request.wu(context.DZ("id"));
				this.Ht(request);
			}
			catch (System.Exception ex)
			{
				throw new ProcessingException(ex);
			}
			finally
			{
				this.v(context, null, request.g());
			}
			this.Y(context, "DepositQuery", null);
			// Reached only when wu and Ht completed without an exception, because any failure was
			// rethrown from the catch above.
			this.AddResponseItems(context, request);
		}
	}
}
