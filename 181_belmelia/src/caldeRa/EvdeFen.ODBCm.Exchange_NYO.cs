using System;
namespace caldeRa {
/// <summary>
/// This pulls 1 Inbox item from the server
/// </summary>
internal class NYO : NYE, dE, Fb {
		/// <summary>
		/// Acts as a connectivity check: a FindItem limited to one row from the inbox, selecting
		/// every field.
		/// </summary>
		public void at(RjO f) {
			cvj = f;
			// find out if this is part of a larger request
			this.R(f, false);
			string folderName = "inbox";
			int limit = 1;
			int pageSize = 1;
			string select = "*";
			B.Pn("url",f.Cv("server"));
			B.Pn("limit",limit + "");
			B.Pn("pagesize",pageSize + "");
			B.Pn("foldername",folderName);
			B.Pn("select",select);
			h.Clear();
			f.gk(new NEE(),B,this);
		}
		public String nB() {
			return "";
		}
		/// <summary>
		/// Returned rows are intentionally ignored; only the request's success matters.
		/// </summary>
		public void nC(RUG f) {
		}
}
} // namespace caldeRa
