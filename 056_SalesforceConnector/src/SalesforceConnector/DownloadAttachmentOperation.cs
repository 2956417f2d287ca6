/*
 * Retrieves Salesforce attachments for the required ObjectId and either writes each one to a local
 * folder or returns its content in a filedata output. In lightning mode the work is handed to
 * DownloadFileHelper. Otherwise Execute picks one SOQL query: by Id, by Name within the parent, or
 * by parent only. ReceiveRecord collects the rows into results. Each pass turns the collected rows
 * into output rows, clears them, and repeats while a row has supplied a rows@next locator.
 */
using System;

namespace SalesforceConnector
{
	internal class DownloadAttachmentOperation : IOperation, IQueryProgress
	{
		private ResultList results = new ResultList();

		public void Execute(IExecutionContext context)
		{
			String nextLocator = "";
			IOptionBag options = context.CreateOptions();
			SafeStringUtil.CopyAttributes(
				context.GetAttributes(),
				options,
				false);
			SessionConfigurator.ApplyConnectionSettings(context, options);
			if (SafeStringUtil.IsNullOrEmpty(context.GetAttribute("ObjectId"))) {
				throw new SalesforceJobException("The ObjectId field must be specified to retrieve attachments.");
			}
			String localPath = "";
			String encoding = context.GetAttribute("encoding");
			if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("localpath")))) {
				// Giving a localpath also records DownloadAttachment as the last operation on the
				// connection settings.
				ConfigProvider settings = (ConfigProvider) (context.GetObject("connection"));
				settings.SetValue(
					ConfigKeys.LastOperation,
					"DownloadAttachment");
				localPath = context.GetAttribute("localpath");
			}
			if (SafeStringUtil.ToBoolean(context.GetAttribute("lightningmode"), false)) {
				options.Set(
					"localPath",
					localPath);
				context.Invoke(
					(IOperation) (new DownloadFileHelper()),
					options);
			} else {
				do {
					if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("Id")))) {
						options.Set("query", "SELECT Name,Body FROM Attachment WHERE Id = '" + SafeStringUtil.EscapeQuotes(context.GetAttribute("Id")) + "'");
						((IQueryRunner) (context)).Run(
							(IOperation) (new QueryOperation2()),
							options,
							(IQueryProgress) (this));
					} else {
						if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("Name")))) {
							options.Set(
								"query",
								"SELECT Name,Body FROM Attachment WHERE Name = '" + SafeStringUtil.EscapeQuotes(
									context.GetAttribute("Name")) + "' And ParentId='" + SafeStringUtil.EscapeQuotes(context.GetAttribute("ObjectId")) + "'");
							((IQueryRunner) (context)).Run(
								(IOperation) (new QueryOperation2()),
								options,
								(IQueryProgress) (this));
						} else {
							// Only the parent-only query pages: later passes send the saved
							// locator through QueryMoreStep instead of repeating the query.
							if (SafeStringUtil.IsNullOrEmpty(nextLocator)) {
								options.Set(
									"query",
									"SELECT Name,Body FROM Attachment WHERE ParentId = '" + SafeStringUtil.EscapeQuotes(context.GetAttribute("ObjectId")) + "'");
								((IQueryRunner) (context)).Run(
									(IOperation) (new QueryOperation2()),
									options,
									(IQueryProgress) (this));
							} else {
								options.Set(
									"querylocator",
									nextLocator);
								((IQueryRunner) (context)).Run(
									(IOperation) (new QueryMoreStep()),
									options,
									(IQueryProgress) (this));
							}
						}
					}
					for (Int32 index = 0; index < results.Size(); index++) {
						IResultRow row = (IResultRow) (this.results.GetAt(index));
						// Rows missing either body or name are skipped and do not update
						// nextLocator.
						if (!((SafeStringUtil.IsNullOrEmpty(row.GetValue("body"))) || (SafeStringUtil.IsNullOrEmpty(row.GetValue("name"))))) {
							String body = row.GetValue("body");
							nextLocator = row.GetValue("rows@next");
							String fileName = SafeStringUtil.ToSafeFileName(row.GetValue("name"));
							// The row's values are cleared once body, name and locator have been
							// copied out.
							row.GetValues().Clear();
							if (!(SafeStringUtil.IsNullOrEmpty(localPath))) {
								String fullPath = localPath;
								// Files are written as localpath, a backslash and the sanitized
								// name. For example, a localpath of C:\files and a sanitized name
								// of a.pdf give C:\files\a.pdf.
								fullPath += "\\";
								fullPath += fileName;
								FileBytes.Write(
									context,
									SafeStringUtil.DecodeBase64Bytes(body),
									fullPath,
									2);
								context.SetOutput("filename", fileName);
								context.SetOutput("fullpath", fullPath);
							} else {
								// Without a localpath, the base64 encoding returns the stored
								// Base64 text unchanged, and any other value returns it decoded to
								// text.
								context.SetOutput(
									"filedata",
									(SafeStringUtil.EqualsIgnoreCase(encoding, "base64") ? body : SafeStringUtil.DecodeBase64Text(body)));
							}
							context.EmitRow();
						}
					}
					this.results.Clear();
				} while (!(SafeStringUtil.IsNullOrEmpty(nextLocator)));
			}
		}

		public void ReceiveRecord(IOptionBag record)
		{
			IResultRow row = ((IResultSource) (record)).GetRow();
			this.results.Add((Object) (row));
		}

		public String GetEndpointPath()
		{
			String path = null;

			return path;
		}
	}
}
