/*
 * Builds the user authorization URL for a Xero OAuth sign-in from the connection settings and
 * outputs it together with token, key and PKCE verifier values. XeroAppAuthentication picks the
 * flow. PRIVATE is rejected. OAUTH2 and PKCE use the identity.xero.com 2.0 endpoints with a scope
 * list, and any other value uses the api.xero.com 1.0 request-token endpoints. All settings go
 * into the SMI object before SMw.SZ runs, and the outputs are read back from that same object
 * afterward.
 */
using System;

using System.Xml.Serialization;

using EvdeFen.Xero;

namespace dxo200P {
	class SSG : DD {
		public string vH() {
			return "";
		}

		public void vM(RGR dxCom) {
			string AppAuthentication = dxCom.wU("XeroAppAuthentication");
			if (Fe.hW(AppAuthentication, "PRIVATE")) { throw new vx("OAuthGetAuthorizationURL", "PRIVATE applications do not use authorization URLs"); }
			
			bool tokensPresent = false;
			bool pkceRequired = Fe.hW(AppAuthentication, "PKCE");

			// PKCE needs the 2.0 endpoints too, so tokensPresent is set for PKCE as well as for
			// OAUTH2.
			if (Fe.hW(AppAuthentication, "OAUTH2") || pkceRequired) {
				tokensPresent = true;
			}

			SMI om = SMI.iZ(dxCom);
			om.Q(dxCom.wU("OAuthClientId"));
			om.Tv(dxCom.wU("OAuthClientSecret"));
			om.Ti(dxCom.wU("redirect_uri"));
			if (tokensPresent) {
				om.o("https://identity.xero.com/connect/token");
				om.L("2.0");
				om.C("https://login.xero.com/identity/connect/authorize");
				om.Tk(pkceRequired);

				if (pkceRequired) {
					om.Ta("SHA256");
					string fixedPKCENonce = dxCom.wU("FixedPKCENonce");
					if (!Fe.Dq(fixedPKCENonce)) {
						om.TP(fixedPKCENonce);
					}
				}

				string state = dxCom.wU("State");
				RlP addlParams = om.LP();
				addlParams.C("scope", GetDefaultScopes(dxCom));
				if (Fe.Dq(state) == false) { addlParams.C("state", state); }
				om.TR(addlParams);
				
			} else {
				om.o("https://api.xero.com/oauth/RequestToken");
				om.L("1.0");
				om.C("https://api.xero.com/oauth/Authorize");
			}
			// Get the URL
			string url;
			try {
				// Any exception from building the URL is replaced by a vx carrying om.LQ() text,
				// so the original exception's details are not passed on.
				url = SMw.SZ(om, dxCom, true);
			} catch (Exception) {
				throw new vx("XeroOpsGetUserAuthorizationUrl", "Error during OAuth: " + om.LQ());
			}

			dxCom.Fb("url", url);
			dxCom.Fb("AuthToken", om.z());
			dxCom.Fb("AuthKey", om.LX());
			dxCom.Fb("PKCEVerifier", om.LV());
			dxCom.Dx();
		}

		/// <summary>
		/// Returns the Scope setting as given when one is supplied, and otherwise a fixed
		/// space-separated list that starts with offline_access.
		/// </summary>
		public static string GetDefaultScopes(RGR dxCom) {
			string requestedScopes = dxCom.wU("Scope");
			string defaultScopes;

			if (!Fe.Dq(requestedScopes)) {
				defaultScopes = requestedScopes;
			}else{
				defaultScopes = "offline_access accounting.transactions accounting.journals.read accounting.reports.read accounting.settings accounting.contacts accounting.attachments payroll.employees payroll.payruns payroll.payslip payroll.timesheets payroll.settings files assets projects";
			}

			return defaultScopes;
		}
	}
}
