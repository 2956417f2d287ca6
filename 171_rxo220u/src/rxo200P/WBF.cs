/*
 * Uploads new content for an existing file: DD passes the shared upload routine WjZ.g the content
 * address with its file id placeholder and the update flag set, and Hw removes every result column
 * except id.
 */
namespace rxo200P
{
	internal class WBF : qL, WV
	{
		public void DD(iVj request)
		{
			Wg parser = new Wg(request);
			parser.F(this);
			// WjZ.g fills the {file_id} placeholder from the row's FileId because the update flag
			// is true.
			string url = "https://upload.box.com/api/2.0/files/{file_id}/content";
			WjZ.g(request, url, true, parser);
		}

		public string Dx()
		{
			string result = null;
			return result;
		}

		public void Hy(ked<iBq> rows)
		{
		}

		public void Hw(iVj request)
		{
			string[] keys = request.Ka().KM();
			for (int i = 0; i < keys.Length; i++)
			{
				bool isId = keys[i] == "id";
				if (!isId)
				{
					request.Ka().bq(keys[i]);
				}
			}
		}
	}
}
