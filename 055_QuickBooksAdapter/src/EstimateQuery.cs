/*
 * Looks up one Estimate by the id in the request context. ProcessRequest adds two settings to a
 * RequestEnvelopeItem around the Eu step. QueryById validates the id, runs Qr and HK between two v
 * calls, and then passes the request to ReadEstimateResponse.
 */
using System;

namespace QuickBooksAdapter
{
	internal class EstimateQuery : EstimateAdapter, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			RequestEnvelopeItem request = new RequestEnvelopeItem();
			request.QI("WarningCodes=500");
			this.Eu(context, request);
			// Added after Eu rather than with WarningCodes=500 before it, so Eu runs on a request
			// that holds only the first setting.
			request.QI("IncludeLinkedTxns=True");
			this.QueryById(context, request);
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}

		private void QueryById(RequestContext context, RequestEnvelopeItem request)
		{
			string id = context.DZ("id");
			if (StringHelper2.No(id))
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to retrieve.";
				object[] args = new object[1];
				args[0] = "Estimate";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			this.v(context, "EstimateQuery", null);
			try
			{
				request.Qr(context.DZ("id"));
				this.HK(request);
			}
			catch (System.Exception ex)
			{
				throw new ProcessingException(ex);
			}
			finally
			{
				this.v(context, null, request.we());
			}
			this.Y(context, "EstimateQuery", null);
			this.ReadEstimateResponse(context, request);
		}
	}
}
