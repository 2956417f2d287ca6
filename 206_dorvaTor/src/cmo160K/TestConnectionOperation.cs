/*
 * Checks a MailChimp connection by sending a one-item GET for the lists resource, using the API
 * key and OAuth token from the connection settings. It requires an API key containing '-', because
 * the data center is taken from the text after its last '-', and it fails when QVi.yo holds for
 * the OAuth access token. On success it sets success to true; any Qkt raised while sending is
 * rethrown as a TestConnectionException with the same message.
 */
namespace cmo160K {
	internal class TestConnectionOperation : QOW, LB {
		public void Qs(QkD context) {
			this.R = context.nn();
			QOH.Pn(context, this.R);
			string apiKey = this.R.GetAttr("apikey");
			bool condition = !QVi.yo(apiKey);
			if (!condition)
			{
				throw new Qkt("MailChimpError", "No API Key specified. The API Key is required for all requests to MailChimp.");
			}
			condition = !(apiKey.IndexOf('-') == -1);
			if (!condition)
			{
				throw new Qkt("MailChimpError", "Failed to get data center from API key: [" + apiKey + "].");
			}
			condition = !QVi.yo(this.R.GetAttr("oauthaccesstoken"));
			if (!condition)
			{
				throw new Qkt("TestConnectionException", "The OAuth Token is required to retrieve data from MailChimp.");
			}
			string dataCenter = "";
			try
			{
				dataCenter = Qxt.Pn(apiKey, apiKey.LastIndexOf('-') + 1);
			} catch (System.Exception) {
				throw new Qkt("MailChimpError", "Failed to get data center from API key: [" + apiKey + "].");
			}
			this.R.SetAttr("datacenter", dataCenter);
			this.R.SetAttr("resource", "lists");
			this.R.SetAttr("xpath", "lists");
			this.R.SetAttr("fields", "lists.id");
			this.R.SetAttr("columns", "id");
			this.R.SetAttr("columnxpaths", "id");
			this.R.SetAttr("aggregates", "");
			this.R.SetAttr("aggregatexpaths", "");
			this.R.SetAttr("count", "1");
			// nf runs inside the try, so a Qkt from it is rewrapped as well.
			try
			{
				context.@if(new QHF(), this.R);
				context.iQ("success", "true");
				context.nf();
			} catch (Qkt ex) {
				throw new Qkt("TestConnectionException", ex.Message);
			}
		}
		public string PD() {
			Qxx b = new Qxx();
			b.fA("<rsb:info                     desc='Test the connection to MailChimp.'>");
			b.fA("<output name='success'        desc='Whether the test was successful or not.' />");
			b.fA("</rsb:info>");
			string c = b.ToString();
			return c;
		}
	}
}
