/*
 * Uploads a local file as an attachment to one list item through the REST AttachmentFiles/add
 * endpoint and, on HTTP 200, reports the new attachment's server-relative URL.
 */
namespace obdevan
{
	internal class dIJ : dIa, ce, db
	{
		// Member Variables
		private string urlTemplate = "{0}/_api/web/lists/GetByTitle('{1}')/items({2})/AttachmentFiles/add(FileName='{3}')";

		// Exposed Methods
		public void iU(Uqm context)
		{
			string siteUrl = context.PY("Url");
			// The title sits inside a quoted OData literal, so Lc.ac first turns each ' into '',
			// then Lc.hX runs, then a second Lc.ac turns + into %20.
			string listTitle = Lc.ac(Lc.hX(Lc.ac(context.PY("ListTitle"), "'", "''")), "+", "%20");
			string itemId = context.PY("ItemId");
			string fileName = Lc.ac(Lc.hX(Lc.ac(context.PY("FileName"), "'", "''")), "+", "%20");
			string inputPath = context.PY("InputFilePath");
			this.urlTemplate = Lc.Rp(this.urlTemplate, siteUrl, listTitle, itemId, fileName);
			UhU buffer = new UhU();
			// The whole file is read into a byte array and copied into the buffer that becomes the
			// POST body.
			byte[] bytes = Lc.l((Uvh)hY.y(context, inputPath, 2));
			buffer.b(bytes, 0, bytes.Length);
			// y has to run before the body is set, because y is what creates base.w for this URL.
			y(context, this.urlTemplate);
			base.w.J(buffer.d());
			string response = new dg().w(base.w, "POST");
			// Any status other than 200 returns without writing a row.
			if (base.w.B() == 200)
			{
				Xg parser = new Xg(context);
				// The parser is handed this object, and WW (from db) is where a parsed /json/d
				// record becomes output.
				parser.K(this);
				parser.I(response, "/json/d");
				return;
			}
		}
		public string qV()
		{
			string result = null;
			return result;
		}

		public void WW(Uqm context)
		{
			// Keeps ServerRelativeUrl from the parsed record, clears the record, then writes only
			// RelativeUrl and Status as one row.
			string relativeUrl = context.FB().PP("ServerRelativeUrl");
			context.FB().Eq().Clear();
			context.FB().PL("*");
			context.TR("RelativeUrl", relativeUrl);
			context.TR("Status", "Success");
			context.FZ();
		}
	}
}
