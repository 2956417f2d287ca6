/*
 * Looks up one CreditCardCredit by the id in the request context. ProcessRequest sets
 * WarningCodes=500 on a CreditCardCreditFilter and passes it through Er before QueryById.
 * QueryById passes the id to lC and runs Hg between two v calls, then reaches Y and
 * ApplyRequestWithoutFilter only if neither call threw.
 */
using System;

namespace QuickBooksAdapter
{
	internal class CreditCardCreditQuery : CheckRequestMapper, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			CreditCardCreditFilter request = new CreditCardCreditFilter();
			request.lM("WarningCodes=500");
			this.Er(context, request);
			this.QueryById(context, request);
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}

		private void QueryById(RequestContext context, CreditCardCreditFilter request)
		{
			string id = context.DZ("id");
			if (StringHelper2.No(id))
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to retrieve.";
				object[] args = new object[1];
				args[0] = "CreditCardCredit";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			this.v(context, "CreditCardCreditQuery", null);
			try
			{
				request.lC(context.DZ("id"));
				this.Hg(request);
			}
			catch (System.Exception ex)
			{
				// Failures from lC or Hg leave wrapped in ProcessingException, while the
				// missing-id error above is thrown unwrapped because it is raised before the try
				// block.
				throw new ProcessingException(ex);
			}
			finally
			{
				this.v(context, null, request.f());
			}
			this.Y(context, "CreditCardCreditQuery", null);
			this.ApplyRequestWithoutFilter(context, request);
		}
	}
}
