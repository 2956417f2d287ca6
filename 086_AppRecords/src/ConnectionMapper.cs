/*
 * Copies connection settings from the language service's `_connection` record into a target
 * record, keeping some keys and renaming the OAuth ones to clientid, clientsecret and
 * oauthsettingslocation. Each key is written only when StringSplitter.Yx is false for its value.
 * UseHTTPKeepAlive is the one key this method always writes, and it is set before
 * StringSplitter.cB receives target and conn.
 */
using System;
namespace App.Records {
	internal class ConnectionMapper {
	
		public static void MapSettings(ExecutionContext stmt,IRecord target) {
			ILanguageService langService = (ILanguageService) stmt.KT("language.service");
			IRecord conn = langService.KF("_connection");
			if (! StringSplitter.Yx(conn.hu("user"))) {
				target.RK("user",conn.hu("user"));
			}
			if (! StringSplitter.Yx(conn.hu("password"))) {
				target.RK("password",conn.hu("password"));
			}
			if (! StringSplitter.Yx(conn.hu("url"))) {
				string url = conn.hu("url");
				// The url is trimmed before storing. When ".com" occurs after position 0, the end
				// bound given to OperationMatcher.I is just past it (index plus 4). Otherwise,
				// when "index.php" occurs after position 0, the end bound is where "index.php"
				// starts. A match at position 0, or no match, leaves the url unchanged.
				if (url.IndexOf(".com") > 0) {
					url = OperationMatcher.I(url,0,url.IndexOf(".com") + 4);
				} else if  (url.IndexOf("index.php") > 0) {
					url = OperationMatcher.I(url,0,url.IndexOf("index.php"));
				}
				target.RK("url",url);
			}
			if (! StringSplitter.Yx(conn.hu("oauthclientid"))) {
				target.RK("clientid",conn.hu("oauthclientid"));
			}
			if (! StringSplitter.Yx(conn.hu("oauthclientsecret"))) {
				target.RK("clientsecret",conn.hu("oauthclientsecret"));
			}
			if (! StringSplitter.Yx(conn.hu("authsettingslocation"))) {
				target.RK("oauthsettingslocation",conn.hu("authsettingslocation"));
			}
			target.RK("UseHTTPKeepAlive","true");
			StringSplitter.cB(target,conn);
			if (! StringSplitter.Yx(conn.hu("recordtofile"))) {
				target.RK("recordtofile",conn.hu("recordtofile"));
			}
			if (! StringSplitter.Yx(conn.hu(""))) {
				target.RK("__httptestfile",conn.hu(""));
			}
			if (! StringSplitter.Yx(conn.hu("authtoken"))) {
				target.RK("authtoken",conn.hu("authtoken"));
			}
		}
	}
}
