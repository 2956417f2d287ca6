namespace obdevan
{
	/// <summary>
	/// Sends w.J to one attachment of a list item, addressed by list title, item id and file name,
	/// and writes one row whose Status is Success for HTTP 200 and Failure otherwise.
	/// </summary>
	internal class dYU : dIa, ce
	{
		// Memberr Variables
		private string urlTemplate = "{0}/_api/web/lists/GetByTitle('{1}')/items({2})/AttachmentFiles('{3}')";

		// Exposed Methods
		public void iU(Uqm context)
		{
			string siteUrl = context.PY("Url");
			string listTitle = Lc.ac(Lc.hX(Lc.ac(context.PY("ListTitle"), "'", "''")), "+", "%20");
			// ItemId goes into the parentheses of the URL without any escaping.
			string itemId = context.PY("ItemId");
			string fileName = Lc.ac(Lc.hX(Lc.ac(context.PY("FileName"), "'", "''")), "+", "%20");
			this.urlTemplate = Lc.Rp(this.urlTemplate, siteUrl, listTitle, itemId, fileName);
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
