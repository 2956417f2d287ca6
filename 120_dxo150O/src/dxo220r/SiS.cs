/*
 * Builds the interactive OAuth 2.0 authorization URL for Xero and outputs it with the values
 * needed to finish the exchange: AuthToken, AuthKey and PKCEVerifier. CLIENT mode is rejected
 * because it needs no user sign-in. PKCE mode switches on SHA256 challenges and can use a fixed
 * nonce.
 */
namespace dxo220r {
	using ncq220r;
	using pir220r;
	using System;

	internal class SiS : Jr {
		public string Vq() {
			string a = "";
			return a;
		}
		public void lj(XWG context) {
			string authMode = context.mA("XeroAppAuthentication");
			if (nG.FI(authMode, "CLIENT")) {
				throw new BL("Xero","GetOAuthAuthorizationURL not supported with OAuthClient. This mode does not require interactive authorization.");
			}
			bool usePkce = nG.FI(authMode, "PKCE");
			STk oauth = STk.rN(context);
			oauth.J("https://identity.xero.com/connect/token");
			oauth.L("2.0");
			oauth.y("https://login.xero.com/identity/connect/authorize");
			oauth.ky(usePkce);
			if (usePkce) {
				oauth.kN("SHA256");
				string nonce = context.mA("FixedPKCENonce");
				if (!nG.FR(nonce)) {
					oauth.kq(nonce);
				}
			}
			oauth.qi().F("scope",N(context));
			string url;
			try {
				// A BL passes through unchanged; any other exception is wrapped in a BL under
				// "Xero" with the original as the inner exception.
				url = STi.h(oauth, context, true);
			} catch(BL) {
				throw;
			} catch(System.Exception ex) {
				throw new BL("Xero",XEJ.L(ex),ex);
			}
			context.SH("url",url);
			context.SH("AuthToken",oauth.qT());
			context.SH("AuthKey",oauth.qL());
			context.SH("PKCEVerifier",oauth.qX());
			context.kI();
		}
		/// <summary>
		/// An explicit Scope input is returned as is. Otherwise the default list is used, prefixed
		/// with "offline_access " except in CLIENT mode.
		/// </summary>
		public static string N(XWG context) {
			string scopeKey = "Scope";
			string scope = context.mA(scopeKey);
			if (!nG.FR(scope)) {
				return scope;
			}
			bool clientMode = nG.FI(context.mA("XeroAppAuthentication"),"CLIENT");
			return (clientMode ? "" : "offline_access ")+"accounting.transactions accounting.journals.read accounting.reports.read accounting.settings accounting.contacts accounting.attachments accounting.budgets.read payroll.employees payroll.payruns payroll.payslip payroll.timesheets payroll.settings files assets projects";
		}
	}
}
