/*
 * Passes OAuth-related values from the "_connection" entry of input's "language.service" object to
 * properties through Aq, and builds the map that method y hands to handler.QB. In l, most keys
 * follow one test that involves both the current property and the connection config, while a few
 * are derived instead: OAuthVersion falls back to "1.0", GrantType comes from AuthScheme, UsePKCE
 * comes from a PKCE scheme, and OAuthParams is parsed into OAuthParam:name entries. y starts from
 * pd.bM's OAuthParam:* entries, adds any handler.Mg() keys not already present, then adds scope.
 */
using System;

namespace ue230D {
using ue230D;
using ue230D.yNl;
using WW = ue230D.yNl.WWW;
using y = ue230D.pd;


internal class yKA
{

        public static void l(rvI input, yOK properties) 
        {
		


       // Connection parameters
            rqJ connectionPropertyBag =  (rqJ)(input.NY("language.service"));
            yOK connectionConfig = connectionPropertyBag.ou("_connection");
            // When connectionConfig is null nothing below runs, not even the closing pd.bJ call,
            // which sits inside this block.
            if( connectionConfig != null ) {

                // connectionobject is the only key passed to Aq with no pd.bF test, so it is set
                // every time this block runs.
                properties.Aq("connectionobject", connectionConfig.sL("connectionobject"));

                // If pd.bF holds for the property but not for the config, the config's
                // OAuthVersion is used; if it holds for both, "1.0" is set; otherwise the property
                // is left as is.
                if (pd.bF(properties.sL("OAuthVersion")) && !pd.bF(connectionConfig.sL("OAuthVersion")))
                {
                  properties.Aq("OAuthVersion", connectionConfig.sL("OAuthVersion"));
                } else if (pd.bF(properties.sL("OAuthVersion"))) 
                {
                  properties.Aq("OAuthVersion", "1.0");
                }

                // This and each later single-key block pass the config's sL value to Aq under the
                // same key only when pd.bF is true for properties.sL(key) and false for
                // connectionConfig.sL(key).
                if ( pd.bF( properties.sL("OAuthAccessToken")) && !pd.bF(connectionConfig.sL("OAuthAccessToken"))) {
            	    properties.Aq("OAuthAccessToken", connectionConfig.sL("OAuthAccessToken"));
		}
	
		if ( pd.bF( properties.sL("OAuthRefreshToken")) && !pd.bF(connectionConfig.sL("OAuthRefreshToken"))) {
            	    properties.Aq("OAuthRefreshToken", connectionConfig.sL("OAuthRefreshToken"));
		}

		if ( pd.bF( properties.sL("OAuthAccessTokenSecret")) && !pd.bF(connectionConfig.sL("OAuthAccessTokenSecret"))) {
            	    properties.Aq("OAuthAccessTokenSecret", connectionConfig.sL("OAuthAccessTokenSecret"));
		}	
			
		if ( pd.bF( properties.sL("OAuthClientId")) && !pd.bF(connectionConfig.sL("OAuthClientId"))) {
            	    properties.Aq("OAuthClientId", connectionConfig.sL("OAuthClientId"));
		}		
		
		if ( pd.bF( properties.sL("OAuthClientSecret")) && !pd.bF(connectionConfig.sL("OAuthClientSecret"))) {
            	    properties.Aq("OAuthClientSecret", connectionConfig.sL("OAuthClientSecret"));
		}

		if ( pd.bF( properties.sL("CallbackUrl")) && !pd.bF(connectionConfig.sL("CallbackUrl"))) {
            	    properties.Aq("CallbackUrl", connectionConfig.sL("CallbackUrl"));
		}

		// The config key read is OAuthIncludeCallbackURL, while the property tested and set is
		// IncludeCallbackURL.
		if ( pd.bF( properties.sL("IncludeCallbackURL")) && !pd.bF(connectionConfig.sL("OAuthIncludeCallbackURL"))) {
            	    properties.Aq("IncludeCallbackURL", connectionConfig.sL("OAuthIncludeCallbackURL"));
		}	

		if ( pd.bF( properties.sL("OAuthAuthorizationUrl")) && !pd.bF( connectionConfig.sL("OAuthAuthorizationUrl"))) {
            	    properties.Aq("OAuthAuthorizationUrl", connectionConfig.sL("OAuthAuthorizationUrl"));
		}

		if ( pd.bF( properties.sL("OAuthAccessTokenUrl")) && !pd.bF(connectionConfig.sL("OAuthAccessTokenUrl"))) {
            	    properties.Aq("OAuthAccessTokenUrl", connectionConfig.sL("OAuthAccessTokenUrl"));
		}

		if ( pd.bF( properties.sL("OAuthRefreshTokenUrl")) && !pd.bF(connectionConfig.sL("OAuthRefreshTokenUrl"))) {
            	    properties.Aq("OAuthRefreshTokenUrl", connectionConfig.sL("OAuthRefreshTokenUrl"));
		}	

		if ( pd.bF( properties.sL("OAuthRequestTokenUrl")) && !pd.bF(connectionConfig.sL("OAuthRequestTokenUrl"))) {
            	    properties.Aq("OAuthRequestTokenUrl", connectionConfig.sL("OAuthRequestTokenUrl"));
		}

		if ( pd.bF( properties.sL("OAuthJWTAudience")) && !pd.bF(connectionConfig.sL("OAuthJWTAudience"))) {
            	    properties.Aq("OAuthJWTAudience", connectionConfig.sL("OAuthJWTAudience"));
		}

		if ( pd.bF( properties.sL("OAuthJWTIssuer")) && !pd.bF(connectionConfig.sL("OAuthJWTIssuer"))) {
            	    properties.Aq("OAuthJWTIssuer", connectionConfig.sL("OAuthJWTIssuer"));
		}

		if ( pd.bF( properties.sL("OAuthJWTSubject")) && !pd.bF(connectionConfig.sL("OAuthJWTSubject"))) {
            	    properties.Aq("OAuthJWTSubject", connectionConfig.sL("OAuthJWTSubject"));
		}	
			
		if ( pd.bF( properties.sL("OAuthJWTValidityTime")) && !pd.bF(connectionConfig.sL("OAuthJWTValidityTime"))) {
            	    properties.Aq("OAuthJWTValidityTime", connectionConfig.sL("OAuthJWTValidityTime"));
		}	

    // Certificate based OAuth settings
    if ( pd.bF( properties.sL("OAuthJWTCert")) && !pd.bF(connectionConfig.sL("OAuthJWTCert"))) {
              properties.Aq("OAuthJWTCert", connectionConfig.sL("OAuthJWTCert"));
    }

    if ( pd.bF( properties.sL("OAuthJWTCertType")) && !pd.bF(connectionConfig.sL("OAuthJWTCertType"))) {
              properties.Aq("OAuthJWTCertType", connectionConfig.sL("OAuthJWTCertType"));
    }

    if ( pd.bF( properties.sL("OAuthJWTCertPassword")) && !pd.bF(connectionConfig.sL("OAuthJWTCertPassword"))) {
              properties.Aq("OAuthJWTCertPassword", connectionConfig.sL("OAuthJWTCertPassword"));
    }

    if ( pd.bF( properties.sL("OAuthJWTCertSubject")) && !pd.bF(connectionConfig.sL("OAuthJWTCertSubject"))) {
              properties.Aq("OAuthJWTCertSubject", connectionConfig.sL("OAuthJWTCertSubject"));
    }

    if ( pd.bF( properties.sL("OAuthJWTEncryption")) && !pd.bF(connectionConfig.sL("OAuthJWTEncryption"))) {
              properties.Aq("OAuthJWTEncryption", connectionConfig.sL("OAuthJWTEncryption"));
    }

    if ( pd.bF( properties.sL("OAuthJWTHeaders")) && !pd.bF(connectionConfig.sL("OAuthJWTHeaders"))) {
              properties.Aq("OAuthJWTHeaders", connectionConfig.sL("OAuthJWTHeaders"));
    }

    if ( pd.bF( properties.sL("Scope")) && !pd.bF(connectionConfig.sL("Scope"))) {
              properties.Aq("Scope", connectionConfig.sL("Scope"));
    }

    if ( pd.bF( properties.sL("PKCEVerifier")) && !pd.bF(connectionConfig.sL("PKCEVerifier"))) {
              properties.Aq("PKCEVerifier", connectionConfig.sL("PKCEVerifier"));
    }

                // Each element pd.fk returns for OAuthParams and "," must hold "=" somewhere other
                // than its last position, or fA is thrown; elements before the bad one have
                // already been applied.
                if ( !pd.bF(connectionConfig.sL("OAuthParams"))) {
        
               String[] otherOAuthParamsArray = pd.fk( connectionConfig.sL("OAuthParams"), ",");
               for (int i = 0; i < otherOAuthParamsArray.Length; i++){
           
               // "scope=read" has "=" at 5 with Length 10 and passes; "scope=" has it at 5 ==
               // Length-1 and fails; "scope" has none and fails; a leading "=" at index 0 passes.
               if (!(otherOAuthParamsArray[i].IndexOf("=") != -1) || (otherOAuthParamsArray[i].IndexOf("=") == (otherOAuthParamsArray[i].Length-1))) {
                 throw new fA("OAuthConnection", "Invalid OAuth parameter. Use the syntax paramname=value.");
               }

               String eachElement = otherOAuthParamsArray[i];
               // yys.P gets 0 up to the first "=" for the name and one past it up to Length for
               // the value; for "scope=read" that is 0..5 and 6..10, so later "=" signs fall in
               // the value range.
               String paramName = yys.P( eachElement, 0, otherOAuthParamsArray[i].IndexOf("="));
               String paramValue = yys.P( eachElement, otherOAuthParamsArray[i].IndexOf("=") + 1, otherOAuthParamsArray[i].Length);
               if ( pd.bF(properties.sL("OAuthParam:" + paramName))) {
              properties.Aq("OAuthParam:" + paramName, paramValue);
               }
               }
               }       

                string mGrantType = properties.sL("GrantType");
                string authscheme = connectionConfig.sL("AuthScheme");

                // UsePKCE is set whenever pd.Au holds for the two scheme names and authscheme,
                // whatever GrantType is.
                if (pd.Au(new string[] {"AzureADPKCE", "OAuthPKCE"}, authscheme)) {
                   properties.Aq("UsePKCE", "true");
                }

                // Only when pd.bF holds for GrantType: an OAuthClient scheme gives "CLIENT", an
                // OAuthPassword scheme gives "PASSWORD", and otherwise OAuthGrantType is
                // upper-cased, so "password" becomes "PASSWORD"; the scheme wins over
                // OAuthGrantType.
                if (pd.bF(mGrantType))
                {
                    if (pd.At(authscheme, "OAuthClient"))
                    {
                        properties.Aq("GrantType", "CLIENT");
                    }
                    else if (pd.At(authscheme, "OAuthPassword"))
                    {                    
                        properties.Aq("GrantType", "PASSWORD");
                    }
                    else if (!pd.bF(connectionConfig.sL("OAuthGrantType")))
                    {
                        mGrantType = connectionConfig.sL("OAuthGrantType");    
                        properties.Aq("GrantType", mGrantType.ToUpper());
                    }
                }

                // OAuth password grant type
                mGrantType = properties.sL("GrantType");
                // The re-read above is needed because the CLIENT and PASSWORD branches set the
                // property without updating mGrantType; without it a PASSWORD derived from
                // authscheme would skip the user and password steps.
                if (!pd.bF(mGrantType) && yys.f(mGrantType,"PASSWORD"))
                {
                    // Config keys "User" and "Password" feed lowercase "user" and "password",
                    // under the same pd.bF test as the blocks above.
                    if (pd.bF( properties.sL("user")) && !pd.bF(connectionConfig.sL("User")))
                    {
                        properties.Aq("user", connectionConfig.sL("User"));
                    }

                    if (pd.bF( properties.sL("password")) && !pd.bF(connectionConfig.sL("Password")))
                    {
                        properties.Aq("password", connectionConfig.sL("Password"));
                    }
                }

                if ( pd.bF(properties.sL("otheroptions")) && !pd.bF( connectionConfig.sL("OAuthOptions"))) {
                    properties.Aq("otheroptions", connectionConfig.sL("OAuthOptions"));
                }

        pd.bJ( properties, connectionConfig);
        }
        }



