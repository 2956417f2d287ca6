/*
 * Downloads Salesforce files linked to a record through ContentDocumentLink and ContentVersion,
 * saving each one to a local folder or setting its data as output. Execute first collects the
 * ContentDocumentIds linked to the objectId attribute. It then downloads either every listed
 * document or only the one named by the id attribute. DownloadContentVersion queries one
 * document's version and passes it to SaveFile when localPath is set.
 */
using System;

namespace SalesforceConnector
{
	internal class DownloadFileHelper : IOperation
	{
		public void Execute(IExecutionContext context)
		{
			IOptionBag options = context.CreateOptions();
			SafeStringUtil.CopyAttributes(
				context.GetAttributes(),
				options,
				false);
			String objectId = context.GetAttribute("objectId");
			String documentId = context.GetAttribute("id");
			String localPath = "";
			if (!(SafeStringUtil.IsNullOrEmpty(context.GetAttribute("localPath")))) {
				ConfigProvider settings = (ConfigProvider) (context.GetObject("connection"));
				settings.SetValue(
					ConfigKeys.LastOperation,
					"DownloadFile");
				localPath = context.GetAttribute("localPath");
			}
			// The linked IDs are queried even when an id attribute is given; in that case the list
			// is not used.
			String[] documentIds = GetContentDocumentIds(context, options, objectId);
			if (SafeStringUtil.IsNullOrEmpty(documentId)) {
				foreach (String id in documentIds) {
					DownloadContentVersion(context, options, localPath, id);
				}
			} else {
				DownloadContentVersion(
					context,
					options,
					localPath,
					documentId);
			}
		}

		/// <summary>
		/// Reads only the first returned record, and returns without output when the query finds
		/// none.
		/// </summary>
		private static void DownloadContentVersion(
			IExecutionContext context,
			IOptionBag options,
			String localPath,
			String documentId)
		{
			String soql = SafeStringUtil.FormatValue("SELECT Title, FileExtension, VersionData FROM ContentVersion WHERE ContentDocumentId = '{0}'", SafeStringUtil.EscapeQuotes(documentId));
			options.Set(
				"query",
				soql);
			IOptionBag[] records = context.Collect(
				(IOperation) (new QueryOperation2()),
				options);
			if (records.Length == 0) {
				return;
			}
			String title = SafeStringUtil.ToSafeFileName(records[0].Get("title"));
			String extension = records[0].Get("fileExtension");
			String versionData = records[0].Get("versionData");
			if (!(SafeStringUtil.IsNullOrEmpty(localPath))) {
				String fullPath = SafeStringUtil.CombinePath(localPath, title + "." + extension);
				SaveFile(
					context,
					fullPath,
					versionData);
			} else {
				context.SetOutput(
					"FileData",
					SafeStringUtil.EqualsIgnoreCase(context.GetAttribute("encoding"), "base64") ? versionData : SafeStringUtil.DecodeBase64Text(versionData));
			}
		}

		/// <summary>
		/// When the target file already exists, a suffix from GetUniqueSuffix is inserted into the
		/// path before writing. An IOException from writing is rethrown as a
		/// SalesforceJobException.
		/// </summary>
		private static void SaveFile(IExecutionContext context, String path, String content)
		{
			try {
				if (SafeStringUtil.FileExists(path)) {
					path = SafeStringUtil.InsertSuffix(path, SafeStringUtil.GetUniqueSuffix(path));
				}
				FileBytes.Write(context, SafeStringUtil.DecodeBase64Bytes(content), path, 2);
				context.SetOutput("FileName", SafeStringUtil.GetFileName(path));
				context.SetOutput("FullPath", path);
				context.EmitRow();
			} catch (System.IO.IOException ex) {
				throw new SalesforceJobException(SafeStringUtil.GetMessage(ex));
			}
		}

		/// <summary>
		/// Returns one ContentDocumentId per ContentDocumentLink row for the record, in the order
		/// the query returns them. No links gives an empty array.
		/// </summary>
		private static String[] GetContentDocumentIds(
			IExecutionContext context,
			IOptionBag options,
			String objectId)
		{
			String soql = SafeStringUtil.FormatValue("SELECT ContentDocumentId FROM ContentDocumentLink WHERE Linkedentityid = '{0}'", SafeStringUtil.EscapeQuotes(objectId));
			options.Set(
				"query",
				soql);
			IOptionBag[] records = context.Collect(
				(IOperation) (new QueryOperation2()),
				options);
			String[] ids = new String[records.Length];
			for (int index = 0; index < records.Length; index++) {
				ids[index] = records[index].Get("contentDocumentId");
			}
			String[] result = ids;
			return result;
		}

		public String GetEndpointPath()
		{
			String path = null;

			return path;
		}
	}
}
