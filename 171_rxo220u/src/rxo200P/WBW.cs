/*
 * Downloads a Dropbox file, zipped folder or Paper document to a local folder. DD builds the JSON
 * argument from the Id, Path and FileType inputs and sends it in the Dropbox-API-Arg header. It
 * then parses the metadata returned in the dropbox-api-result response header, which makes Hw set
 * fileName. Only after that does DD build the target path, check that it stays inside DownloadTo,
 * and write the body bytes. fileType, asZip and exportFormat are set in DD before parsing, because
 * Hw reads them.
 */
using System;
using System.IO;

namespace rxo200P
{
	internal class WBW : qL, WV
	{
		private string fileName;

		private bool asZip;

		private string fileType;

		private string exportFormat;

		public void DD(iVj request)
		{
			this.fileType = request.Lu("FileType");
			string id = request.Lu("Id");
			string path = request.Lu("Path");
			string downloadTo = request.Lu("DownloadTo");
			this.asZip = LF.Cf(request.Lu("AsZip"), false);
			this.exportFormat = request.Lu("ExportFormat");
			iPT argument = new iPT();
			// For plain files the argument key is always "path" and takes the Id when one is
			// given, otherwise Path. With neither, the request fails before any call is made.
			if (LF.CY(this.fileType, "file"))
			{
				if (!LF.Sk(id))
				{
					argument.bz("{\"path\":\"").bz(JsonEscape(id)).bz("\"}");
				}
				else
				{
					if (LF.Sk(path))
					{
						throw new HB("Execute Request", "To query this table you have to specify a file Id.");
					}
					argument.bz("{\"path\":\"").bz(JsonEscape(path)).bz("\"}");
				}
			}
			else
			{
				// Paper documents need an Id. A missing ExportFormat defaults to html and is
				// lowercased, so "HTML" becomes "html".
				if (!LF.Sk(id))
				{
					argument.bz("{\"doc_id\":\"").bz(id).bz("\",");
				}
				else
				{
					throw new HB("Execute Request", "To query this table you have to specify a file Id.");
				}
				if (this.exportFormat == null)
				{
					this.exportFormat = "html";
				}
				argument.bz("\"export_format\":\"").bz(LF.oZ(this.exportFormat).ToLower()).bz("\"}");
			}
			string url;
			// A Paper download takes precedence over AsZip. Otherwise AsZip chooses the zip
			// endpoint over the single-file one.
			if (LF.CY(this.fileType, "paper"))
			{
				url = "https://api.dropboxapi.com/2/paper/docs/download";
			}
			else if (this.asZip)
			{
				url = "https://content.dropboxapi.com/2/files/download_zip";
			}
			else
			{
				url = "https://content.dropboxapi.com/2/files/download";
			}
			WBO client = new WBO(request);
			client.P.Nx(this);
			client.P.s(false);
			client.NS(url);
			client.R.l("Dropbox-API-Arg", argument.ToString());
			client.Nj(argument.ToString());
			iN response = new iN();
			client.h.p(response);
			client.h.j();
			string apiResult = (string)client.h.U().t("dropbox-api-result");
			Wg parser = new Wg(request);
			string repeatXpath;
			// Zip responses carry the item under metadata, so rows are taken from /json/metadata
			// rather than /json.
			if (LF.CY(this.fileType, "paper"))
			{
				repeatXpath = "/json";
			}
			else if (this.asZip)
			{
				repeatXpath = "/json/metadata";
			}
			else
			{
				repeatXpath = "/json";
			}
			parser.l(true);
			parser.lr(false);
			parser.F(this);
			// Hw runs during this call and sets fileName, so the target path built below depends
			// on this parse having run first.
			parser.F(apiResult, repeatXpath);
			// DownloadTo must be non-empty: an empty string makes this index throw. A missing
			// separator is added, so "C:\out" becomes "C:\out\".
			char last = downloadTo[downloadTo.Length - 1];
			string folder = (last != '\\' && last != '/') ? (downloadTo + "\\") : downloadTo;
			string target = folder + this.fileName;
			// A name such as "..\x" resolves outside the folder, and the download is rejected
			// before anything is written.
			if (!WBW.IsInsideFolder(folder, target))
			{
				throw new HB("500", "The file name '" + this.fileName + "' does not resolve to a location inside the download folder.");
			}
			byte[] data = response.r();
			LF.I(request, data, target);
			// Success is "True" only when the response had at least one byte.
			string success = (data.Length != 0) ? "True" : "False";
			request.Rv("Success", success);
			request.KP();
		}

		private static string JsonEscape(string value)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (char c in value)
			{
				if (c == '"' || c == '\\')
				{
					sb.Append('\\').Append(c);
				}
				else if (c < 0x20 || c > 0x7e)
				{
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Both paths are resolved first, so "C:\out\..\x" becomes "C:\x" and fails the prefix
		/// test. The target must also be strictly longer than the folder, which rejects the folder
		/// itself. The comparison ignores case.
		/// </summary>
		private static bool IsInsideFolder(string folder, string target)
		{
			string folderFull = Path.GetFullPath(folder);
			string targetFull = Path.GetFullPath(target);
			return targetFull.Length > folderFull.Length && targetFull.StartsWith(folderFull, StringComparison.OrdinalIgnoreCase);
		}

		public string Dx()
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// Called for each parsed metadata row. Paper titles get ".html" for the html format and
		/// ".markdown" for any other format; file names get ".zip" when AsZip is set.
		/// </summary>
		public void Hw(iVj request)
		{
			if (LF.CY(this.fileType, "paper"))
			{
				this.fileName = request.Ka().bP("title");
				if (iPV.n(this.exportFormat, "html"))
				{
					this.fileName += ".html";
				}
				else
				{
					this.fileName += ".markdown";
				}
			}
			else
			{
				this.fileName = request.Ka().bP("name");
				if (this.asZip)
				{
					this.fileName += ".zip";
				}
			}
		}

		public void Hy(ked<iBq> rows)
		{
		}
	}
}
