/*
 * Looks up one Invoice by id and writes the response using a chosen culture. ProcessRequest
 * defaults to the current culture and replaces it with BaseRequestBuilder.W's result when
 * rcculture is present. It prepares a QbxmlMessage with WarningCodes=500, EC and q(true).
 * QueryById runs fP and Hf between two v calls and hands the culture through to ExportResponse.
 */
using System;
using System.Globalization;

namespace QuickBooksAdapter
{

	internal class InvoiceQuery : InvoiceQbxmlMapper, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			QbxmlMessage request = new QbxmlMessage();
			request.fW("WarningCodes=500");
			// The culture is not applied to the request itself; it travels as a parameter only as
			// far as ExportResponse.
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			if (!StringHelper2.No(context.DZ("rcculture")))
				culture = BaseRequestBuilder.W(context.DZ("rcculture"));
			this.EC(context, request);
			// Set after EC, so it is on the message before QueryById passes the id to fP.
			request.q(true);
			this.QueryById(context, request, culture);
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}

		private void QueryById(RequestContext context, QbxmlMessage request, System.Globalization.CultureInfo culture)
		{
			string id = context.DZ("id");
			if (StringHelper2.No(id))
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to retrieve.";
				object[] args = new object[1];
				args[0] = "Invoice";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			this.v(context, "InvoiceQuery", null);
			try
			{
				request.fP(context.DZ("id"));
				this.Hf(request);
			}
			catch (System.Exception ex)
			{
				throw new ProcessingException(ex);
			}
			finally
			{
				this.v(context, null, request.mc());
			}
			this.Y(context, "InvoiceQuery", null);
			this.ExportResponse(context, request, culture);
		}
	}
}