        /// <summary>
        /// Entries from pd.bM come first, and each Mg() key is added only when ContainsKey reports
        /// it absent, so bM entries win over Mg() entries with the same key.
        /// </summary>
        public static void y(yHK handler, yOK propertyNameValuePair) {
            yrz connectionConfig = handler.Mg();

    // Overriding OAuth parameters with the parameters obtained from the connection string.
    yrz overriddingOAuthParams = pd.bM(propertyNameValuePair, "OAuthParam:*");

     yru x = connectionConfig.l();
     while (x.Wr()) {
        object key = x.WL();

        // A yrz is created only if bM returned null and Mg() yields a key; with neither and no
        // scope added below, QB receives null.
        if (overriddingOAuthParams == null) {
           overriddingOAuthParams = new yrz();
        }
        if (!overriddingOAuthParams.ContainsKey(key)) {
           overriddingOAuthParams.b(key, connectionConfig.E(key));
        }
     }   

        // The lowercase scope pair is added only when pd.bF is false for it and no "scope" key
        // exists yet, so a scope from either source above is kept.
        string scope = propertyNameValuePair.sL("scope");
        if (!pd.bF(scope) && (overriddingOAuthParams == null || !overriddingOAuthParams.ContainsKey("scope"))) {
            if (overriddingOAuthParams == null) {
               overriddingOAuthParams = new yrz();
            }
            overriddingOAuthParams.b("scope", scope);
     }    

        handler.QB( overriddingOAuthParams);
        }

}
}
