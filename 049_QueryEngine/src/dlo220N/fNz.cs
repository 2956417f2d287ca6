/*
 * Turns SQL select criteria into Gmail REST parameters held in e. Bw walks criteria trees; ow
 * converts each comparison into currentName/currentParam, which Bw stores unless it is inside an
 * OR group, where the pair is merged into a single "OR" text. After the criteria, Zw adds the
 * label filter and page token, splits labelids, and calls BuildQuery, which folds query-filter
 * entries into one "q" parameter. fMU.h then builds the path from fYo templates. h, G and r build
 * request bodies for inserts.
 */
using System;
using System.Collections.Generic;
using dlo220N;

namespace dlo220N
{
	internal class fNz : fMU
	{
		/// <summary>
		/// Set by an equality filter on a column whose MP() holds, or by an "id=" continuation;
		/// while set, Zw adds no label filter.
		/// </summary>
		private bool filterById = false;
		private string pageToken;
		private fMp currentParam;
		private bool inOrGroup = false;
		private bool hasOtherColumns = false;
		private string currentName;
		private bool includeAttachmentData = true;

		public fNz(xkE table, ozE schema) : base(table, schema)
		{}

		public override bool AX(xkj column)
		{
			// && binds tighter than ||, so this latches true once any column other than Id or
			// ThreadId is seen; P() reads it.
			hasOtherColumns = hasOtherColumns || !oLz.Tv(column.c(), "Id") && !oLz.Tv(column.c(), "ThreadId");
			bool processed = true;
			return processed;
		}

		protected internal override void Zw()
		{
			string labelId = E.fd("other:labelId");
			// Only table type 1 gets the labelId taken from the table info's other:labelId.
			if (fos == (xRo)1 && !oLz.hN(labelId) && !filterById) {
				e.c("labelId", new fMp("labelIds", labelId));
			}
			if (!oLz.hN(pageToken)) {
				e.c("pageToken", new fMp("pageToken", pageToken));
			}
			// This value was consumed in ow and is not sent as a request parameter.
			if (e.ContainsKey("includeattachmentdata")) {
				e.Remove("includeattachmentdata");
			}
			// "A,B" becomes labelids0 and labelids1, each named labelIds, so every label is a
			// separate parameter.
			if (e.ContainsKey("labelids")) {
				string[] parts = oLz.Ib(((fMp)e.O("labelids")).e(), ",");
				e.Remove("labelids");
				for (int x = 0; x < parts.Length; x++) {
					e.c("labelids" + x, new fMp("labelIds", parts[x]));
				}
			}
			// Must run before fMU.h so that the folded entries are gone and "q" is present.
			BuildQuery();
			o = fMU.h(e, fYo.W(fos, E.b()), true, true);
		}

		/// <summary>
		/// Keys are copied into an array first, so removing entries inside the loop is allowed.
		/// Query-filter entries append "name:value " in key order; an "OR" entry appends its
		/// prebuilt text. For example, entries from:"a" and subject:"hi" give q = from:"a"
		/// subject:"hi" after the trim.
		/// </summary>
		private void BuildQuery()
		{
			fxi q = new fxi();
			String[] keys = oLz.ht(e);
			for (int x = 0; x < keys.Length; x++) {
				String key = keys[x];
				fMp currentSearchInfo = (fMp)e.O(key);
				if (currentSearchInfo.G() != null && oLz.TJ(currentSearchInfo.G().fd("other:queryFilter"), false)) {
					string op = currentSearchInfo.N();
					string value = currentSearchInfo.e();
					q.Mj(op).Mj(":").Mj(value).Mj(" ");
					e.Remove(key);
				} else if(oLz.Tv(key, "OR")) {
					q.Mj(currentSearchInfo.e());
					e.Remove(key);
				}
			}
			if (q.I() > 0) {
				e.c("q", new fMp("q", q.ToString().Trim()));
			}
		}

