/*
 * Downloads a Jira attachment in two requests. The first fetches the attachment's metadata by id
 * and reads its "content" download URL. The second fetches the bytes from that URL. The bytes go
 * to one of three places: a file at FileLocation, a caller-supplied output stream, or base64 text
 * in the FileData output. A file-system permission is demanded only when a FileLocation is given.
 */
using System;

using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class DownloadAttachment : IProcedure
	{
		public string GetDescription()
		{
			return null;
		}

		public void Execute(ProcedureContext context)
		{
			string fileLocation = context.GetInput("FileLocation");
			// The stream is used only when no FileLocation is set; FileLocation takes precedence
			// over it.
			DataStream fileStream = (DataStream)context.GetObject("stream:FileStream");

			if (!Utils.IsNullOrEmpty(fileLocation))
			{
				ProviderConnection connection = (ProviderConnection)context.GetObject("connection");
				connection.DemandPermission(AccessType.FileSystem, "DownloadAttachment");
			}
			if (Utils.IsNullOrEmpty(context.GetInput("AttachmentId")))
			{
				throw JIRAErrors.Create("500", "'{0}' and '{1}' are required for this operation.", "AttachmentId");
			}

			DataItem request = context.CreateItem();
			Utils.CopyAttributes(context.GetInputItem(), request, false);
			JIRAHttpClient client = new JIRAHttpClient();
			string url = context.GetInput("BaseApiUrl") + "attachment/" + context.GetInput("AttachmentId");
			request.SetAttribute("url", url);
			request.SetAttribute("requesttype", "get");
			request.SetAttribute("repeatelementxpath", "/json");

			// Only the first returned item is read, and its "content" attribute is the URL the
			// bytes are fetched from.
			DataItem attachment = context.CallProcedure(client, request)[0];
			string contentUrl = attachment.GetAttribute("content");
			byte[] data = null;
			try
			{
				client.Http.SetUrl(contentUrl);
				// In streaming mode the body is written straight to the stream, so data stays
				// null; the downloader branch fills data for the file and base64 outputs.
				if (Utils.IsNullOrEmpty(fileLocation) && fileStream != null)
				{
					client.Http.SetOutputStream(fileStream);
					client.Request.Execute();
				}
				else
				{
					HttpDownloader downloader = new HttpDownloader();
					data = downloader.Download(client.Request, "GET");
				}
			}
			catch (Exception)
			{
				throw new ProviderException("500", "Error while downloading attachment.");
			}

			context.GetOutputItem().RemoveAttribute("*");
			if (!Utils.IsNullOrEmpty(fileLocation))
			{
				fileLocation = ResolveFilePath(context, fileLocation, attachment);
				FileUtils.WriteAllBytes(context, data, fileLocation, 2);
			}
			else if (fileStream == null)
			{
				context.SetOutput("FileData", Utils.ToBase64(data));
			}
			context.SetOutput("Success", "True");
			context.Push();
		}

		/// <summary>
		/// A path containing a '.' anywhere is taken as a full file name and returned unchanged.
		/// Otherwise it is treated as a folder and a file name is appended. Example: "/tmp/dl" with
		/// separator "/" and attachment name "report.pdf" becomes "/tmp/dl/report.pdf".
		/// </summary>
		private static string ResolveFilePath(ProcedureContext context, string path, DataItem attachment)
		{
			if (!path.Contains("."))
			{
				if (path.Contains(PathUtils.GetSeparator()))
				{
					path += path.EndsWith(PathUtils.GetSeparator()) ? "" : PathUtils.GetSeparator();
				}
				if (Utils.IsNullOrEmpty(context.GetInput("FileName")))
				{
					path += GetAttachmentFileName(attachment.GetAttribute("filename"));
				}
				else
				{
					path += context.GetInput("FileName");
				}
			}
			return path;
		}

		/// <summary>
		/// Keeps only the part after the last '/' or '\'. For example, "a/b\c.txt" gives "c.txt". A
		/// name that ends in a separator, or that is "." or "..", is rejected. Null or empty input
		/// is returned as is.
		/// </summary>
		private static string GetAttachmentFileName(string name)
		{
			if (Utils.IsNullOrEmpty(name))
			{
				return name;
			}
			int index = Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\'));
			string fileName = name.Substring(index + 1);
			if (Utils.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
			{
				throw new ProviderException("500", "Invalid attachment file name.");
			}
			return fileName;
		}
	}
}
