/*
 * EE builds the REST request URL for a file's raw content. It rejects a missing file or remotefile
 * input with error "500" and keeps file in n. P is then filled from the site url, a site path
 * taken from any /sites/ segment, and the remote path made relative to that site.
 */
using System;

namespace rso200w {
	internal class tyA : tyd {
		private static readonly string RequestUrlFormat = "{0}/_api/web/GetFileByServerRelativeUrl('{1}')/$value";
		public static string[] J = { "file", "remotefile" };
		public override void EE() {
			foreach (string inputName in J) {
				if (BW.wy(W.hy(inputName))) {
					throw tLG.H("500", "The input, '{0}' must be specified.", inputName);
				}
			}

			n = W.hy("file");
			string siteUrl = tyd.i(W.hy("url"));
			P = BW.CB(RequestUrlFormat, siteUrl, BW.wG(GetSitePath(siteUrl) + GetRelativePath(W.hy("remotefile"), siteUrl)));
		}
		private string GetSitePath(string siteUrl) {
			string[] parts;
			string siteName, sitePath;
			// When nO's parts end in "team", sitePath becomes "/sites/team"; a URL without the
			// /sites/ match gets no prefix.
			if (BW.nX(siteUrl, "/sites/", true)) {
				parts = BW.nO(siteUrl, true, "/");
				siteName = parts[parts.Length - 1];
				sitePath = "/sites/" + siteName;
			} else {
				sitePath = "";
			}
			return sitePath;
		}
		private string GetRelativePath(string remoteFile, string siteUrl) {
			string path = remoteFile, result;
			if (BW.nn(remoteFile, "", true) || BW.nn(remoteFile, "", true)) {
				// For "Docs/Lists/Tasks/a.txt" the path becomes "/lists/tasks/a.txt": it is
				// lowercased and cut from the first "/lists" onward.
				if (BW.nX(remoteFile, "/Lists", true)) {
					path = remoteFile.ToLower().Substring(remoteFile.ToLower().IndexOf("/lists"));
				} else {
					if (BW.nX(remoteFile, siteUrl, true)) {
						path = BW.nm(remoteFile.ToLower(), siteUrl.ToLower(), "");
					} else {
						throw tLG.H("DownloadAttachment", "Please provide correct input for {0}.", "RemoteFile");
					}
				}
			} else {
				path = BW.nm(path, "\\", "/");
				if (!BW.nn(path, "", false)) {
					path = "/" + path;
				}
			}
			result = path;
			return result;
		}
	}
}
