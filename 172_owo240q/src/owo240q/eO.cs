/*
 * Keeps a static registry of rsb:script XML definitions, keyed first by an upper-cased object-type
 * name and then by an upper-cased script file name ending in .RSD or .RSB. It also keeps a second
 * registry of column lists under the same object-type key. The static constructor fills both
 * registries once, before any factory call or static method can run. The factory r builds an
 * instance bound to one object type's script map and column list. The instance methods then look
 * up a script by name (k), test for one (M), copy values drawn from the map into a string array
 * (B) and return the column list (u).
 */
using owo240q;

namespace owo240q
{using System;
using System.Collections.Generic;using System.Collections;

internal class eO
{
    // Instance members
    private msi<string,string> dic = new msi<string,string>();
    /// <summary>
    /// epX&lt;string[]&gt; is assignable to List&lt;string[]&gt;, so it derives from it; like dic,
    /// this stays an empty list when r finds no matching object type.
    /// </summary>
    private List<string[]> columns = new epX<string[]>();

    // Private constructor, callable only from within.
	private eO(){}

    // Methods
    public string k(string S){
		// Returns null for a null or empty name and for a name not found after upper-casing; for
		// example k("sys_connect.rsd") becomes "SYS_CONNECT.RSD", which the default resolver
		// contains, so the result of dic.i for that key is returned.
		string u0 = null;
        string s;
		if(!string.IsNullOrEmpty(S))
		{
            // Keys are registered upper-cased, so callers may pass any casing.
            s = S.ToUpperInvariant();
			if(dic.ContainsKey(s))
			{
				u0 = (dic.i(s));
			}
		}
		return u0;
    }
    
    public List<string[]> u()	{
		return columns;
	}

    public bool M(string S)	{
		// True exactly when k returns non-null, so it follows the same empty-name and upper-casing
		// rules.
		return (k(S) != null);
	}

    public string[] B()	{
        RuR x0 = dic.Bn();
		// The length comes from dic.Bt() before the loop starts; each true x0.Od() writes one
		// value cast to string, so more iterations than that length throw IndexOutOfRangeException
		// and fewer leave trailing nulls.
		string[] result = new string[dic.Bt()];
		int count = 0;
		while(x0.Od())
		{
			result[count++] = (string)(x0.OW());
		}
		return result;
	}
    // Static members
	private static msi<string,msi<string,string>> ALL_RSDS = new msi<string,msi<string,string>>();
	/// <summary>
	/// Static field initializers run before the static constructor body, so both registries already
	/// exist when init and the registration code below use them.
	/// </summary>
	private static msi<string,List<string[]>> ALL_COLUMNS = new msi<string,List<string[]>>();

