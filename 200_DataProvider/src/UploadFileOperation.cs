/*
 * Uploads a file as a multipart request. The first part is a JSON attributes form field, and the
 * second is the content, taken from a stream or a local path. UploadFile is shared with
 * UploadFileVersionOperation, and isNewVersion selects which inputs are required, which attributes
 * are written and whether if-match is sent. After the upload, the first parsed entry supplies the
 * ID, VersionID, Etag and Hash outputs.
 */
namespace DataProvider
{
	internal class UploadFileOperation : IIdentified, IPageLoader
	{
		public void Accept(RequestContext context)
		{
			ConnectionContext connection = (ConnectionContext)context.Lk("connection");
			// The disk I/O check runs only when a local FilePath is given; uploads from a Content
			// stream skip it.
			if (!StringUtil.vO(context.La("FilePath")))
			{
				connection.CheckConstraintAllowed(ScriptingOptions.DiskIo, "UploadFile");
			}
			string url = "https://upload.box.com/api/2.0/files/content";
			PagedJsonHandler handler = new PagedJsonHandler(context);
			handler.qP(this);
			UploadFile(context, url, false, handler);
		}

		public static void UploadFile(RequestContext context, string url, bool isNewVersion, PagedJsonHandler handler)
		{
			AttributeCollection2 settings = context.OQ();
			StringUtil.Uk(context.OR(), settings, foJ: false);
			settings.XP("timeout", "0");
			string localPath = context.La("FilePath");
			DataStream contentStream = (DataStream)context.Lk("stream:Content");
			JsonBodyBuilder attributes = new JsonBodyBuilder();
			string text;
			if (isNewVersion)
			{
				// A new version needs FilePath or Content, and NewName is written only when it is
				// supplied.
				if (StringUtil.vO(localPath) && contentStream == null)
				{
					throw QueryErrorBuilder.CreateException("Box | UploadFile", "FilePath or Content must be specified to upload file.");
				}
				text = StringUtil.tQ(context.La("NewName"), "");
				if (!StringUtil.vO(text))
				{
					attributes.U("/json/name", text, JsonContentKind.u);
				}
			}
			else
			{
				text = StringUtil.tQ(context.La("FileName"), "");
				// A new file needs FilePath, or both Content and FileName; with only FilePath, the
				// name is taken from that path.
				if (StringUtil.vO(localPath) && (contentStream == null || StringUtil.vO(text)))
				{
					throw new DetailedException("500", "FilePath, or FileName and Content must be specified to upload file.");
				}
				if (StringUtil.vO(text) && !StringUtil.vO(localPath))
				{
					text = new PathSeparators(localPath).W();
				}
				string parentId = StringUtil.tQ(context.La("ParentId"), "0");
				DateTimeParser createdAt = StringUtil.tt(context.La("CreatedAt"), null, null);
				attributes.U("/json/name", text, JsonContentKind.u);
				attributes.U("/json/parent/id", parentId, JsonContentKind.u);
				// content_created_at is written only for new files, while content_modified_at
				// below applies in both modes.
				if (createdAt != null)
				{
					attributes.U("/json/content_created_at", createdAt.A(null, true), JsonContentKind.u);
				}
			}
			DateTimeParser modifiedAt = StringUtil.U(context.La("ModifiedAt"), null, null, true);
			if (modifiedAt != null)
			{
				attributes.U("/json/content_modified_at", modifiedAt.A(null, true), JsonContentKind.u);
			}
			HttpRequest2 request = new HttpRequest2(settings, ConnectionHelper.GetConnectionLogger(context));
			request.SetUrl(url);
			request.SetAuthorization("Bearer " + settings.Lf("accesstoken"));
			request.SetAccept("*/*");
			request.SetHeader("Expect", "100-Continue");
			request.SetHeader("Timeout", "0");
			request.SetHeader("Proxy-Connection", "Keep-Alive");
			string text2 = context.La("AsUserId");
			if (!StringUtil.vO(text2))
			{
				request.SetHeader("As-User", text2);
			}
			string text3 = context.La("Hash");
			if (!StringUtil.vO(text3))
			{
				request.SetHeader("content-md5", text3);
			}
			string text4 = context.La("IfMatch");
			if (isNewVersion && !StringUtil.vO(text4))
			{
				request.SetHeader("if-match", text4);
			}
			MultiPartMimeRequest multipart = new MultiPartMimeRequest();
			multipart.AddFileBytes(attributes.ToString()).AddFormField("attributes");
			// When both a Content stream and FilePath are given, the stream is uploaded, and
			// FilePath only triggers the disk check.
			MultiPartMimeRequest.MimePart filePart = ((contentStream != null) ? multipart.AddPart(contentStream) : multipart.AddFile(localPath));
			filePart.AddFileHeaders("file", text);
			multipart.WriteTo(request);
			HttpRequest http = new HttpRequest(request);
			string response;
			try
			{
				ReplayListener replay = new ReplayListener();
				response = replay.A(http, "post");
			}
			finally
			{
				http.Reset();
			}
			// Nu is called with * on the output row before parsing. The outputs below read entry
			// 0, so the reply must contain at least one entry.
			context.OV().Nu("*");
			handler.T(response, "/json/entries/");
			context.hS("ID", handler.C().GetAt(0).Lf("id"));
			context.hS("VersionID", handler.C().GetAt(0).Lf("file_version_id"));
			context.hS("Etag", handler.C().GetAt(0).Lf("etag"));
			// The Hash output here is file_version_sha1 from the reply, not the Hash input that
			// was sent as content-md5.
			context.hS("Hash", handler.C().GetAt(0).Lf("file_version_sha1"));
			context.hS("Success", "true");
			context.Oh();
		}

		public void Initialize(RequestContext context)
		{
			// Every column except id is passed to Nu, with tA doing the comparison.
			string[] array = context.OV().Ot();
			foreach (string text in array)
			{
				if (!StringUtil.tA(text, "id"))
				{
					context.OV().Nu(text);
				}
			}
		}

		public void ConfigureSink(RecordList2<AttributeCollection2> rows)
		{
		}

		public string GetIdentifier()
		{
			string result = null;
			return result;
		}
	}
}