		/// <summary>
		/// For an xVQ group, both sides are visited; the left side's name and param are saved
		/// before the right side overwrites them. inOrGroup is set before each recursion so that ow
		/// refuses non-query-filter columns inside OR.
		/// </summary>
		public override bool Bw(xkc criteria, xiR<fMp> list, bool flag)
		{
			bool processed;
			if (criteria is xVQ) {
				fxi sb = new fxi();
				inOrGroup = (((xVQ)criteria).v() == (xNU)2);
				bool f = Bw(((xVQ)criteria).N(), list, flag);
				String aop = this.currentName;
				fMp rdparam = this.currentParam;
				inOrGroup = (((xVQ)criteria).v() == (xNU)2);
				bool s = Bw(((xVQ)criteria).W(), list, flag);
				// When both sides succeeded, this builds (n1:"v1")  OR (n2:"v2"). A left side that
				// is already an OR text is reused as is, so A OR B OR C chains on, and the result
				// is named "OR".
				if (((xVQ)criteria).v() == (xNU)2) {
					inOrGroup = false;
					if (f && s) {
						if (oLz.Tv(aop, "OR")) {
							sb.Mj(rdparam.e());
						} else {
							sb.Mj("(").Mj(rdparam.N()).Mj(":\"").Mj(rdparam.e()).Mj("\")");
						}
						sb.Mj("  OR ").Mj("(").Mj(currentParam.N()).Mj(":\"").Mj(currentParam.e()).Mj("\")");
						currentName = "OR";
						currentParam = new fMp("", sb.ToString());
					}
				}
				processed = f && s;
			} else {
				processed = base.Bw(criteria, list, flag);
			}
			// Outside an OR group the parameter is stored under its lower-cased name; inside one,
			// it stays in currentParam for the enclosing group.
			if (processed == true) {
				if (inOrGroup == false) {
					e.c(currentName.ToLower(), currentParam);
				}
				processed = IsFullyHandled(currentParam.G(), currentParam.x());
			}

			return processed;
		}

		/// <summary>
		/// Returns true, and records an fMR entry in base.c, only when the column is not marked
		/// other:isPartialFilter and op is not 10.
		/// </summary>
		private bool IsFullyHandled(xzR info, xhL op)
		{
			var flag = (info != null && oLz.TJ(info.fd("other:isPartialFilter"), false)) || (op == (xhL)10);
			if (!flag)
			{
				base.c.Add(new fMR(xUU.dzr, (QSA)1));
			}

			var result = !flag;
			return result;
		}

