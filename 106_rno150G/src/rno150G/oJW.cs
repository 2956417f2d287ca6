/*
 * Builds the settings for an OAuth connection by copying values from the "_connection" object into
 * settings under different keys. Method d does this work and fills gaps with defaults, and it
 * calls P and q to pick the access token and secret. It also writes those two values back into the
 * connection under "_persist_" keys, and P and q read those keys when the main attributes fail the
 * oYG.ud test. Before copying anything, d runs oYG.Fz on the same pair.
 */
using System;

namespace rno150G
{
	class oJW
	{
		//Authentication methods
		public static void d(oQY services, oKG settings)
		{
			oWK languageService = (oWK) services.oF("language.service");
			oKG connection = languageService.oo("_connection");

			oYG.Fz(settings, connection);
		
			// Set after oYG.Fz runs, so this fixed value replaces any SSLEnabledProtocols value
			// present at that point.
			settings.SetAttr("SSLEnabledProtocols","3072");
			
			// Each optional attribute below is copied only when oYG.ud returns false for it;
			// otherwise the settings key keeps whatever value it already had.
			bool isEmpty = oYG.ud(connection.GetAttr("oauthclientid"));
			if (!isEmpty)
			{
				settings.SetAttr("oauth_client_id", connection.GetAttr("oauthclientid"));
			}

			isEmpty = oYG.ud( connection.GetAttr("oauthclientsecret") );
			if ( !isEmpty ) {
				settings.SetAttr("oauth_client_secret", connection.GetAttr("oauthclientsecret"));
			}

			isEmpty = oYG.ud( connection.GetAttr("OAuthLaunchBrowserCmd") );
			if ( !isEmpty ) {
				settings.SetAttr("launch_browser_cmd", connection.GetAttr("OAuthLaunchBrowserCmd"));
			}

			isEmpty = oYG.ud( connection.GetAttr("oauthcallbackurl")  );
			if ( !isEmpty ) {
				settings.SetAttr("callbackurl", connection.GetAttr("oauthcallbackurl"));
			}

			isEmpty = oYG.ud( connection.GetAttr("companyid") );
			if ( !isEmpty ) {
				// Spaces are stripped, so a companyid of "123 456" becomes realmid "123456".
				settings.SetAttr("realmid", connection.GetAttr("companyid").Replace(" ", ""));
			}

			// Defaults to "500" unless pagesize passes the oYG.ud test; the key "chuncksize" is
			// spelled as the code reads it.
			string datasegments = "500";
			isEmpty = oYG.ud(connection.GetAttr("pagesize"));
			if ( !isEmpty ) {
				datasegments = connection.GetAttr("pagesize");
			}
			settings.SetAttr("chuncksize", datasegments);

			isEmpty = oYG.ud(connection.GetAttr("RecordToFile"));
			if (!isEmpty)
			{
				settings.SetAttr("recordtofile", connection.GetAttr("RecordToFile"));
			}

			isEmpty = oYG.ud(connection.GetAttr("HideLineTotals"));
			if (!isEmpty)
			{
				settings.SetAttr("hidelinetotals", connection.GetAttr("HideLineTotals"));
			}

			isEmpty = oYG.ud(connection.GetAttr("UseSandbox"));
			if (!isEmpty)
			{
				settings.SetAttr("usesandbox", connection.GetAttr("UseSandbox"));
			}

			isEmpty = oYG.ud(connection.GetAttr("AuthUrl"));
			if (!isEmpty) {
                settings.SetAttr("auth_url", connection.GetAttr("AuthUrl"));
            } else {
                // The auth URL is always set, to this fixed value when AuthUrl yields nothing.
                settings.SetAttr("auth_url", "https://appcenter.intuit.com/Connect/Begin");
            }

			string lcSecretKey = q(services);		
			string lcToken = P(services);
			
			// Both values must pass together; if either fails, neither the token nor the secret is
			// written.
			isEmpty = oYG.ud(lcToken) || oYG.ud(lcSecretKey);
			if (!isEmpty) {
				
				settings.SetAttr("secret_key", lcSecretKey);
				// Writing the "_persist_" copies lets P and q fall back to them on later calls if
				// the primary attributes turn up nothing.
				connection.SetAttr("_persist_oauthaccesstokensecret", lcSecretKey);

				settings.SetAttr("token", lcToken);
				connection.SetAttr("_persist_oauthaccesstoken", lcToken);

			}

			isEmpty = oYG.ud(connection.GetAttr("UseManagedSecurityAPI"));
			if (!isEmpty) {
				settings.SetAttr("usemanagedsecurityapi", connection.GetAttr("UseManagedSecurityAPI"));
			}

			// Throws only when oYG.ud is true for all of these: the token and secret settings,
			// both client credentials and companyid, and also at least one of url or companyfile.
			isEmpty =  (oYG.ud(settings.GetAttr("token")) && oYG.ud(settings.GetAttr("secret_key"))) 
					&& (
							(oYG.ud( connection.GetAttr("oauthclientid") ) && oYG.ud( connection.GetAttr("oauthclientsecret") )) 
							&& oYG.ud(connection.GetAttr("companyid")) 
							&& !(oYG.ud( connection.GetAttr("url") ) && oYG.ud( connection.GetAttr("companyfile") ))
						);

			if (isEmpty) {
				throw new oYY("Please set the Schema connection property to Desktop to make a connection to QuickBooks Desktop Edition.");
			}

			isEmpty = oYG.ud( connection.GetAttr("httptestfile"));
			if (!isEmpty) {
				settings.SetAttr("__httptestfile", connection.GetAttr("httptestfile"));
			}


		}
		
		/// <summary>
		/// Returns oauthaccesstoken when it passes oYG.ud, else the "_persist_" copy, else an empty
		/// string.
		/// </summary>
		public static string P(oQY services) {
			oWK languageService = (oWK) services.oF("language.service");
			oKG connection = languageService.oo("_connection");
			string lcResponse = "";
			bool isEmpty = oYG.ud( connection.GetAttr("oauthaccesstoken") );
			if ( !isEmpty ) {
				lcResponse = connection.GetAttr("oauthaccesstoken");
			} else {
				isEmpty = oYG.ud( connection.GetAttr("_persist_oauthaccesstoken") );
				if ( !isEmpty ) {
					lcResponse = connection.GetAttr("_persist_oauthaccesstoken");
				}
			}
			return lcResponse;
		}
		
		/// <summary>
		/// Mirrors P for the secret, with the same order of attributes and the same empty-string
		/// result.
		/// </summary>
		public static string q(oQY services) {
			oWK languageService = (oWK) services.oF("language.service");
			oKG connection = languageService.oo("_connection");
			string lcResponse = "";
			bool isEmpty = oYG.ud( connection.GetAttr("oauthaccesstokensecret") );
			if ( !isEmpty ) {
				lcResponse = connection.GetAttr("oauthaccesstokensecret");
			} else {
				isEmpty = oYG.ud( connection.GetAttr("_persist_oauthaccesstokensecret") );
				if ( !isEmpty ) {
					lcResponse = connection.GetAttr("_persist_oauthaccesstokensecret");
				}
			}
			return lcResponse;
		}

		/// <summary>
		/// Returns connectionobject exactly as GetAttr gives it, with no fallback and no check.
		/// </summary>
		public static string r(oQY services) {
			oWK languageService = (oWK) services.oF("language.service");
			oKG connection = languageService.oo ("_connection");
			String lcResponse = connection.GetAttr("connectionobject"); 
			return lcResponse;
		}
	}
}
