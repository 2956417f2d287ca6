/*
 * Fetches a token and cookie pair. sq sets up an XaU with the url and a tokenheader value of
 * "Fetch", and calls qf. It then builds a token line from X.ai() and a cookie line from X.aJ(). It
 * emits success with both values and stores them on the _connection node as _sapcsrftoken and
 * _sapcookie.
 */
namespace meltevik {
	using System;
	using System.Data.Common;
	using System.Net;
	using System.Security;
	using System.Security.Cryptography;
	using System.Web;

	internal class Xcn : XBz, Qn, pL
	{
		/// <summary>
		/// Holds the _connection node from the latest sq call; that node receives the token and
		/// cookie attributes on success.
		/// </summary>
		internal XUz D = null;
		
		public void sq(XHB msg)
		{
			string csrftoken = "";
			string cookie = "";
			string url = msg.qL("url");
			// Falls back to "x-csrf-token" when XDz.WB is true for msg's tokenheader. The same
			// name sets "Fetch" and matches the returned key.
			string tokenheader = XDz.WB(msg.qL("tokenheader")) ? "x-csrf-token" : msg.qL("tokenheader");

			((XkG)(object)msg.qE()).R(true);
			XBM.H(msg, msg.qE());

			XfS s = (XfS)msg.ac("language.service");
			this.D = s.qJ("_connection");
			XUz qry = s.qJ("_query");

			// An explicit url input wins; otherwise the url attribute of the _connection node is
			// used.
			if (XDz.WB(url)) {
				url = this.D.GetAttr("url");
			}

			X = new XaU(msg);
			X.pJ(url);
			X.EM(tokenheader, "Fetch");
			X.qf();

			XOj headers = X.ai();
			XOj headersOut = X.aJ();
			XOL getenum = headers.C();

			// Only the first matching key is taken. Both sides are lowercased for the match, but
			// the result keeps tokenheader's casing, so key "X-CSRF-Token" with headers.S giving
			// "abc" yields "x-csrf-token: abc".
			while (getenum.qh()) {
				string h = (string) getenum.qb();
				if (h.ToLower().StartsWith(tokenheader.ToLower())) {
					csrftoken = tokenheader + ": " + headers.S(h).ToString();
					break;
				}
			}

			getenum = headersOut.C();
			while (getenum.qh()) {
				string h = (string) getenum.qb();
				string v = headersOut.S(h).ToString();
				// A value containing ';' is replaced by XOv.v(v, 0, i), where i is the index of
				// its first ';'. Values without one pass as they are.
				int i = v.IndexOf(";");
				if (i > -1) { v = XOv.v(v, 0, i); }
				// While XDz.WB is true for cookie, the pair gets the "Cookie: " prefix; after
				// that, pairs are joined with "; ".
				if (!XDz.WB(cookie)) {
					cookie = cookie + "; " + h + "=" + v;
				}else{
					cookie = cookie + "Cookie: " + h + "=" + v;
				}
			}

			// Either value with XDz.WB false is enough to emit True and store both values on D.
			// msg.qp runs once on both branches.
			if (!XDz.WB(csrftoken) || !XDz.WB(cookie)) {
				msg.rJ("success", "True");
				msg.rJ("", csrftoken);
				msg.rJ("", cookie);
				this.D.SetAttr("_sapcsrftoken", csrftoken);
				this.D.SetAttr("_sapcookie", cookie);
			}else{
				msg.rJ("success", "False");
			}

			msg.qp();
		}
		
		public string ET() {
            XOa xsbOut = new XOa();
            xsbOut.ah("<rsb:info    desc='Returns a CSRF token and cookie for authentication to SAP.'>");
            xsbOut.ah("<input name='URL'          desc='The base URL of the SAP OData service.' />");
            xsbOut.ah("<output name='Success'     desc='Whether or not the request was successful.' />");
            xsbOut.ah("<output name='CSRFToken'   desc='The cross-site request forgery (CSRF) token to be set in the header for subsequent requests.' />");
            xsbOut.ah("<output name='Cookie'      desc='The SAP cookie to be set in the header for subsequent requests.' />");
            xsbOut.ah("</rsb:info>");
            
			string strOut = xsbOut.ToString();
			return strOut;
		}

		public void sp(XUz node) {
			XjU ip = ((XkG)(object)node).w();
			cnl.Add(ip);
		}

		/// <summary>
		/// Replaced on each sq call and left on the instance afterwards.
		/// </summary>
		internal XaU X = null;
	}

}
