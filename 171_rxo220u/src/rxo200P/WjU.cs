/*
 * Locks a Box file. DD builds a lock object with an optional expiry and a download-prevention
 * flag. The shared t sends any body to the file's endpoint with bearer auth and an optional
 * As-User header, then replaces the current row with a single Success column. WjN reuses t to
 * unlock.
 */
namespace rxo200P
{
	internal class WjU : qL
	{
		public string Dx()
		{
			string result = null;
			return result;
		}

		public void DD(iVj request)
		{
			string fileId = request.Lu("FileId");
			if (LF.Sk(fileId))
			{
				throw new HB("", "FileId is required.");
			}
			string expiresAt = request.Lu("ExpiresAt");
			bool preventDownload = LF.Cf(request.Lu("PreventDownload"), false);
			ee json = new ee();
			json.t("/json/lock/type", "lock", WR<Wc>.Y);
			if (!LF.Sk(expiresAt))
			{
				// ExpiresAt is parsed by HT.h and written in the "yyyy-MM-dd'T'HH:mm:ssZ" pattern.
				string value = HT.h(expiresAt).Hw().Hv("yyyy-MM-dd'T'HH:mm:ssZ");
				json.t("/json/lock/expires_at", value, WR<Wc>.Y);
			}
			// The flag becomes "true" or "false" and is stored with WR<Wc>.ajd, not the WR<Wc>.Y
			// used for the other fields.
			json.t("/json/lock/is_download_prevented", LF.oC(preventDownload).ToLower(), WR<Wc>.ajd);
			WjU.t(json.ToString(), request, fileId);
		}

		public static void t(string body, iVj request, string fileId)
		{
			string url = "https://api.box.com/2.0/files/" + fileId;
			Wi http = new Wi(request.Ky());
			http.n("application/json");
			http.k("Bearer " + request.Lu("accesstoken"));
			string asUserId = request.Lu("AsUserId");
			if (!LF.Sk(asUserId))
			{
				http.l("As-User", asUserId);
			}
			http.Av(url);
			iP client = new iP(http);
			try
			{
				client.t(body);
				client.W();
			}
			finally
			{
				// The client is released in finally, so a failed send still frees it.
				client.g();
			}
			// All existing columns are removed first, so the emitted row holds only Success.
			request.Ka().bq("*");
			request.Ka().PN("Success", "true");
			request.KP();
		}
	}
}
