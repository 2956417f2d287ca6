/*
 * Downloads Salesforce Document records and either saves each body to a local folder or returns it
 * in a filedata output. Execute picks one query: by Id, by Name with an optional Folderid filter,
 * by Folderid alone, or over all documents. ReceiveRecord gathers the returned rows into results.
 * Each pass turns qualifying rows into output rows, clears the list, and repeats while a row
 * supplied a rows@next locator.
 */
using System;

namespace SalesforceConnector
{
	internal class DownloadDocumentOperation : IOperation, IQueryProgress
	{
		private ResultList results = new ResultList();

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
			SessionConfigurator.ApplyConnectionSettings(context, options);
			// The timeout option is set to 0 for every query this operation runs.
			options.Set(
				"timeout",
				"0");
			if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("localpath")))) {
				ConfigProvider settings = (ConfigProvider) (context.GetObject("connection"));
				settings.SetValue(
					ConfigKeys.LastOperation,
					"DownloadDocument");
				localPath = context.GetAttribute("localpath");
			}
			do {
				if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("Id")))) {
					options.Set(
						"query",
						"SELECT Name,Body FROM Document WHERE Id = '" + SafeStringUtil.EscapeQuotes(
							context.GetAttribute("Id")) + "'");
					((IQueryRunner) (context)).Run(
						(IOperation) (new QueryOperation2()),
						options,
						(IQueryProgress) (this));
				} else {
					if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("Name")))) {
						// Folderid narrows a name lookup when given. For example, Name a.txt with
						// Folderid F1 adds AND Folderid = 'F1' after the name condition.
						String folderFilter = "";
						if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("Folderid")))) {
							folderFilter = " AND Folderid = '" + SafeStringUtil.EscapeQuotes(context.GetAttribute("Folderid")) + "'";
						}
						options.Set(
							"query",
							"SELECT Name,Body FROM Document WHERE Name = '" + SafeStringUtil.EscapeQuotes(
								context.GetAttribute("Name")) + "' " + folderFilter);
						((IQueryRunner) (context)).Run(
							(IOperation) (new QueryOperation2()),
							options,
							(IQueryProgress) (this));
					} else {
						if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("Folderid")))) {
							options.Set("query", "SELECT Name,Body FROM Document WHERE Folderid = '" + SafeStringUtil.EscapeQuotes(context.GetAttribute("Folderid")) + "'");
							((IQueryRunner) (context)).Run(
								(IOperation) (new QueryOperation2()),
								options,
								(IQueryProgress) (this));
						} else {
							// Only the unfiltered query pages. Once a locator is held, later
							// passes call QueryMoreStep with it instead of rerunning the query.
							if (SafeStringUtil.IsNullOrEmpty(nextLocator)) {
								options.Set("query", "SELECT Name,Body FROM Document");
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
				}
				for (Int32 index = 0; index < results.Size(); index++) {
					IResultRow row = (IResultRow) (this.results.GetAt(index));
					// Rows lacking a body or a name produce no output and do not change
					// nextLocator.
					if (!((SafeStringUtil.IsNullOrEmpty(row.GetValue("body"))) || (SafeStringUtil.IsNullOrEmpty(row.GetValue("name"))))) {
						String body = row.GetValue("body");
						nextLocator = row.GetValue("rows@next");
						String fileName = SafeStringUtil.ToSafeFileName(row.GetValue("name"));
						// Values on the row are cleared after the body, locator and name have been
						// copied out.
						row.GetValues().Clear();
						if (!(SafeStringUtil.IsNullOrEmpty(localPath))) {
							// The output path is localpath, a backslash and the sanitized name.
							String fullPath = localPath;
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
							// With the base64 encoding the body is returned as stored; otherwise
							// it is decoded to text.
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
