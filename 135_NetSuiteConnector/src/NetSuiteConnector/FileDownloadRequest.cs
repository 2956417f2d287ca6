/*
 * Downloads a file record's content to a local path. It runs GetRecordRequest with a file
 * reference, base64-decodes the returned Content, writes the bytes, and then reports success in
 * one pushed row.
 */
using System.Security;
using System.Transactions;
using System.Xml.XPath;

namespace NetSuiteConnector {
	class FileDownloadRequest : RequestBase, IRecordHandler {
		public string GetLabel() {
			string label = "";
			return label;
		} // method.

		public void Execute(ConfigSource source) {
			config = source;
			RequireField("webservicesurl");
			RequireField("FileId");
			RequireField("DownloadPath");

			string fileId = source.GetInput("FileId");
			string downloadPath = source.GetInput("DownloadPath");

			SearchRow input = source.CreateRow();
			// The nested request gets a fresh row seeded with the current properties. It then
			// receives webservicesurl and baseref, the two fields GetRecordRequest requires.
			StringUtil.CopyProperties(source.GetProperties(), input, true);

			// The id is XML-escaped because GetRecordRequest inserts baseref into its body
			// unchanged.
			string baseRef = "<platformMsgs:baseRef xsi:type=\"platformCore:RecordRef\" internalId=\"" + SecurityElement.Escape(fileId) + "\" type=\"file\"/>";

			input.Set("webservicesurl", config.GetInput("webservicesurl"));
			input.Set("baseref", baseRef);
			SearchRow result = source.Invoke(new GetRecordRequest(), input)[0];
			
		
			string content = result.Get("Content");
			// Empty or missing content still produces a file at the download path, zero bytes
			// long.
			if (StringUtil.IsNullOrEmptyText(content)) {
				byte[] empty = new byte[0];
				Cryptography.WriteFile(source, empty, downloadPath, 2);
			} else {
				Cryptography.WriteFile(source, StringUtil.DecodeBase64(content), downloadPath, 2);
			}
					

			source.SetOutput("issuccess", "true");

			source.PushRow();
		} // method.	
	} // class.
} // namespace.
