/*
 * Downloads a Box file's content, optionally for a given FileVersionID, to one of three places: a
 * caller-supplied stream, a file under DownloadTo, or the FileData output. Exec builds the
 * authenticated request to files/{id}/content and picks the target. If Name is given, the file is
 * named from it. If Name is absent, the file is named later from the Content-Disposition header:
 * the overridden je opens that file and hands it to the client during the transfer. Errors raised
 * inside je are held in pendingError and rethrown from Exec once the transfer call returns.
 */
using System;
using System.Web;
using System.IO;
using System.Net.Security;
using MelmeTro;

namespace dwo230R
{
	internal class DownloadFileOperation : js, MelmeTro.RSBOperation
	{
		public static string[] ErrorMessagePaths = { "/json/message", "/json/context_info/errors/*/message" };

		public static string[] StatusPaths = { "/json/status" };

		/// <summary>
		/// These fields are shared between Exec and the header handler je: the context to read
		/// inputs from, the client to hand a stream to, the open target stream, and any error je
		/// could not throw.
		/// </summary>
		private MelmeTro.RSBContext currentContext;
		private jQ client;
		private NxO fileStream;
		private MelmeTro.RSBException pendingError;
		public void Exec(MelmeTro.RSBContext context)
		{
			currentContext = context;
			string fileId = context.GetInput("FileID");

			if (KK.aG(fileId))
			{
				throw new MelmeTro.RSBException("", "FileId is required.");
			}
			sG connection = (sG)context.GetObject("connection");
			string downloadTo = context.GetInput("DownloadTo");
			bool hasDownloadTo = !KK.aG(downloadTo);

			if (hasDownloadTo)
			{
				connection.J(ve.p, "DownloadFile");
			}
			MelmeTro.RSBItem item = context.CreateItem();
			KK.BU(context.GetInputItem(), item, false);
			KK.mK(item, DownloadFileOperation.ErrorMessagePaths, DownloadFileOperation.StatusPaths);
			jO request = new jO(item, Wa.Qb(context));
			request.X("Bearer " + item.GetAttr("accesstoken"));
			request.L("*/*");
			request.C("Expect", "100-Continue");
			request.C("Proxy-Connection", "Keep-Alive");
			// The option text asks that the stream stay open after the transfer; Exec closes it
			// itself further down and reports a failure to close.
			request.Vp("CloseStreamAfterTransfer=FALSE");
			string asUserId = context.GetInput("AsUserId");

			if (!KK.aG(asUserId))
			{
				request.C("As-User", asUserId);
			}
			string version = context.GetInput("FileVersionID");
			// Example: FileVersionID 42 gives files/{id}/content?version=42. A blank version adds
			// nothing to the URL.
			version = ((KK.aG(version)) ? "" : "?version=" + version);
			string url = "https://api.box.com/2.0/files/" + context.GetInput("FileID") + "/content" + version;
			request.FW(url);
			// A plain js instance performs the transfer by default. Only when DownloadTo is set,
			// there is no stream and Name is absent does this object take over, so its je override
			// sees the response headers.
			js downloader = new js();
			this.fileStream = (NxO)context.GetObject("stream:FileStream");

			// A stream found under stream:FileStream takes precedence over DownloadTo. Without
			// DownloadTo, no file is opened here.
			if (this.fileStream == null && hasDownloadTo)
			{
				string name = context.GetInput("Name");
				string path;
				if (!KK.aG(name))
				{
					bool useSimpleName = KK.Rk(context.GetInput("UseSimpleName"), false);

					if (useSimpleName)
					{
						name = DownloadFileOperation.RemoveInvalidCharacters(name);
					}
					path = KK.U(downloadTo, name);
					this.fileStream = (NxO)BBh.Y(context, path, 2);
				}
				else
				{
					downloader = this;
				}
			}
			request.YL(this.fileStream);
			client = new jQ(request);
			byte[] data = downloader.S(client, "GET");
			// An error caught in je surfaces only here, after the transfer call has returned and
			// before the stream is closed.
			if (pendingError != null)
			{
				throw pendingError;
			}
			if (this.fileStream != null)
			{
				try
				{
					this.fileStream.se();
				}
				catch (Exception)
				{
					throw jRI.T("", "Failed to close the stream for the FileStream object/File handle you have specified.", new object[0]);
				}
			}
			// Every attribute is cleared first, so the pushed item carries only FileData, when
			// there is data, and Success.
			context.GetOutputItem().ClearAttrs("*");

			if (data != null && data.Length > 0)
			{
				context.SetOutput("FileData", KK.CG(data));
			}

			context.SetOutput("Success", "true");
			context.PushItem();
		}//end Exec