		/// <summary>
		/// Rejects columns that are not filterable, operators that are not listed as supported, and
		/// non-query-filter columns inside an OR group; otherwise it always returns true.
		/// </summary>
		public override bool ow(xhL op, xSR dScol, xSR column, bool flag)
		{
			bool supportedFilterType = oLz.TJ(dScol.r.fd("other:filterable"), false);
			bool supportedOperator = oRR.ys(dScol.r.fd("other:supportedoperators"), op);
			bool isFilter = oLz.TJ(dScol.r.fd("other:queryFilter"), false);
			bool isEmailCol = oLz.TJ(dScol.r.fd("other:isEmail"), false);
			if ((supportedFilterType == false) || (supportedOperator == false) || ((this.inOrGroup == true) && (isFilter == false))) {
				return false;
			}

			// prep DataScooped and Column for filter creation
			dScol.J = oLz.Tn(dScol.r.fd("other:filtername"), dScol.J);
			if(isEmailCol) {
				// A value such as "Name <addr>" is cut to the text between the angle brackets,
				// "addr".
				if(oLz.P(column.J, "<", false) && oLz.P(column.J, ">", false)) {
					String tmpV = column.J;
					tmpV = fxB.b(tmpV, column.J.IndexOf("<") + 1, column.J.IndexOf(">"));
					column.J = tmpV;
				}
			}
			// Date columns (type 6): equality drops the name and becomes "after:D1 or before:D2",
			// where D1 is shifted by r(-1) and D2 by a further r(2). Operators 2/3 map to after
			// with r(-1), and 4/5 to before with r(1), all formatted yyyy/MM/dd.
			if (dScol.r.s() == 6) {
				oEz datetimeObj = new oEz().e(column.J);
				if (op == (xhL)1) {
					datetimeObj.r(-1);
					dScol.J = "";
					column.J = "after:" + datetimeObj.wV("yyyy/MM/dd");
					datetimeObj.r(2);
					column.J = column.J + " or before:" + datetimeObj.wV("yyyy/MM/dd");
				} else if (op == (xhL)3 || op == (xhL)2) {
					dScol.J = "after";
					datetimeObj.r(-1);
					column.J = datetimeObj.wV("yyyy/MM/dd");
				} else if (op == (xhL)5 || op == (xhL)4) {
					dScol.J = "before";
					datetimeObj.r(1);
					column.J = datetimeObj.wV("yyyy/MM/dd");
				}
			} else {
				// Non-date query filters on selects are wrapped in double quotes.
				if (isFilter && fos == (xRo)1) {
					column.J = "\"" + column.J + "\"";
				}
			}

			// ... and build some criteria
			this.currentName = dScol.J;
			this.currentParam = new fMp(dScol.J, column.J, op, dScol.r);

			this.filterById |= dScol.r.MP() && op == (xhL)1;
			if (oLz.Tv(dScol.J, "IncludeAttachmentData")) {
				// Parsed as a boolean defaulting to true, and read back through J().
				this.includeAttachmentData = oLz.TJ(column.J, true);
			}
			return true;
		}

		/// <summary>
		/// With send, builds a MIME message from the to/from/subject/content/cc/bcc/attachmentpath
		/// parameters, encodes it with oLz.tW and wraps it with r. Otherwise it builds a JSON
		/// object with a /json/&lt;lower-case name&gt; field for each parameter whose info Ml() is
		/// false.
		/// </summary>
		public String h(bool send)
		{
			string result;
			if (send) {
				String to = this.GetValue("to");
				String from = this.GetValue("from");
				String subject = this.GetValue("subject");
				String content = this.GetValue("content");
				String cc = this.GetValue("cc");
				String bcc = this.GetValue("bcc");
				String attachmentPath = this.GetValue("attachmentpath");

				xiR<String> attachmentlist = new xiR<String>();
				attachmentlist.Add(attachmentPath);
				// A single path is passed in; G may extend the list with wildcard matches.
				string po = G(to, from, subject, content, attachmentlist, cc, bcc);
				result = r(oLz.tW(po));
			} else {
				opM opM = new opM();
				foreach (string key in oLz.ht(base.A)) {
					fMp param = (fMp)base.A.O(key);
					if (param.G().Ml()) {
						continue;
					}
					opM.u("/json/" + param.N().ToLower(), param.e(), oTz<opo>.dah);
				}
				result = opM.ToString();
			}
			return result;
		}

