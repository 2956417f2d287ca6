/*
 * Copies QuickBooks Online connection properties from the shared "_connection" settings onto an
 * outgoing request, renaming keys for the request side and filling in defaults.
 * ApplyConnectionSettings is the entry point. It calls GetAccessTokenSecret and GetAccessToken,
 * which prefer the user-set token values and fall back to the "_persist_" copies that
 * ApplyConnectionSettings itself writes back to the connection. Every method finds the connection
 * the same way, through the "language.service" object of the input.
 */
using System;
using System.Data.Common;

namespace rno150J {
  internal class QboConnectionSettings {
		public static void ApplyConnectionSettings(XqY input, XCW request)
		{
			XGK language = (XGK) input.Bd("language.service");
			XCW connection = language.BB("_connection");
			XUG.ii(request, connection);
			request.en("SSLEnabledProtocols", "3072");
			if (!XUG.DB(connection.LP("oauthclientid")))
				request.en("oauth_client_id", connection.LP("oauthclientid"));
			if (!XUG.DB(connection.LP("oauthclientsecret")))
				request.en("oauth_client_secret", connection.LP("oauthclientsecret"));
			if (!XUG.DB(connection.LP("OAuthLaunchBrowserCmd")))
				request.en("launch_browser_cmd", connection.LP("OAuthLaunchBrowserCmd"));
			if (!XUG.DB(connection.LP("oauthcallbackurl")))
				request.en("callbackurl", connection.LP("oauthcallbackurl"));
			// companyid is sent as realmid with every space removed, so "123 456" becomes
			// "123456".
			if (!XUG.DB(connection.LP("companyid")))
				request.en("realmid", connection.LP("companyid").Replace(" ", ""));
			// The page size defaults to "500", and chuncksize is written unconditionally, so the
			// request always carries one.
			string pageSize = "500";
			if (!XUG.DB(connection.LP("pagesize")))
				pageSize = connection.LP("pagesize");
			request.en("chuncksize", pageSize);
			if (!XUG.DB(connection.LP("RecordToFile")))
				request.en("recordtofile", connection.LP("RecordToFile"));
			if (!XUG.DB(connection.LP("HideLineTotals")))
				request.en("hidelinetotals", connection.LP("HideLineTotals"));
			if (!XUG.DB(connection.LP("UseSandbox")))
				request.en("usesandbox", connection.LP("UseSandbox"));
			// When AuthUrl is not set, a fixed default authorization address is used, so auth_url
			// is always written.
			if (!XUG.DB(connection.LP("AuthUrl")))
				request.en("auth_url", connection.LP("AuthUrl"));
			else
				request.en("auth_url", "https://appcenter.intuit.com/Connect/Begin");
			string tokenSecret = GetAccessTokenSecret(input);
			string token = GetAccessToken(input);
			// Token and secret are forwarded only as a pair. Writing them back under the _persist_
			// keys lets later lookups fall back to them when the primary properties are not set.
			if (!XUG.DB(token) && !XUG.DB(tokenSecret))
			{
				request.en("secret_key", tokenSecret);
				connection.en("_persist_oauthaccesstokensecret", tokenSecret);
				request.en("token", token);
				connection.en("_persist_oauthaccesstoken", token);
			}
			if (!XUG.DB(connection.LP("UseManagedSecurityAPI")))
				request.en("usemanagedsecurityapi", connection.LP("UseManagedSecurityAPI"));
			// Throws when XUG.DB holds for the token, secret_key, client id, client secret and
			// company id, while at least one of url or companyfile does not satisfy XUG.DB.
			if (XUG.DB(request.LP("token")) && XUG.DB(request.LP("secret_key")) && XUG.DB(connection.LP("oauthclientid")) && XUG.DB(connection.LP("oauthclientsecret")) && XUG.DB(connection.LP("companyid")) && !(XUG.DB(connection.LP("url")) && XUG.DB(connection.LP("companyfile"))))
				throw new XUW("Please set the Schema connection property to Desktop to make a connection to QuickBooks Desktop Edition.");
			if (!XUG.DB(connection.LP("")))
				request.en("__httptestfile", connection.LP(""));
		}
		public static string GetAccessToken(XqY input)
		{
			XGK language = (XGK) input.Bd("language.service");
			XCW connection = language.BB("_connection");
			string token = "";
			// oauthaccesstoken takes precedence over _persist_oauthaccesstoken; when XUG.DB holds
			// for both, the initial value is returned.
			if (!XUG.DB(connection.LP("oauthaccesstoken")))
				token = connection.LP("oauthaccesstoken");
			else if (!XUG.DB(connection.LP("_persist_oauthaccesstoken")))
				token = connection.LP("_persist_oauthaccesstoken");
			string result = token;
			return result;
		}
		public static string GetAccessTokenSecret(XqY input)
		{
			XGK language = (XGK) input.Bd("language.service");
			XCW connection = language.BB("_connection");
			string secret = "";
			if (!XUG.DB(connection.LP("oauthaccesstokensecret")))
				secret = connection.LP("oauthaccesstokensecret");
			else if (!XUG.DB(connection.LP("_persist_oauthaccesstokensecret")))
				secret = connection.LP("_persist_oauthaccesstokensecret");
			string result = secret;
			return result;
		}
		public static string GetConnectionObject(XqY input)
		{
			XGK language = (XGK) input.Bd("language.service");
			XCW connection = language.BB("_connection");
			string result = connection.LP("connectionobject");
			return result;
		}
		public QboConnectionSettings () {
		}
  }
}
