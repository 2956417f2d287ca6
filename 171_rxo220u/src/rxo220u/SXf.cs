/*
 * Permanently deletes each item listed by a TrashedItems query, one request per item, at the
 * endpoint that matches its type. The first failed request stops the loop and raises a 500 error;
 * otherwise the output row reports success as true.
 */
using System;

namespace rxo220u {
	/// <summary>
	/// Empties the trash by permanently deleting every trashed item.
	/// </summary>
	internal class SXf:fV {
		///  <summary>
		///  Executes the operation.
		///  </summary>
		public void HQ(cef b) {
			string query = "SELECT Id, type FROM TrashedItems";

			if (!pO.YF(b.kc("AsUserId"))) {
				// Single quotes are doubled so the value stays inside the quoted literal, e.g.
				// O'Neil becomes O''Neil.
				query = query + " WHERE AsUserId ='" + b.kc("AsUserId").Replace("'", "''") + "'";
			}

			cOA[] items = SVd.f(query, (tB)b.kX("connection"));
			bool success = true;

			foreach (cOA item in items) {
				success = DeleteFromTrash(b, item.MH("id"), item.MH("type"));
				// Items deleted before a failure stay deleted; the remaining ones are not
				// attempted.
				if (!success)
					break;
			}

			if (!success) {
				throw SXt.R("500", "Trash could not be deleted successfully");
			}

			b.aa("success", "true");
			b.FL();
		}

		// Permanently deletes a single trashed item; returns false if the request failed.
		private static bool DeleteFromTrash(cef b, string id, string type) {
			// Any type other than file or folder falls through to the web_links endpoint.
			string url = pO.QN(type, "file") ? "https://api.box.com/2.0/files/{0}/trash"
			           : pO.QN(type, "folder") ? "https://api.box.com/2.0/folders/{0}/trash"
			           : "https://api.box.com/2.0/web_links/{0}/trash";

			SB hc = new SB(b.JQ());
			hc.dI("Bearer " + b.kc("accesstoken"));

			string asUserId = b.kc("AsUserId");
			if (!pO.YF(asUserId)) {
				hc.q("As-User", asUserId);
			}

			hc.lx(pO.rG(url, id));
			ct hd = new ct(hc);

			try {
				hd.w();
			} catch (Exception) {
				// Every exception becomes false, so the caller reports only the generic message.
				return false;
			} finally {
				hd.j();
			}

			return true;
		}

		public string yg() {
			string op = "";
			return op;
		}
	}
}
