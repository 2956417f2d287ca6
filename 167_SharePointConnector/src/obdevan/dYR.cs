/*
 * Copies a file from one server-relative URL to another with the REST copyTo call and writes one
 * row whose Status is Success for HTTP 200 and Failure otherwise.
 */
namespace obdevan
{
	internal class dYR : dIa, ce
	{
		// Member Variables
		private string urlTemplate = "{0}/_api/web/GetFileByServerRelativeUrl('{1}')/copyTo('{2}')";

		// Exposed Methods
		public void iU(Uqm context)
		{
			string siteUrl = context.PY("Url");
			// Here quotes are doubled and spaces become %20 without Lc.hX, and the paths are
			// placed as given, with no leading / added.
			string sourceUrl = Lc.ac(Lc.ac(context.PY("SourceFileRelativeUrl"), "'", "''"), " ", "%20");
			string destinationUrl = Lc.ac(Lc.ac(context.PY("DestFileRelativeUrl"), "'", "''"), " ", "%20");
			this.urlTemplate = Lc.Rp(this.urlTemplate, siteUrl, sourceUrl, destinationUrl);
			y(context, this.urlTemplate);
			w.h();
			if (w.B() == 200)
			{
				context.FB().oq("Status", "Success");
			}
			else
			{
				context.FB().oq("Status", "Failure");
			}
			context.FZ();
		}
		public string qV()
		{
			string result = null;
			return result;
		}
	}
}
