/*
 * Downloads a file's content, optionally a specific version, and delivers it in one of three ways:
 * written under the DownloadTo folder, sent to a caller-supplied stream, or returned as FileData
 * produced by Wv.xm. The file name comes from the Name input or, failing that, from the
 * content-disposition response header. iX can simplify the name, and IsWithinFolder checks it
 * before anything is written.
 */
using System.IO;

namespace dwo220T
{
	internal class Qda : MelmeTro.RSBOperation
	{
		public static string[] u;

		public static string[] l;

		public void Exec(MelmeTro.RSBContext context)
		{
			Mx connection = (Mx)context.GetObject("connection");
			if (!Wv.gm(context.GetInput("DownloadTo")))
			{
				// Only when DownloadTo is set is the connection marked DownloadFile via r with
				// ni.U.
				connection.r(ni.U, "DownloadFile");
			}
			MelmeTro.RSBItem item = context.CreateItem();
			Wv.OA(context.GetInputItem(), item, false);
			Wv.Id(item, u, l);
			string downloadTo = context.GetInput("DownloadTo");
			// A supplied stream is attached to the request, and FileData is then not produced.
			Plf stream = (Plf)context.GetObject("stream:FileStream");
			Qx request = new Qx(item);
			request.z("Bearer " + item.GetAttr("accesstoken"));
			request.a("*/*");
			request.r("Expect", "100-Continue");
			request.r("Proxy-Connection", "Keep-Alive");
			if (stream != null)
			{
				request.CE(stream);
			}
			string asUserId = context.GetInput("AsUserId");
			if (!Wv.gm(asUserId))
			{
				request.r("As-User", asUserId);
			}
			string fileId = context.GetInput("FileID");
			if (Wv.gm(fileId))
			{
				throw new MelmeTro.RSBException("", "FileId is required.");
			}
			string version = context.GetInput("FileVersionID");
			// FileVersionID becomes a query, e.g. 42 gives "/content?version=42"; an empty value
			// adds nothing.
			version = (Wv.gm(version) ? "" : ("?version=" + version));
			string baseURL = "https://api.box.com/2.0/files/" + fileId + "/content" + version;
			request.Du(baseURL);
			Pf client = new Pf(request);
			Qg handler = new Qg();
			client.Q(handler);
			byte[] data = null;
			try
			{
				data = handler.N(client, "GET");
			}
			finally
			{
				client.N();
			}
			string name = context.GetInput("Name");
			if (Wv.gm(name))
			{
				// Takes the third ';' segment and the text after "''", then drops the quotes: for
				// attachment; filename="a.txt"; filename*=UTF-8''a.txt this yields "a.txt" before
				// Wv.gK is applied.
				string disposition = (string)client.U().y("content-disposition");
				string[] parts = Wv.cv(disposition, ';');
				string[] fileNameParts = Wv.cN(parts[2], "''");
				name = Wv.gK(Wv.Is(fileNameParts[1], "\"", ""));
			}
			if (Wv.wv(context.GetInput("UseSimpleName"), false))
			{
				name = iX(name);
			}
			context.GetOutputItem().ClearAttrs("*");
			if (!Wv.gm(downloadTo))
			{
				// A separator from PuE.fX() is appended when the folder lacks one, so folder +
				// name joins into a single path.
				string folder = Wv.II(downloadTo, PuE.fX(), true) ? downloadTo : (downloadTo + PuE.fX());
				string path = folder + name;
				// Rejects names such as "..\x" whose resolved path lies outside the folder.
				if (!IsWithinFolder(folder, path))
				{
					throw new MelmeTro.RSBException("", "The file name resolves to a location outside of DownloadTo.");
				}
				yi.N(context, data, path, 2);
			}
			else if (stream == null)
			{
				context.SetOutput("FileData", Wv.xm(data));
			}
			context.SetOutput("Success", "true");
			context.PushItem();
		}

		/// <summary>
		/// Normalises both paths with Path.GetFullPath so that ".." segments are resolved. It then
		/// requires the path to start with the folder plus a trailing separator, ignoring case, and
		/// to be longer than it. For example, folder C:\dl with path C:\dl2\a fails because C:\dl\
		/// is not a prefix, and the folder itself fails the length test.
		/// </summary>
		private static bool IsWithinFolder(string folder, string path)
		{
			string root = Path.GetFullPath(folder);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}
			string full = Path.GetFullPath(path);
			return full.Length > root.Length && full.StartsWith(root, System.StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Removes the eight characters / \ : * ? &lt; &gt; | by replacing each with an empty
		/// string, e.g. "a:b?.txt" becomes "ab.txt".
		/// </summary>
		public string iX(string name)
		{
			string[] invalidChars = new string[8];
			invalidChars[0] = "/";
			invalidChars[1] = "\\";
			invalidChars[2] = ":";
			invalidChars[3] = "*";
			invalidChars[4] = "?";
			invalidChars[5] = "<";
			invalidChars[6] = ">";
			invalidChars[7] = "|";
			for (int i = 0; i < invalidChars.Length; i++)
			{
				string oldValue = invalidChars[i];
				name = Wv.Is(name, oldValue, "");
			}
			string result = name;
			return result;
		}

		public string Info()
		{
			string result = null;
			return result;
		}

		public Qda()
		{
		}

		static Qda()
		{
			string[] array = new string[2];
			array[0] = "/json/message";
			array[1] = "/json/context_info/errors/*/message";
			u = array;
			array = new string[1];
			array[0] = "/json/status";
			l = array;
		}
	}
}