		/// <summary>
		/// To is always written, and From, Cc and Bcc only when non-empty. The subject uses the
		/// MIME encoded-word form "=?utf-8?B?...?=". The body is multipart/mixed with a fixed
		/// boundary; the text part appears only for non-empty content, each file becomes a base64
		/// part, and the closing boundary ends with "--".
		/// </summary>
		public static String G(String to, String from, String subject, String content, xiR<String> list, String cc, String bcc)
		{
			fxi sb = new fxi();
			sb.Mj("To: ").Mj(to).Mj("\n");
			if (oLz.hN(from) == false) {
				sb.Mj("From: ").Mj(from).Mj("\n");
			}
			if (oLz.hN(cc) == false) {
				sb.Mj("Cc: ").Mj(cc).Mj("\n");
			}
			if (oLz.hN(bcc) == false) {
				sb.Mj("Bcc: ").Mj(bcc).Mj("\n");
			}
			subject = oLz.tW(subject);
			sb.Mj("Subject: ").Mj("=?utf-8?B?" + subject + "?=").Mj("\n");
			sb.Mj("MIME-Version: 1.0\n");
			sb.Mj("Content-Type: multipart/mixed; boundary=\"").Mj("####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####").Mj("\"\n\n");
			sb.Mj("--").Mj("####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####").Mj("\n");
			if (oLz.hN(content) == false) {
				sb.Mj("Content-Type: text/plain; charset=us-ascii\n");
				sb.Mj("Content-Transfer-Encoding: 7bit\n\n");
				sb.Mj(content).Mj("\n");
			}

			// CU() is re-read on every pass, so paths that ExpandWildcard appends are handled
			// later in the same loop; the wildcard entry itself produces no part.
			for (int l = 0; l < list.CU(); l++) {
				String path = list.qd(l);
				if (oLz.hN(path)) {
					continue;
				}

				if (oLz.hK(path) == true) {
					ExpandWildcard(path, list);
				} else {
					String name = QYi.G(path);
					sb.Mj("--").Mj("####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####").Mj("\n");
					sb.Mj("Content-Type: application/octet-stream; name=").Mj(name).Mj("\n");
					sb.Mj("Content-Transfer-Encoding: base64\n");
					sb.Mj("Content-Disposition: attachment; filename=").Mj(name).Mj("\n\n");
					sb.Mj(ReadBase64(path)).Mj("\n");
				}
			}
			sb.Mj("--").Mj("####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####").Mj("--").Mj("\n");
			String result = sb.ToString();

			return result;
		}

		/// <summary>
		/// Appends each match that is not itself a wildcard; any failure is rethrown as oLT.
		/// </summary>
		private static void ExpandWildcard(string pattern, xiR<string> list)
		{
			try {
				string[] files = oLz.G(pattern, "*");
                foreach (string file in files)
                {
                    if (oLz.hK(file) == false)
                    {
                        list.Add(file);
                    }
                }
            } catch (System.Exception ex) {
                throw new oLT(fQE.c(ex));
			}
		}

		/// <summary>
		/// Reads the whole file into a buffer sized from c(), then returns oLz.tF of the bytes;
		/// failures are rethrown as oEj with an empty code.
		/// </summary>
		private static string ReadBase64(string path)
		{
			fxk reader = null;
			fxW output = new fxW();
			foV fileStream = new foV(path);
			byte[] buffer = new byte[(int)fileStream.c()];
			try {
				reader = new fxk(fileStream);
				reader.m(buffer);
				output.J(buffer, 0, buffer.Length);

				return oLz.tF(output.b());
			} catch (System.Exception ex) {
				throw new oEj("", oLz.mo(ex));
			}
		}
		/// <summary>
		/// Produces a JSON object whose raw field holds d.
		/// </summary>
		public static string r(string d)
		{
			opM fxW = new opM();
			fxW.u("/json/raw", d, oTz<opo>.dah);
			String result = fxW.ToString();
			return result;
		}

		/// <summary>
		/// A missing parameter yields "".
		/// </summary>
		private string GetValue(string name)
		{
			fMp param = (fMp)base.A.O(name);
			string result;
			if (param != null) {
				result = param.e();
			} else {
				result = "";
			}
			return result;
		}

		public void J(string d)
		{
			// "id=A1" splits on "=" into e["id"] = A1 and sets filterById; any other text,
			// including "", is kept as the page token.
			bool hasId = oLz.c(d, "id=", false);
			if(hasId) {
				string[] bits = oLz.Ib(d, "=");
				e.c(bits[0], new fMp(bits[0], bits[1]));
				filterById = true;
			} else {
				pageToken = d;
			}
		}

		public bool x()
		{
			bool result = filterById;
			return result;
		}

		public bool J()
		{
			bool result = includeAttachmentData;
			return result;
		}

		public bool P()
		{
			bool result = hasOtherColumns;
			return result;
		}
	}
}
