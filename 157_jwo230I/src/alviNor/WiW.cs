/*
 * Routes a stored-procedure operation to its handler. The authentication scheme picks OAuth
 * handlers and sets the matching request values. A second pass by connection type then requires
 * the matching ConnectionType for SOAP, REST and WQL operations and replaces any earlier choice.
 */
namespace alviNor
{
	using System;
	using SystemUtils = alviNor.Utilities.SystemUtils;
	using CaseInsensitiveStringComparer = alviNor.Utilities.CaseInsensitiveStringComparer;

	class WiW : WBC, LP
	{
		internal string s;
		internal WWY c;

		// ProcedureTable integrator
		public void Ug (WWY op)
		{
			ic (op, true);
			c = op;

			// The name is lowercased once, so every comparison below uses lowercase literals.
			s = op.dd ("operationName").ToLower ();

			string authScheme = WiR.T (o);

			string connTableName = (Y != null && Y.o () != null) ? Y.o ().T () : null;

			LP ai = null;
			if (sR.Rj (authScheme, "azuread")) {
				// The Workday client_id is kept as WorkdayClientId before it is overwritten with
				// the Azure credentials, which also fill the OAuth fields.
				WLA.Y (o, dmz);
				string workdayClientId = dmz.Wy ("client_id");
				dmz.tH ("WorkdayClientId", workdayClientId);
				string clientId = dmz.Wy ("AzureClientId");
				string clientSecret = dmz.Wy ("AzureClientSecret");
				dmz.tH("client_id", clientId);
				dmz.tH("client_secret", clientSecret);
				dmz.tH("OAuthClientId", clientId);
				dmz.tH("OAuthClientSecret", clientSecret);

				if (s.Equals("getoauthauthorizationurl")) {
					ai = new WiQ ();
				} else if (s.Equals("getoauthaccesstoken")) {
					ai = new Wie ();
				} else if (s.Equals("refreshoauthaccesstoken")) {
					dmz.tH ("GrantType", "REFRESH");
					dmz.tH ("AuthMode", "WEB");
					ai = new Wie ();
				} else if (s.Equals("executesoapoperation")) {
					ai = new WiF ();
				}
			} else if (sR.Rj (authScheme, "oauthjwt")) {
				// With a test file set, fixed issued-at and expiration values are used.
				if (!sR.TV(o.JJ("HTTPTestFile"))) {
					dmz.tH ("OAuthJWTIssuedAt", "0");
					dmz.tH ("OAuthJWTExpiration", "300");
				}
				// don't need to support other procedures (like GetOAuthAuthorizationUrl, RefreshOAuthAccessToken), since we're 2-legged oauth
				if (s.Equals ("getoauthaccesstoken")) {
					ai = new Wit ();
				} 
			} else if (sR.Rj (authScheme, "basic")) {
				// no need to support other procedures (GetOAuthAccessToken, RefreshOAuthAccessToken), since we're using basic authentication

			} else {
				string authURL = o.JJ ("OAuthAuthorizationUrl");
				if (!sR.TV (authURL)) {
					// The URL goes through WiM.B before it is stored as authorize_url.
					WiM.B (authURL);
					dmz.tH ("authorize_url", authURL);
				}

				if (s.Equals ("getoauthauthorizationurl")) {
					ai = new WiM ();
				} else if (s.Equals("getoauthaccesstoken")) {
					ai = new Wit ();
				} else if (s.Equals("refreshoauthaccesstoken")) {
					ai = new WiD ();
				} 
			}

			// This pass runs after the scheme pass, so executesoapoperation on a non-SOAP
			// connection throws even under azuread.
			int connectionType = WiR.f (o);
			if (s.Equals("executesoapoperation")) {
				if (connectionType != 3) {
					throw WiL.n ("Operation [{0}] can only be be executed with ConnectionType={1}.", new string[]{
						connTableName,
						"SOAP"
					});
				}
				ai = new WiF();
			} else if (s.Equals("beginrestchange") || s.Equals("submitrestchange") || s.Equals("executerestaction")) {
				if (connectionType != 2) {
					throw WiL.n ("Operation [{0}] can only be be executed with ConnectionType={1}.", new string[]{
						connTableName,
						"REST"
					});
				}
				ai = new WkO();
			} else if (s.Equals("createwqlschema")) {
				if (connectionType != 0) {
					throw WiL.n ("Operation [{0}] can only be be executed with ConnectionType={1}.", new string[]{
						connTableName,
						"WQL"
					});
				}
				ai = new AYY();
			} else if (s.Equals("executewqlschema")) {
				if (connectionType != 0) {
					throw WiL.n ("Operation [{0}] can only be be executed with ConnectionType={1}.", new string[]{
						connTableName,
						"WQL"
					});
				}
				ai = new AYM();
			}
			// Operation names that match nothing leave ai null, and the call does nothing.
			if (ai != null) {
				op.tg (ai, dmz);
			}
		}

		public string Uy ()
		{
			string s = null;
			return s;
		}
	}
}
