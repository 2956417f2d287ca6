/*
 * Two OAuth helper classes share one flow. In each, sq runs v(msg) and then a method that reads
 * attributes from cnn and throws Xpv.D, with a message naming the setting, when a required one
 * fails its XDz.WB test. That method then copies values from this.Y into cnn, clears cnl and
 * passes cnn and itself to msg.co. sp appends the XkG.w() result of each node to cnl. The loop
 * method that follows walks cnl and hands each oauth: and param: key to this.Y.rJ. XcI also
 * handles grant_type, authmode, AuthToken and AuthSecret; XcO does not.
 */
namespace meltevik {
	using System;
	using System.Data.Common;
	using System.Security;
	using System.Security.Cryptography;
	using System.Web;
	using System.Xml.Serialization;

	internal class XcI : XBz, Qn, pL
	{
		public void sq(XHB msg)
		{
			v(msg);
			j(msg);
		}
		
		public void j(XHB msg)
		{
			string g;
			bool r = XDz.WB(cnn.GetAttr("version"));
			    
			// When version is set, only the exact string "1.0" also needs request_token_url; any
			// other version skips that check, and XDz.WB being true for version skips it entirely.
			if (!r) {
				r = !(cnn.GetAttr("version") == "1.0") || !XDz.WB(cnn.GetAttr("request_token_url"));
			    
				if (!r) {
					throw Xpv.D("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.");
				}
			}
			    
			r = !XDz.WB(cnn.GetAttr("access_token_url"));
			    
			if (!r) {
				throw Xpv.D("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.");
			}
			    
			// The URL is swapped only when grant_type is exactly "Refresh" (Equals is
			// case-sensitive) and XDz.WB is false for cno's OAuthRefreshTokenURL. Because this
			// comes after the access_token_url check, that check still tests the original value.
			r = !cnn.GetAttr("grant_type").Equals("Refresh") || XDz.WB(cno.GetAttr("OAuthRefreshTokenURL"));

			if (!r) {
				cnn.SetAttr("access_token_url", cno.GetAttr("OAuthRefreshTokenURL"));
			}
			    
			// Both client values must pass; XDz.WB being true for either one throws.
			r = !XDz.WB(cnn.GetAttr("client_id")) && !XDz.WB(cnn.GetAttr("client_secret"));
			    
			if (!r) {
				throw Xpv.D("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.");
			}

			r = XDz.WB(cnn.GetAttr("authmode"));
			    
			// A case-insensitive match normalises the value: "web" or "WEB" becomes "Web", and any
			// other text such as "desktop" becomes "App". When XDz.WB is true for authmode, it is
			// left as it was.
			if (!r) {
				g = cnn.GetAttr("authmode");

				r = !g.ToLower().Equals("web");

				if (!r) {
					cnn.SetAttr("authmode", "Web");
				}else{
					cnn.SetAttr("authmode", "App");
				}
			}
				    
			// AuthToken, AuthSecret and CallbackUrl from this.Y each overwrite their cnn attribute
			// only when XDz.WB is false for them; otherwise the existing cnn value stays.
			r = XDz.WB(this.Y.qL("AuthToken"));

			if (!r) {
				cnn.SetAttr("token", this.Y.qL("AuthToken"));
			}
				
			r = XDz.WB(this.Y.qL("AuthSecret"));
			    
			if (!r) {
				cnn.SetAttr("secret_key", this.Y.qL("AuthSecret"));
			}

			r = XDz.WB(this.Y.qL("CallbackUrl"));
			    
			if (!r) {
				cnn.SetAttr("callback_url", this.Y.qL("CallbackUrl"));
			}

			// Clearing cnl just before msg.co keeps entries from an earlier call out of the walk
			// in qf.
			cnl.Clear();
			msg.co(new Xpz(), cnn, this);
			qf();
		}

		/// <summary>
		/// Each cnl entry is cast to XjU, so any other type in cnl throws InvalidCastException.
		/// Keys from x("oauth:*") and x("param:*") are re-tested with StartsWith, go through XDz.t,
		/// and take their value from D(key, 1). this.Y.qp runs once per entry, after both key
		/// groups.
		/// </summary>
		public void qf()
		{
			int i = 0;

			while (i < cnl.w()) {
				XjU xjAnswer = (XjU)cnl.K(i);
				XIM xjDecOutputs = xjAnswer.x("oauth:*");

				int j = 0;
				while (j < xjDecOutputs.w()) {
					string a = (string)xjDecOutputs.R(j);

					if (a.StartsWith("oauth:")) {
						String oauth = XDz.t(a, "oauth:", "");
						this.Y.rJ(oauth, xjAnswer.D(a, 1));
					}
					j = j + 1;
				}

				xjDecOutputs = xjAnswer.x("param:*");

				j = 0;
				while (j < xjDecOutputs.w()) {
					string q = (string)xjDecOutputs.R(j);

					if (q.StartsWith("param:")) {
						string param = XDz.t(q, "param:", "");
						this.Y.rJ(param, xjAnswer.D(q, 1));
					}
					j = j + 1;
				}
				
				this.Y.qp();
				i = i + 1;
			}
		}
		
