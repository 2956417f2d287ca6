using System;
using System.IO;
using System.Data.SqlTypes;
using System.Data.Common; 
using System.Xml.XPath;

namespace rxo220u {
	/// <summary>
	/// Downloads a file and either writes it to the directory specified by DownloadTo, writes it to the supplied stream, or returns it as a base64 encoded string.
	/// </summary>
	internal class SXR:fV {
		public static string[] ErrorMessagePaths = new string[]{
			"/json/message",
			"/json/context_info/errors/*/message"
		};

		public static string[] StatusPaths = new string[]{
			"/json/status"
		};

		///  <summary>
		///  Executes the operation.
		///  </summary>
		public void HQ(cef b){
			tB con = (tB)b.kX("connection"); 
			// saveToFile is true when DownloadTo is empty, the opposite of what its name suggests.
			bool saveToFile = pO.YF(b.kc("DownloadTo"));

			if(!saveToFile){
				con.A(On.s, "DownloadFile");
			}

			cOA c = b.JZ();
			pO.KK(b.JQ(), c, false);
			//Put the message and error message of an error response into the returned Error Exception
			pO.fX (c, ErrorMessagePaths, StatusPaths);

			string DownloadTo = b.kc("DownloadTo");
			cIZ FileStream = (cIZ) b.kX("stream:FileStream"); 

			SB hc = new SB(c);
			byte[] data = null;
			hc.dI("Bearer " + c.MH("accesstoken"));

			hc.x("*/*");
			hc.q("Expect", "100-Continue");
			hc.q("Proxy-Connection", "Keep-Alive");

			if (FileStream != null) {
				hc.kV(FileStream);
			}

			string AsUserId = b.kc("AsUserId");
			if (!pO.YF(AsUserId)) {
				hc.q("As-User", AsUserId);
			}

			String file_id = b.kc("FileID");
			if (pO.YF(file_id)) {
				throw new Af("", "FileId is required.");
			}
			string file_version_id = b.kc("FileVersionID");
			// An empty FileVersionID adds nothing, so the current version is downloaded.
			file_version_id        = pO.YF (file_version_id) ? "" : "?version=" + file_version_id;

			string url = "https://api.box.com/2.0/files/" + file_id + "/content" + file_version_id;
			hc.lx(url);

			ct hd = new ct (hc);
			Sc zf = new Sc();
			hd.d(zf);

			try {
				data = zf.A(hd,"GET");
			} finally {
				hd.j();
			}

			string Name = b.kc("Name");
			if (pO.YF(Name)) {
				string content_disposition_header = (string)hd.P().U("content-disposition");
				// Reads the part after "''" in the third ';' segment, the RFC 5987 filename*
				// value, then percent-decodes it with pO.YO.
				var attachment_string = content_disposition_header.Split(new char[]{(';')});
				var filename_string = attachment_string[2].Split(new string[]{"''"}, StringSplitOptions.None);
				// Directory parts are removed so a header name cannot point outside DownloadTo.
				Name = BaseName(pO.YO(filename_string[1].Replace("\"", "")));
			}

			bool useSimpleName = pO.QH(b.kc("UseSimpleName"), false);
			if (useSimpleName)
				Name = EscapeForFileName(Name);

			b.Jg().MN("*");

			if (!pO.YF(DownloadTo)) {
				string nm           = null;

				// A separator is added only when DownloadTo does not already end with one.
				nm = pO.z(DownloadTo, cuB.Y(), true) ? DownloadTo+Name : DownloadTo+cuB.Y()+Name;
				kM.q (b, data, nm, 2);
			} else if(FileStream == null) {
				// Base64 data is returned only when there is neither a DownloadTo nor a stream.
				b.aa("FileData", pO.FY (data));
			}

			b.aa("Success", "true");
			b.FL();
		}

		// Keeps only the last segment of a name that carries directory parts.
		private static string BaseName(string name) {
			int i = name.LastIndexOfAny(new char[] { '/', '\\' });
			return i >= 0 ? name.Substring(i + 1) : name;
		}

		public string EscapeForFileName(string x) {
			string[] Chars = new string[] {
				"/",
				"\\",
				":",
				"*",
				"?",
				"<",
				">",
				"|"
			};

			foreach (string i in Chars) {
				// Each character that is invalid in a file name is removed, not replaced.
				x = pO.fM(x, i, "");
			}

			return x;
		}

		public string yg() {
			string op=null;
			return op;
		}
	}
}