		/// <summary>
		/// Reads index 2 of the parts KK.ay returns for ';' and index 1 of KK.ak's result for "''",
		/// then strips double quotes. A header with fewer parts, or without that marker in the
		/// third part, makes the indexing throw, and je catches only RSBException.
		/// </summary>
		private static string GetFileName(string disposition)
		{
			string[] parts = KK.ay(disposition, ';');
			string[] nameParts = KK.ak(parts[2], "''");
			string fileName = KK.ao(KK.Bo(nameParts[1], "\"", ""));
			return fileName;
		}
		/// <summary>
		/// Keeps only the text after the last '/', '\\' or ':'. For example, ../../x.txt becomes
		/// x.txt before it is joined to DownloadTo. A name with none of these characters is
		/// returned whole.
		/// </summary>
		private static string GetLeafName(string name)
		{
			int index = name.LastIndexOfAny(new char[] { '/', '\\', ':' });
			return index < 0 ? name : name.Substring(index + 1);
		}
		/// <summary>
		/// Each of the eight listed characters is passed to KK.Bo in turn with an empty
		/// replacement, and the final string is returned.
		/// </summary>
		private static string RemoveInvalidCharacters(string name)
		{
			string[] invalidCharacters = new string[8] { "/", "\\", ":", "*", "?", "<", ">", "|" };
			string[] characters = invalidCharacters;
			int index = 0;
			for (; index < characters.Length; index++)

			{
				string character = characters[index];
				name = KK.Bo(name, character, "");
			}
			string result = name;
			return result;
		}
		/// <summary>
		/// Header handler. After the base handling, a header matched as content-disposition yields
		/// a file name. The name is reduced to its leaf and rejected if it is blank, '.' or '..'.
		/// It is optionally simplified, joined to DownloadTo, opened through BBh.Y and handed to
		/// the client through Qi. Other headers only get the base handling.
		/// </summary>
		public override void je(string name, string value)
		{

			base.je(name, value);

			if (KK.Rd(name, "content-disposition"))
			{
				try
				{
					string downloadTo = currentContext.GetInput("DownloadTo");
					string fileName = DownloadFileOperation.GetLeafName(DownloadFileOperation.GetFileName(value));
					if (KK.aG(fileName) || fileName == "." || fileName == "..")
					{
						throw new MelmeTro.RSBException("", "The file name in the Content-Disposition header is not valid.");
					}
					bool useSimpleName = KK.Rk(currentContext.GetInput("UseSimpleName"), false);

					if (useSimpleName)
					{
						fileName = DownloadFileOperation.RemoveInvalidCharacters(fileName);
					}
					string path = KK.U(downloadTo, fileName);
					this.fileStream = (NxO)BBh.Y(currentContext, path, 2);
					client.Qi(this.fileStream);
				}
				catch (MelmeTro.RSBException ex)
				{
					// The exception is stored rather than thrown, so Exec can raise it after the
					// transfer. Exceptions of any other type are not caught here.
					pendingError = ex;
				}
			}
		}
		public string Info()
		{
			string info = null;

			return info;
		}
	}
}
