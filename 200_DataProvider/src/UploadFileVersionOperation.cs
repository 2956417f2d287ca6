/*
 * Uploads a new version of an existing file. Accept runs the disk I/O check when FilePath is
 * given, requires FileId, builds the upload URL for that file and calls
 * UploadFileOperation.UploadFile with isNewVersion true.
 */
namespace DataProvider
{
	internal class UploadFileVersionOperation : IIdentified, IPageLoader
	{
		public void Accept(RequestContext context)
		{
			ConnectionContext connection = (ConnectionContext)context.Lk("connection");
			if (!StringUtil.vO(context.La("FilePath")))
			{
				connection.CheckConstraintAllowed(ScriptingOptions.DiskIo, "UploadFileVersion");
			}
			string fileId = context.La("FileId");
			if (StringUtil.vO(fileId))
			{
				throw new DetailedException("500", "FileId is required.");
			}
			string url = StringUtil.ty("https://upload.box.com/api/2.0/files/{file_id}/content", "{file_id}", fileId);
			PagedJsonHandler handler = new PagedJsonHandler(context);
			handler.qP(this);
			// With isNewVersion true, NewName and IfMatch apply, while FileName, ParentId and
			// CreatedAt are ignored.
			UploadFileOperation.UploadFile(context, url, true, handler);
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
			string[] array = context.OV().Ot();
			for (int i = 0; i < array.Length; i++)
			{
				// != is an ordinal, case-sensitive comparison, so only a column named exactly id
				// is kept.
				if (array[i] != "id")
				{
					context.OV().Nu(array[i]);
				}
			}
		}
	}
}
