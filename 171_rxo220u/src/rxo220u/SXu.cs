using System.Data.SqlTypes;
using System.Data.Common;
using System.Xml.XPath;

namespace rxo220u
{
	/// <summary>
	/// This internal table provides the URL that the user should be redirected to.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Client applications redirect users to the URL returned by this table in order to complete the authorization process.
	/// </para>
	/// </remarks>
	internal class SXu:fV {
		///  <summary>
		///  Executes the operation.
		///  </summary>
		public void HQ(cef c) {
			SlV f = SlV.Up(c);
			c.aa("url", l(f, c));
			c.FL();
		}

		public string l(SlV f, cef c) {
			cOA dc = c.JZ();
			pO.KK(c.JQ(), dc, false);
			f.E("2.0");
			// The authorize URL always comes from the authorize_url input.
			f.U(c.kc("authorize_url"));

			string impersonateUserMode = c.kc("ImpersonateUserMode");
			if (pO.QN(impersonateUserMode, "ADMIN")) {
				// Admin impersonation adds the "gcm" scope, as the token exchange does.
				f.ii().E("scope", "gcm");
			}

			if(!pO.YF(c.kc("grant_type"))){
				f.ii().E("grant_type", c.kc("grant_type"));
			}

			string op = SlB.p(f, c, true);
			return op;
		}

		public string yg() {
			string op = null;
			return op;
		}
	}


}