    static eO() {
        // init must register the column list under the same upper-cased key used for the scripts
        // below, because r reads both registries with one key.
        init();
        msi<string,string> rsds;
        rsds = new msi<string,string>();
        ALL_RSDS.P("Snowflake".ToUpper(),rsds);

            // Scripts ending in .RSD and .RSB share one map, so a lookup through k must use the
            // full name including its extension.
            rsds.P(("SYS_CONNECT.RSD").ToUpper(), "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"A system table that allows you to test a connection to Snowflake.\"></rsb:info><rsb:push op=\"coreLoginImpl\" /></rsb:script>");
            rsds.P(("GETOAUTHACCESSTOKEN.RSB").ToUpper(), "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAccessToken\" desc=\"If you are using a Windows application, set Authmode to App. If you are using a Web app, set Authmode to Web and specify the Verifier obtained by GetOAuthAuthorizationUrl.\"><input name=\"AuthMode\" desc=\"The type of authentication mode. The allowed values are APP, WEB. \" /><input name=\"CallbackUrl\" desc=\"The page that the user returns to after authorization is complete.\" /><input name=\"Verifier\" desc=\"The verifier code returned by Snowflake after permissions have been granted for the app to connect.  WEB Authmode only.\" /><input name=\"PKCEVerifier\" desc=\"The PKCEVerifier GetOAuthAuthorizationURL returns.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account', which prompts the user to select an account while authenticating. Set to 'None' for no prompt, 'login' to force user to enter their credentials, or 'consent' to open the OAuth consent dialog, which asks users to grant permissions to the application after sign on.\" /><output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.' /><output name=\"OAuthAccessToken\" desc=\"The OAuth access token.\" /><output name=\"ExpiresIn\" desc='The remaining lifetime on the access token. A -1 denotes that it will not expire.' /></rsb:info><rsb:set attr=\"operationName\" value=\"GetOAuthAccessToken\" /><rsb:push op=\"snowflakeadoExecuteOperation\" output=\"out\" /></rsb:script>");
            rsds.P(("GETOAUTHAUTHORIZATIONURL.RSB").ToUpper(), "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAuthorizationUrl\" desc=\"Gets the authorization URL that must be opened separately by the user to grant access to your application. Only needed when developing Web apps.\"><input name=\"CallbackUrl\" desc=\"The page to return the user after authorization is complete.\" /><input name=\"Scope\" desc=\"The scope of access to Snowflake. The scope parameters in the initial authorization request optionally limit the operations and role permitted by the access token, the default scope was refresh_token.\" /><input name=\"State\" desc=\"Any value that you wish to be sent with the callback.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials, or 'consent' to open the OAuth consent dialog, which asks users to grant permissions to the application after sign on.\" /><output name=\"Url\" desc=\"The authorization url.\" /><output name=\"PKCEVerifier\" desc=\"A random value used as input for GetOAuthAccessToken in the PKCE flow.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"GetOAuthAuthorizationUrl\" /><rsb:push op=\"snowflakeadoExecuteOperation\" output=\"out\" /></rsb:script>");
            rsds.P(("GETSSOAUTHORIZATIONURL.RSB").ToUpper(), "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetSSOAuthorizationURL\" description=\"Gets Browser-based SSO authorization URL. You can access the URL returned in the output in a Web browser. This requests the access token that is used as part of the connection string to Snowflake.\"><input name=\"Port\" desc=\"The listening port of the callback url.\" def=\"80\" /><output name=\"ProofKey\" /><output name=\"SSOURL\" /><output name=\"TokenURL\" /></rsb:info><rsb:set attr=\"OperationName\" value=\"GetSSOAuthorizationURL\" /><rsb:set attr=\"Port\" value=\"[Port]\" /><rsb:push op=\"snowflakeadoExecuteOperation\" /></rsb:script>");
            rsds.P(("REFRESHOAUTHACCESSTOKEN.RSB").ToUpper(), "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token that is used for authentication with Snowflake.\"><input name=\"OAuthRefreshToken\" desc=\"Set this to the token value that expired.\" required=\"true\" /><output name=\"OAuthAccessToken\" desc='The authentication token returned from AzureDataCatalog. You can use this in subsequent calls to other operations for this particular service.' /><output name=\"OAuthRefreshToken\" desc='This is the same as the access token.' /><output name=\"ExpiresIn\" desc='The remaining lifetime on the access token.' /></rsb:info><rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" /><rsb:set attr=\"authMode\" value=\"WEB\" /><rsb:set attr=\"operationName\" value=\"RefreshOAuthAccessToken\" /><rsb:push op=\"snowflakeadoExecuteOperation\" output=\"out\" /></rsb:script>");
            rsds.P(("SYS_ACTIVATELICENSE.RSB").ToUpper(), "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
            rsds.P(("SYS_CLEARMETADATACACHE.RSB").ToUpper(), "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
            rsds.P(("SYS_INSTALLTRIALLICENSE.RSB").ToUpper(), "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
            rsds.P(("SYS_EXTENSIONCOLUMNS.RSD").ToUpper(), "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
    }
    
    public static bool F(string p0)
    {
        // A null p0 throws NullReferenceException here, unlike k, which returns null;
        // F("snowflake") checks "SNOWFLAKE" and returns true, and any other name returns false
        // because only that key is registered.
        string temp = p0.ToUpper();
        return ALL_RSDS.ContainsKey(temp);
    }
    
    // Factory methods
	public static eO R()
	{
		// Shortcut for the only object type the static constructor registers.
		return r("Snowflake");
	}
	public static eO r(string objectType)
	{
		// A null objectType throws here; an unknown one yields a resolver that keeps the empty map
		// and list from the field initializers.
		objectType = objectType.ToUpper();
		eO resolver = new eO();
		if(ALL_RSDS.ContainsKey(objectType))
		{
        resolver.dic = ALL_RSDS.i(objectType);
			// The column list is read only when a script map exists under the key, so every
			// registered script type needs a matching ALL_COLUMNS entry from init.
			resolver.columns = ALL_COLUMNS.i(objectType);
		}
		return resolver;
	}

    static private void init()
    {
		// The list is registered under the object-type key before addColumns receives it.
		List<string[]> sys_extension = new epX<string[]>();
		ALL_COLUMNS.P("Snowflake".ToUpper(),sys_extension);
        addColumns(sys_extension);
    }

    static private void addColumns(List<string[]> list)
    {
    }
}
}
