/*
 * Sets a shared link on a file, folder or web link by sending a JSON shared_link object with PUT.
 * Accept fills itemType and collaboratorsOnly before adding fields, because AddSharedLinkField
 * reads both. The reply is parsed from /json/shared_link, and Initialize removes row columns that
 * are not listed in responseColumns.
 */
namespace DataProvider
{
	internal class SharedLinkOperation : IIdentified, IPageLoader
	{
		private readonly string filesUrl = "https://api.box.com/2.0/files/";

		private readonly string foldersUrl = "https://api.box.com/2.0/folders/";

		private readonly string webLinksUrl = "https://api.box.com/2.0/web_links/";

		/// <summary>
		/// Each name becomes /json/shared_link/ plus the name, unless AddSharedLinkField moves it
		/// under permissions.
		/// </summary>
		private string[] requestFields = new string[] { "access", "password", "unshared_at", "permissions", "can_download", "can_preview" };

		private string[] responseColumns = new string[] { "url", "download_url", "effective_access", "is_password_enabled", "unshared_at", "download_count", "preview_count" };

		private bool collaboratorsOnly;

		private string itemType;

		private void AddSharedLinkField(JsonBodyBuilder builder, string path, string value)
		{
			if (StringUtil.vO(value))
			{
				return;
			}
			string text = null;
			// can_download moves under permissions only for items that are not bookmarks and lack
			// collaborators-only access; for a bookmark it stays at
			// /json/shared_link/can_download. can_preview always moves, so can_preview set to true
			// goes to /json/shared_link/permissions/can_preview.
			if (path.Contains("can_download") && !StringUtil.tA(itemType, "bookmark") && !collaboratorsOnly)
			{
				text = "can_download";
			}
			else if (path.Contains("can_preview"))
			{
				text = "can_preview";
			}
			if (!StringUtil.vO(text))
			{
				builder.U("/json/shared_link/permissions/" + text, value, JsonContentKind.e);
			}
			else
			{
				builder.U(path, value, JsonContentKind.u);
			}
		}

		public void Accept(RequestContext context)
		{
			AttributeCollection2 settings = context.OQ();
			StringUtil.Uk(context.OR(), settings, foJ: false);
			JsonBodyBuilder builder = new JsonBodyBuilder();
			builder.U("/json", "shared_link", JsonContentKind.R);
			HttpRequest2 request = new HttpRequest2(settings, ConnectionHelper.GetConnectionLogger(context));
			request.SetAuthorization("Bearer " + settings.Lf("accesstoken"));
			string itemId = context.OV().Lf("ItemId");
			string text = context.La("AsUserId");
			itemType = context.La("ItemType");
			string url = string.Empty;
			// folder selects the folders URL, bookmark the web_links URL, and any other ItemType
			// the files URL; ItemId is appended to it.
			url = ((!StringUtil.tA(itemType, "folder")) ? (StringUtil.tA(itemType, "bookmark") ? webLinksUrl : filesUrl) : foldersUrl) + itemId;
			request.SetUrl(url);
			// Collaborators access also drops can_download from the field loop below.
			collaboratorsOnly = StringUtil.tA(context.OV().Lf("access"), "collaborators");
			if (!StringUtil.vO(text))
			{
				request.SetHeader("As-User", text);
			}
			foreach (string field in requestFields)
			{
				if (!StringUtil.tA(field, "can_download") || !collaboratorsOnly)
				{
					AddSharedLinkField(builder, "/json/shared_link/" + field, context.OV().Lf(field));
				}
			}
			request.SetContentEncoding("application/json");
			RecordingListener output = new RecordingListener();
			HttpRequest http = new HttpRequest(request);
			http.SetHandler((IResponseListener)output);
			http.SetBody(builder.ToString());
			try
			{
				http.Put();
			}
			finally
			{
				http.Reset();
			}
			PagedJsonHandler handler = new PagedJsonHandler(context);
			handler.qP(this);
			handler.T(output.U(), "/json/shared_link");
			// Success is set only after Put and parsing finish; an exception in either leaves it
			// unset.
			context.hS("Success", "True");
			context.Oh();
		}

		public string GetIdentifier()
		{
			string result = null;
			return result;
		}

		public void ConfigureSink(RecordList2<AttributeCollection2> rows)
		{
		}

		public void Initialize(RequestContext context)
		{
			// Each column is compared with tA against every responseColumns entry, and columns
			// with no match are passed to Nu.
			string[] array = context.OV().Ot();
			foreach (string text in array)
			{
				bool flag = false;
				string[] array2 = responseColumns;
				foreach (string text2 in array2)
				{
					if (StringUtil.tA(text, text2))
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					context.OV().Nu(text);
				}
			}
		}
	}
}