		/// <summary>
		/// Builds the rsb:info text line by line; XcO.ET returns the identical text.
		/// </summary>
		public string ET() {
            XOa xsbOut = new XOa();
            xsbOut.ah("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            xsbOut.ah("<input name='*'               desc='Inputs may vary for various operations.' />");
            xsbOut.ah("<output name='id'             desc='Id of the returned entity.' />");
            xsbOut.ah("<output name='*'              desc='Entities may be returned with many values.' />");
            xsbOut.ah("</rsb:info>");
            
            string strOut = xsbOut.ToString();
            return strOut;
		}

		/// <summary>
		/// The cast through object compiles whatever the relation between XUz and XkG, but it
		/// throws InvalidCastException at run time when node is not an XkG.
		/// </summary>
		public void sp(XUz node) {
			XjU ip = ((XkG)(object)node).w();
			cnl.Add(ip);
		}
	}

	/// <summary>
	/// Same flow as XcI, but it passes a new XBX to msg.co, skips the grant_type, authmode,
	/// AuthToken and AuthSecret steps, and does the cnl walk in B.
	/// </summary>
	internal class XcO : XBz, Qn, pL
	{
		public void sq(XHB msg)
		{
			v(msg);
			l(msg);
		}
		
		public void l(XHB msg)
		{
			bool r = XDz.WB(cnn.GetAttr("version"));
			    
			if (!r) {
				r = !(cnn.GetAttr("version") == "1.0") || !XDz.WB(cnn.GetAttr("request_token_url"));
			    
				if (!r) {
					throw Xpv.D("GetOAuthAuthorizationURL", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.");
				}
			}
			    
			r = !XDz.WB(cnn.GetAttr("access_token_url"));
			    
			if (!r) {
				throw Xpv.D("GetOAuthAuthorizationURL", "The OAuthAccessTokenURL must be specified.");
			}
			    
			r = !XDz.WB(cnn.GetAttr("client_id")) && !XDz.WB(cnn.GetAttr("client_secret"));
			    
			if (!r) {
				throw Xpv.D("GetOAuthAuthorizationURL", "The OAuthClientId and OAuthClientSecret values must be specified.");
			}

			r = XDz.WB(this.Y.qL("CallbackUrl"));
			    
			if (!r) {
				cnn.SetAttr("callback_url", this.Y.qL("CallbackUrl"));
			}

			// Clearing cnl here keeps stale entries out of B.
			cnl.Clear();
			msg.co(new XBX(), cnn, this);
			B();
		}
		
		/// <summary>
		/// Matches qf in XcI: one this.Y.qp per XjU in cnl, after its oauth: and param: keys are
		/// passed to this.Y.rJ.
		/// </summary>
		public void B()
		{
			int i = 0;

			while (i < cnl.w()) {
				XjU xjAnswer = (XjU)cnl.K(i);
				XIM xjDecOutputs = xjAnswer.x("oauth:*");

				int j = 0;
				while (j < xjDecOutputs.w()) {
					string a = (string)xjDecOutputs.R(j);

					if (a.StartsWith("oauth:")) {
						String oauth = XDz.t(a, "oauth:", "");
						this.Y.rJ(oauth, xjAnswer.D(a, 1));
					}
					j = j + 1;
				}

				xjDecOutputs = xjAnswer.x("param:*");

				j = 0;
				while (j < xjDecOutputs.w()) {
					string q = (string)xjDecOutputs.R(j);

					if (q.StartsWith("param:")) {
						string param = XDz.t(q, "param:", "");
						this.Y.rJ(param, xjAnswer.D(q, 1));
					}
					j = j + 1;
				}
				
				this.Y.qp();
				i = i + 1;
			}
		}
		
		public string ET() {
            XOa xsbOut = new XOa();
            xsbOut.ah("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            xsbOut.ah("<input name='*'               desc='Inputs may vary for various operations.' />");
            xsbOut.ah("<output name='id'             desc='Id of the returned entity.' />");
            xsbOut.ah("<output name='*'              desc='Entities may be returned with many values.' />");
            xsbOut.ah("</rsb:info>");
            
            string strOut = xsbOut.ToString();
            return strOut;
		}

		public void sp(XUz node) {
			XjU ip = ((XkG)(object)node).w();
			cnl.Add(ip);
		}
	}

}
