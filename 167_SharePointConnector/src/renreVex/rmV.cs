/*
 * Copies connection properties into the request settings before a call and checks that the auth
 * choices fit together. D checks the site URL, carries over auth, Kerberos, OAuth and listing
 * options, and for online editions either logs in again or reuses a persisted cookie, based on r.
 * A fresh login stores its values on the connection under _persist_ keys, and r reads these on
 * later calls.
 */
using rsb200;
using rsswrap200b;

namespace renreVex {
	class rmV {

		public static void D(pQU context, pJw settings, Jt connection) {
			bool useSso=false;
			bool hasPassword=false;
			bool hasAccessToken=false;
			string authScheme="";
			// An empty url stops the whole setup with an exception.
			if(!bw.QV(connection.uM("url"))) {
				settings.SF("siteurl", connection.uM("url"));
			}
			else {
				throw rtw.J("SharePoint Exception", "The site URL cannot be empty.");
			}
			// stsurl, and user below, are copied only when settings has no value and the
			// connection supplies one, so a value already in settings wins.
			if(!bw.QV(settings.Fu("stsurl")) || bw.QV(connection.uM("stsurl"))) {
			}
			else {
				settings.SF("stsurl", connection.uM("stsurl"));
			}
			if(!bw.QV(settings.Fu("user")) || bw.QV(connection.uM("user"))) {
			}
			else {
				settings.SF("user", connection.uM("user"));
			}
			if(!bw.QV(connection.uM("ssodomain"))) {
				settings.SF("ssodomain", connection.uM("ssodomain"));
			}
			if(!bw.QV(connection.uM("usesso"))) {
				settings.SF("usesso", connection.uM("usesso"));
				useSso = bw.YE(connection.uM("usesso"), false);
			}
			if(!bw.QV(connection.uM(""))) {
				authScheme = connection.uM("").ToUpper();
				if(authScheme.Equals("OAUTH")) {
					throw rtw.J("SharePoint Exception", "AuthScheme=OAuth is only supported on Sharepoint Online and when Schema=REST.");
				}
				if(authScheme.Equals("KERBEROSDELEGATION")) {
					// KERBEROSDELEGATION is passed on as PROPRIETARY.
					authScheme = "PROPRIETARY";
				}
				settings.SF("authscheme", authScheme);
				if(useSso && (!authScheme.Equals("NTLM") && !authScheme.Equals("NEGOTIATE"))) {
					throw rtw.J("SharePoint Exception", "To perform Single Sign On, you must use the NTLM or NEGOTIATE Auth Scheme.");
				}
			}
			// A password already in settings takes priority over the connection's password.
			if(!bw.QV(settings.Fu("password"))) {
				hasPassword = true;
			}
			else if(!bw.QV(connection.uM("password"))) {
				settings.SF("password", connection.uM("password"));
				hasPassword = true;
			}
			// An auth cookie or an access token sets authscheme to NONE, replacing the scheme
			// stored above.
			if(!bw.QV(connection.uM("authcookie"))) {
				settings.SF("authscheme", "NONE");
				settings.SF("cookies", connection.uM("authcookie"));
			}
			if(!bw.QV(connection.uM("accesstoken"))) {
				settings.SF("authscheme", "NONE");
				settings.SF("accesstoken", connection.uM("accesstoken"));
				hasAccessToken = true;
			}
			if(!bw.QV(connection.uM("kerberostoken"))) {
				settings.SF("kerberostoken", connection.uM("kerberostoken"));
			}
			if(!bw.QV(connection.uM("kerberosspn"))) {
				settings.SF("kerberosspn", connection.uM("kerberosspn"));
			}
			if(!bw.QV(connection.uM("accesstoken"))) {
				settings.SF("accesstoken", connection.uM("accesstoken"));
			}
			if(!bw.QV(connection.uM("oauthclientid"))) {
				settings.SF("client_id", connection.uM("oauthclientid"));
			}
			if(!bw.QV(connection.uM("oauthclientsecret"))) {
				settings.SF("client_secret", connection.uM("oauthclientsecret"));
			}
			if(!bw.QV(connection.uM("callbackurl"))) {
				settings.SF("callbackurl", connection.uM("callbackurl"));
			}
			// An unset folderoption defaults to RecursiveAll.
			if(bw.QV(connection.uM("folderoption"))) {
				settings.SF("folderoption", "RecursiveAll");
			}
			else {
				settings.SF("folderoption", connection.uM("folderoption"));
			}
			if(!bw.QV(connection.uM("usesystemsspi"))) {
				settings.SF("usesystemsspi", connection.uM("usesystemsspi"));
			}
			if(!bw.QV(connection.uM(""))) {
				bool useNtlmV2 = bw.YE(connection.uM(""), false);
				if(!useNtlmV2) {
					settings.SF("usentlmv2","false");
				}
				else {
					settings.SF("usentlmv2","true");
				}
			}
			if(!bw.QV(connection.uM("usedisplaynames"))) {
				settings.SF("usedisplaynames", connection.uM("usedisplaynames"));
			}
			if(!bw.QV(connection.uM("createmultilookupidcolumns"))) {
				settings.SF("createmultilookupidcolumns", connection.uM("createmultilookupidcolumns"));
			}
			if(!bw.QV(connection.uM("_subsite"))) {
				settings.SF("_subsite", connection.uM("_subsite"));
			}
			lV.h(settings, connection);
			string userConnection = connection.uM("_userconnection");
			if(!bw.QV(userConnection)) {
				settings.SF("ConnectionId", userConnection);
			}
			if(!bw.QV(connection.uM("sharepointedition"))) {
				string edition = connection.uM("sharepointedition").ToLower();
				edition = edition.Replace(" ","");
				settings.SF("edition", edition);
				bool onPremiseSso = edition.Equals("sharepointonpremise") && useSso;
				// Online editions, or on-premise with SSO, need an access token, an auth cookie,
				// SSO, or a user plus a password; with none of these the call throws.
				if(edition.Equals("sharepointonline") || edition.Equals("online") || onPremiseSso) {
					if(bw.QV(connection.uM("")) || connection.uM("").Equals("NTLM")) {
						settings.SF("authscheme", "BASIC");
					}
					if(hasAccessToken || !bw.QV(connection.uM("authcookie"))) {
					}
					else {
						if(useSso || (!bw.QV(connection.uM("user")) && hasPassword)) {
						}
						else {
							throw rtw.J("SharePoint Exception", "You must either set an auth cookie or specify a username and password to connect to SharePoint Online.");
						}
						settings.SF("SSOLoginUrl", connection.uM("SSOLoginUrl"));
						settings.SF("SSOProperties", connection.uM("SSOProperties"));
						// r returns old when no expiry is persisted or 30 minutes or less remain,
						// and then a new login runs; otherwise the persisted cookie is reused.
						if(r(context).Equals("old")) {
							// login.n goes to cookies and _persist_authcookie, and login.F goes to
							// expires and _persist_expires, so r can check them on the next call.
							rHl login = new rHl();
							login.e(context,settings);
							try {
								settings.SF("cookies", login.n);
								connection.dA("_persist_authcookie", login.n);
							}
							catch (System.Exception) {
								throw rtw.J("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", new object[]{"_persist_authcookie", login.n});
							}
							try {
								settings.SF("expires", login.F);
								connection.dA("_persist_expires", login.F);
							}
							catch (System.Exception) {
								throw rtw.J("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", new object[]{"_persist_expires", login.F});
							}
						}
						else {
							settings.SF("cookies", connection.uM("_persist_authcookie"));
						}
					}
				}
			}
		}

		/// <summary>
		/// The persisted expiry is parsed as minutes since the Unix epoch and compared with the
		/// current UTC time in the same unit; a value that is not a number makes long.Parse throw.
		/// Example: an expiry 45 minutes ahead gives new, 10 minutes ahead gives old, and no value
		/// gives old.
		/// </summary>
		public static string r(pQU context) {
			Jt connection = (Jt)context.@in("connection");
			string state = "old";
			if(!bw.QV(connection.uM("_persist_expires"))) {
				long expires = long.Parse(connection.uM("_persist_expires"));
				long now = (long) System.TimeSpan.FromTicks(System.DateTime.UtcNow.Ticks - new System.DateTime(1970, 1, 1).Ticks).TotalMinutes;
				if(expires-now > 30) {
					state = "new";
				}
				else {
					state = "old";
				}
			}
			string result = state;
			return result;
		}
	}
}
