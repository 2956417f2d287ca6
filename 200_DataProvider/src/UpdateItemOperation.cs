/*
 * Renames or moves a file or folder by sending a POST with a JSON body that holds the new name and
 * parent id. Accept builds the body from the settings, checks ItemType and ItemId, and parses the
 * reply from /json. Initialize then outputs Success, Id and ParentId from the parsed row.
 */
namespace DataProvider
{
	internal class UpdateItemOperation : IIdentified, IPageLoader
	{
		private JsonBody body = new JsonBody();

		public static string[] ErrorPaths;

		public static string[] StatusPaths;

		public string GetIdentifier()
		{
			string result = null;
			return result;
		}

		public void Accept(RequestContext context)
		{
			AttributeCollection2 settings = context.OQ();
			StringUtil.Uk(context.OR(), settings, foJ: false);
			StringUtil.tV(settings, UpdateItemOperation.ErrorPaths, UpdateItemOperation.StatusPaths);
			PagedJsonHandler handler = new PagedJsonHandler(context);
			handler.qP(this);
			string itemType = settings.Lf("ItemType");
			string itemId = settings.Lf("ItemId");
			string newName = settings.Lf("newName");
			string newParentId = settings.Lf("newParentId");
			// The body is built before validation, but nothing is sent if ItemType or ItemId fails
			// the checks.
			if (!StringUtil.vO(newName))
			{
				body.U("/json/name", StringUtil.vL(newName));
			}
			if (!StringUtil.vO(newParentId))
			{
				body.U("/json/parent/id", StringUtil.vL(newParentId));
			}
			// ItemType is checked with tg against files and folders, and the URL uses it in
			// lowercase, so Folders with ItemId 42 gives the base URL followed by folders/42.
			bool num = (StringUtil.vO(itemType) ? false : StringUtil.tg(new string[2] { "files", "folders" }, itemType, fGz: true));
			if (!num)
			{
				throw QueryErrorBuilder.CreateException("500", "ItemType is required and the allowed values are Files and Folders");
			}
			if (StringUtil.vO(itemId))
			{
				throw QueryErrorBuilder.CreateException("500", "Column {0} is required", "ItemId");
			}
			string text = "https://api.box.com/2.0/" + itemType.ToLower() + "/" + itemId;
			HttpRequest2 request = new HttpRequest2(settings, ConnectionHelper.GetConnectionLogger(context));
			request.SetAuthorization("Bearer " + settings.Lf("accesstoken"));
			request.SetUrl(text);
			request.SetAccept("*/*");
			RecordingListener listener = new RecordingListener();
			HttpRequest http = new HttpRequest(request);
			http.SetHandler((IResponseListener)listener);
			http.SetBody(body.ToString());
			try
			{
				http.Post();
			}
			finally
			{
				http.Reset();
			}
			handler.T(listener.U(), "/json");
		}

		public void Initialize(RequestContext context)
		{
			AttributeCollection2 row = context.OV();
			// Both values are saved in locals before row.Nu runs with *, and the outputs use those
			// locals.
			string text = row.Lf("parent_id");
			string text2 = row.Lf("id");
			row.Nu("*");
			context.hS("Success", "true");
			context.hS("Id", text2);
			context.hS("ParentId", text);
			context.Oh();
		}

		public void ConfigureSink(RecordList2<AttributeCollection2> rows)
		{
		}

		static UpdateItemOperation()
		{
			UpdateItemOperation.ErrorPaths = new string[2] { "/json/message", "/json/context_info/errors/*/message" };
			UpdateItemOperation.StatusPaths = new string[1] { "/json/status" };
		}
	}
}
