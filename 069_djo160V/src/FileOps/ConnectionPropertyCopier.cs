/*
 * Fills in request connection settings from the "_connection" row that the language service
 * returns. It first copies "connectionobject" and runs DataHelper.HQ on the two rows. Then, for
 * each of ten settings, it writes the connection row's value into connectionExtend under a
 * lower-case key. Each write happens only when DataHelper.Oa holds for the target's current value
 * and fails for the source value.
 */
using System;

namespace FileOps
{
internal class ConnectionPropertyCopier
{
	/// <summary>
	/// Source keys are mixed case and differ from the target keys in places, e.g. OAuthAccessToken
	/// feeds token and OAuthClientId feeds client_id, so adding a setting means naming both keys.
	/// </summary>
	public static void CopyConnectionProperties(RequestContext context, IDataRow connectionExtend)
	{
		ILanguageService langService = (ILanguageService)context.nW("language.service");
		IDataRow connection = langService.nn("_connection");
		// connectionobject is copied unconditionally, before DataHelper.HQ runs and without the Oa
		// checks used for the later settings.
		connectionExtend.CQ("connectionobject", connection.Yh("connectionobject"));
		DataHelper.HQ(connectionExtend, connection);
		if (DataHelper.Oa(connectionExtend.Yh("uri")) && !DataHelper.Oa(connection.Yh("URI")))
			connectionExtend.CQ("uri", connection.Yh("URI"));
		
		if (DataHelper.Oa(connectionExtend.Yh("user")) && !DataHelper.Oa(connection.Yh("User")))
			connectionExtend.CQ("user", connection.Yh("User"));
		
		if (DataHelper.Oa(connectionExtend.Yh("password")) && !DataHelper.Oa(connection.Yh("Password")))
			connectionExtend.CQ("password", connection.Yh("Password"));
		
		if (DataHelper.Oa(connectionExtend.Yh("authscheme")) && !DataHelper.Oa(connection.Yh("AuthScheme")))
		{
			// The scheme is upper-cased before the comparison, so "KerberosDelegation" becomes
			// "KERBEROSDELEGATION" and is stored as "PROPRIETARY", while "basic" is stored as
			// "BASIC".
			String value = connection.Yh("AuthScheme").ToUpper();
			if(value.Equals("KERBEROSDELEGATION"))
				value = "PROPRIETARY";
			connectionExtend.CQ("authscheme", value);
		}
		if (DataHelper.Oa(connectionExtend.Yh("kerberostoken")) && !DataHelper.Oa(connection.Yh("KerberosToken")))
			connectionExtend.CQ("kerberostoken", connection.Yh("KerberosToken"));
		
		if (DataHelper.Oa(connectionExtend.Yh("token")) && !DataHelper.Oa(connection.Yh("OAuthAccessToken")))
			connectionExtend.CQ("token", connection.Yh("OAuthAccessToken"));
		
		if (DataHelper.Oa(connectionExtend.Yh("token_secret")) && !DataHelper.Oa(connection.Yh("OAuthAccessTokenSecret")))
			connectionExtend.CQ("token_secret", connection.Yh("OAuthAccessTokenSecret"));
		
		if (DataHelper.Oa(connectionExtend.Yh("client_id")) && !DataHelper.Oa(connection.Yh("OAuthClientId")))
			connectionExtend.CQ("client_id", connection.Yh("OAuthClientId"));
		
		if (DataHelper.Oa(connectionExtend.Yh("client_secret")) && !DataHelper.Oa(connection.Yh("OAuthClientSecret")))
			connectionExtend.CQ("client_secret", connection.Yh("OAuthClientSecret"));
		
		if (DataHelper.Oa(connectionExtend.Yh("launch_browser_cmd")) && !DataHelper.Oa(connection.Yh("OAuthLaunchBrowserCmd")))
			connectionExtend.CQ("launch_browser_cmd", connection.Yh("OAuthLaunchBrowserCmd"));
	}
}
}
