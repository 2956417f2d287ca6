/*
 * Looks up one CreditCardCharge by the id in the request context. ProcessRequest prepares a
 * ChargeQueryRequest with WarningCodes=500 and the inherited El step, then calls QueryById.
 * QueryById rejects a missing id, passes the id to bX, runs z between two calls to v, and hands
 * the request to WriteRows only after that step succeeds.
 */
using System;

namespace QuickBooksAdapter
{
	internal class CreditCardChargeQuery : TransactionXmlBuilder, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			ChargeQueryRequest request = new ChargeQueryRequest();
			request.bJ("WarningCodes=500");
			this.El(context, request);
			this.QueryById(context, request);
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}

		private void QueryById(RequestContext context, ChargeQueryRequest request)
		{
			string id = context.DZ("id");
			if (StringHelper2.No(id))
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to retrieve.";
				object[] args = new object[1];
				args[0] = "CreditCardCharge";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			this.v(context, "CreditCardChargeQuery", null);
			try
			{
				request.bX(context.DZ("id"));
				this.z(request);
			}
			catch (System.Exception ex)
			{
				throw new ProcessingException(ex);
			}
			finally
			{
				// Runs even when bX or z throws, so this second v call comes before the wrapped
				// exception leaves the method.
				this.v(context, null, request.wI());
			}
			this.Y(context, "CreditCardChargeQuery", null);
			this.WriteRows(context, request);
		}
	}
}
