using System;

namespace rxo200P
{
	/// <summary>
	/// Sets the shared link on a Box file, folder or web link. DD builds a shared_link JSON object
	/// from the row's input columns, sends it to the item's endpoint, and parses the returned
	/// shared_link. Hw then drops every column not in keptFields before the row is emitted with
	/// Success.
	/// </summary>
	internal class Wjd : qL, WV
	{
		private string itemType;

		/// <summary>
		/// Input columns read from the current row; each non-empty one is copied into the request
		/// JSON.
		/// </summary>
		private string[] sharedLinkFields = new string[]
		{
			"access",
			"password",
			"unshared_at",
			"permissions",
			"can_download",
			"can_preview"
		};

		private readonly string fileUrl = "https://api.box.com/2.0/files/";

		private readonly string folderUrl = "https://api.box.com/2.0/folders/";

		private readonly string webLinkUrl = "https://api.box.com/2.0/web_links/";

		/// <summary>
		/// Response columns that Hw keeps; all others are removed.
		/// </summary>
		private string[] keptFields = new string[]
		{
			"url",
			"download_url",
			"effective_access",
			"is_password_enabled",
			"unshared_at",
			"download_count",
			"preview_count"
		};

		/// <summary>
		/// Empty values are skipped. can_download goes under permissions except for bookmarks, and
		/// can_preview always does; both use WA.U, and every other field uses WA.X at its own path.
		/// A bookmark's can_download is therefore written as /json/shared_link/can_download.
		/// </summary>
		private void AddSharedLinkField(eW json, string path, string value)
		{
			if (LF.Sk(value))
			{
				return;
			}
			string permission = null;
			if (path.Contains("can_download") && !LF.CY(this.itemType, "bookmark"))
			{
				permission = "can_download";
			}
			else if (path.Contains("can_preview"))
			{
				permission = "can_preview";
			}
			if (!LF.Sk(permission))
			{
				json.T("/json/shared_link/permissions/" + permission, value, WA.U);
			}
			else
			{
				json.T(path, value, WA.X);
			}
		}

		public void DD(iVj request)
		{
			iBq settings = request.KR();
			LF.XC(request.Ky(), settings, false);
			eW json = new eW();
			// Starts the body as an object under shared_link, so the fields added later nest
			// inside it.
			json.T("/json", "shared_link", WA.e);
			Wi http = new Wi(settings);
			http.k("Bearer " + settings.bP("accesstoken"));
			string itemId = request.Ka().bP("ItemId");
			string asUserId = request.Lu("AsUserId");
			this.itemType = request.Lu("ItemType");
			string url;
			// "folder" and "bookmark" pick the folder and web link endpoints; any other ItemType,
			// including none, uses the file endpoint.
			if (LF.CY(this.itemType, "folder"))
			{
				url = this.folderUrl;
			}
			else if (LF.CY(this.itemType, "bookmark"))
			{
				url = this.webLinkUrl;
			}
			else
			{
				url = this.fileUrl;
			}
			url += itemId;
			http.Av(url);
			if (!LF.Sk(asUserId))
			{
				http.l("As-User", asUserId);
			}
			string[] fields = this.sharedLinkFields;
			for (int i = 0; i < fields.Length; i++)
			{
				string field = fields[i];
				this.AddSharedLinkField(json, "/json/shared_link/" + field, request.Ka().bP(field));
			}
			http.lW("application/json");
			iN response = new iN();
			iP client = new iP(http);
			client.p(response);
			client.t(json.ToString());
			try
			{
				client.W();
			}
			finally
			{
				client.g();
			}
			Wg parser = new Wg(request);
			parser.F(this);
			// Rows come from the shared_link object of the response, so Hw filters its fields.
			parser.F(response.Y(), "/json/shared_link");
			request.Rv("Success", "True");
			request.KP();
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
				string key = keys[i];
				bool keep = false;
				string[] kept = this.keptFields;
				for (int j = 0; j < kept.Length; j++)
				{
					// Columns are matched with LF.CY, and a column is removed only when no kept
					// name matches.
					if (LF.CY(key, kept[j]))
					{
						keep = true;
						break;
					}
				}
				if (!keep)
				{
					request.Ka().bq(key);
				}
			}
		}
	}
}
