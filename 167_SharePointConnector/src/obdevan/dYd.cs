namespace obdevan
{
	/// <summary>
	/// Sends w.J to the file at /RelativeUrl/DocumentName, with each part escaped for the quoted
	/// literal, and writes one Status row: Success for HTTP 200, Failure otherwise.
	/// </summary>
	internal class dYd : dIa, ce
	{
		// Member Variables
		private string urlTemplate = "{0}/_api/web/GetFileByServerRelativeUrl('/{1}/{2}')";

		// Exposed Methods
		public void iU(Uqm context)
		{
			string siteUrl = context.PY("Url");
			string relativeUrl = Lc.ac(Lc.hX(Lc.ac(context.PY("RelativeUrl"), "'", "''")), "+", "%20");
			string documentName = Lc.ac(Lc.hX(Lc.ac(context.PY("DocumentName"), "'", "''")), "+", "%20");
			this.urlTemplate = Lc.Rp(this.urlTemplate, siteUrl, relativeUrl, documentName);
			y(context, this.urlTemplate);
			w.J();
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
