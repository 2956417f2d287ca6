/*
 * Downloads the latest version of Salesforce content documents and either writes each file to a
 * local folder or returns its data in a filedata output. Execute chooses a ContentVersion query by
 * document Id, by Title, or over all versions, each limited to IsLatest = true. ReceiveRecord
 * gathers rows into results, and each pass converts and clears them. The loop repeats while a
 * processed row supplied a rows@next locator, and only the unfiltered query continues through
 * QueryMoreStep.
 */
using System;

namespace SalesforceConnector
{
	internal class DownloadContentDocumentOperation : IOperation, IQueryProgress
	{
		public void Execute(IExecutionContext context)
		{
			String nextLocator = "";
			String localPath = "";
			IOptionBag options = context.CreateOptions();
			String encoding = context.GetAttribute("encoding");
			SafeStringUtil.CopyAttributes(
				context.GetAttributes(),
				options,
				false);
			// The localpath check runs before connection settings are applied, and it records
			// DownloadContentDocument as the last operation.
			if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("localpath")))) {
				ConfigProvider settings = (ConfigProvider) (context.GetObject("connection"));
				settings.SetValue(
					ConfigKeys.LastOperation,
					"DownloadContentDocument");
				localPath = context.GetAttribute("localpath");
			}
			SessionConfigurator.ApplyConnectionSettings(context, options);
			do {
				if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("Id")))) {
					options.Set("query", "SELECT Title,FileExtension,VersionData FROM ContentVersion WHERE ContentDocumentId = '" + SafeStringUtil.EscapeQuotes(context.GetAttribute("Id")) + "' AND IsLatest = true");
					((IQueryRunner) (context)).Run(
						(IOperation) (new QueryOperation2()),
						options,
						(IQueryProgress) (this));
				} else {
					if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("Title")))) {
						options.Set("query", "SELECT Title,FileExtension,VersionData FROM ContentVersion WHERE Title = '" + SafeStringUtil.EscapeQuotes(context.GetAttribute("Title")) + "' AND IsLatest = true");
						((IQueryRunner) (context)).Run(
							(IOperation) (new QueryOperation2()),
							options,
							(IQueryProgress) (this));
					} else {
						if (SafeStringUtil.IsNullOrEmpty(nextLocator)) {
							options.Set("query", "SELECT Title,FileExtension,VersionData FROM ContentVersion WHERE IsLatest = true");
							((IQueryRunner) (context)).Run(
								(IOperation) (new QueryOperation2()),
								options,
								(IQueryProgress) (this));
						} else {
							options.Set("querylocator", nextLocator);
							((IQueryRunner) (context)).Run(
								(IOperation) (new QueryMoreStep()),
								options,
								(IQueryProgress) (this));
						}
					}
				}
				for (Int32 index = 0; index < results.Size(); index++) {
					IResultRow row = (IResultRow) (this.results.GetAt(index));
					// Rows without versiondata or title are skipped and leave nextLocator
					// unchanged.
					if (!((SafeStringUtil.IsNullOrEmpty(row.GetValue("versiondata"))) || (SafeStringUtil.IsNullOrEmpty(row.GetValue("title"))))) {
						String versionData = row.GetValue("versiondata");
						nextLocator = row.GetValue("rows@next");
						// The extension is appended only when present. If the sanitized title is
						// Report, extension pdf gives Report.pdf, and an empty extension gives
						// just Report.
						String fileName = SafeStringUtil.ToSafeFileName(row.GetValue("title")) + (SafeStringUtil.IsNullOrEmpty(row.GetValue("fileextension")) ? "" : "." + row.GetValue("fileextension"));
						row.GetValues().Clear();
						if (!(SafeStringUtil.IsNullOrEmpty(localPath))) {
							String fullPath = localPath;
							fullPath += "\\";
							fullPath += fileName;
							FileBytes.Write(
								context,
								SafeStringUtil.DecodeBase64Bytes(versionData),
								fullPath,
								2);
							context.SetOutput("filename", fileName);
							context.SetOutput("fullpath", fullPath);
						} else {
							// The base64 encoding returns the version data as received; any other
							// encoding value decodes it to text.
							context.SetOutput(
								"filedata",
								(SafeStringUtil.EqualsIgnoreCase(encoding, "base64") ? versionData : SafeStringUtil.DecodeBase64Text(versionData)));
						}
						context.EmitRow();
					}
				}
				this.results.Clear();
			} while (!(SafeStringUtil.IsNullOrEmpty(nextLocator)));
		}

		public String GetEndpointPath()
		{
			String path = null;

			return path;
		}

		public void ReceiveRecord(IOptionBag record)
		{
			IResultRow row = ((IResultSource) (record)).GetRow();
			this.results.Add((Object) (row));
		}

		/// <summary>
		/// Rows collected by ReceiveRecord for the current pass. Execute clears this list after
		/// each pass.
		/// </summary>
		private ResultList results = new ResultList();
	}
}
