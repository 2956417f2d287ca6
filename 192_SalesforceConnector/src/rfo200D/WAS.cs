/*
 * Copies a connection's properties into the request item that operations such as WAC and WAe send,
 * and records a login session on the connection. n transfers credentials, the login endpoint,
 * single sign-on, OAuth and bulk or cache options, and calls U midway. U logs in through WAB when
 * no stored session is current and passes the new session values to Ni. As a result, the session
 * keys that n reads after calling U can reflect that login.
 */
using System;
using System.Linq;

namespace rfo200D {
  class WAS {
    
    /// <summary>
    /// Most settings are copied only when their property fails the Dz.CT test. SSLEnabledProtocols,
    /// iterator@key, loginurl, callback_url and IncludeMetadataDescription are written
    /// unconditionally.
    /// </summary>
    public static void n(fRY context, fYC item) {
      Yg connection = (Yg) context.ek("connection");
      item.bu("SSLEnabledProtocols", "0xFC0");
      item.bu("iterator@key", context.eq("iterator@key"));
      if (!Dz.CT(connection.qH(""))) item.bu("authscheme",         connection.qH(""));
      if (!Dz.CT(connection.qH("user"))) item.bu("user",            connection.qH("user"));
      if (!Dz.CT(connection.qH("password"))) item.bu("password",        connection.qH("password"));
      // securitytoken takes precedence. accesstoken is read only when securitytoken fails the
      // check, and both end up under the accesstoken key.
      if (!Dz.CT(connection.qH("securitytoken"))) item.bu("accesstoken",    connection.qH("securitytoken"));
      else if (!Dz.CT(connection.qH("accesstoken"))) item.bu("accesstoken",    connection.qH("accesstoken"));
      if (!Dz.CT(connection.qH("allornone"))) item.bu("allornone",       connection.qH("allornone"));

      // With no loginurl, usesandbox true and apiversion 45.0, the domain switches to the test
      // host and loginUrl ends in c/45.0. Without apiversion, the built-in version stays.
      string loginUrl = "https://login.salesforce.com/services/Soap/c/33.0";
		  if(!Dz.CT(connection.qH("loginurl"))) //Use loginurl connection property if specified.
		    loginUrl = connection.qH("loginurl");
		  else
		  {
			  if(!Dz.CT(connection.qH("usesandbox")) && Dz.lh(connection.qH("usesandbox"), false)) //else use usesandbox if specified.
			  {
				  loginUrl = "https://test.salesforce.com/services/Soap/c/33.0";
			  }

			  if(!Dz.CT(connection.qH("apiversion"))) //else use apiversion, and usesandbox if specified.
			  {
				  var apiVersion = connection.qH("apiversion");
				  var domain = "https://login.salesforce.com/services/Soap/c/";
				  if(!Dz.CT(connection.qH("usesandbox")) && Dz.lh(connection.qH("usesandbox"), false))
					  domain = "https://test.salesforce.com/services/Soap/c/";

				  loginUrl = domain + apiVersion;
			  }
		  }

		  item.bu("loginurl", loginUrl);
      vR.X(item, connection);
      

      int sessionState = -1; // positive if sessionid and serverurl are specified
	  if(!Dz.CT(connection.qH("_sfsession")) && !Dz.CT(connection.qH("_sfserver")))
		  sessionState = 1;
		
	  // A stored timeout replaces the earlier value. It is parsed as DateTime ticks and compared
	  // with the current time, so a future timeout gives a positive result and an equal or past
	  // one does not. A non-numeric value makes Int64.Parse throw out of n.
	  if(!Dz.CT(connection.qH("_sessiontimeout"))) {
        DateTime dt = default(DateTime);
        String sessionTimeout = connection.qH("_sessiontimeout");
		
        DateTime ndt = new DateTime(Int64.Parse(sessionTimeout));
        dt = DateTime.Now;
        sessionState = ndt.CompareTo(dt);
      }

      if(!Dz.CT(connection.qH("ssoproperties"))) {
        // Any exception is swallowed. Pairs copied before the failure stay in item, and the rest
        // are skipped.
        try {
          fjX ssoProperties = vR.I(connection.qH("ssoproperties"));
          fLp keys = ssoProperties.R(); 
          while(keys.uq()) {
            String key = (String) keys.ua();

            String name = Dz.gW(key, "\\s+", ""); // white space
            item.bu(name, (String)ssoProperties.h(key));
          }
        }
        catch (Exception) { } // does not parse
      }

      if(!Dz.CT(connection.qH("ssologinurl")))
        item.bu("ssologinurl", connection.qH("ssologinurl"));
      if(!Dz.CT(connection.qH("ssotokenurl")))
        item.bu("ssotokenurl", connection.qH("ssotokenurl"));

      WAS.U(sessionState, connection, context, item); // builds a session when none is valid
      
      // U hands _sfsession, _sfserver and _sfmetadataserver to Ni before these lines read the same
      // keys through qH. This ordering lets a fresh login reach item.
      if(!Dz.CT(connection.qH("_sfmetadataserver")))
        item.bu("metadataserverurl", connection.qH("_sfmetadataserver"));
      if(!Dz.CT(connection.qH("_sfsession")))
        item.bu("sessionid", connection.qH("_sfsession"));
      if(!Dz.CT(connection.qH("_sfserver")))
        item.bu("serverurl", connection.qH("_sfserver"));
      if(!Dz.CT(connection.qH("oauthaccesstoken")))
        item.bu("sessionid", connection.qH("oauthaccesstoken"));

      var oAuthServerUrl = connection.qH("oauthserverurl");
      if(!Dz.CT(oAuthServerUrl)) //Append services/Soap/c/apiVersion to the OAuth server URL.
      {
        // Unless the URL passes Dz.gg for /services/soap, the SOAP path and apiversion are
        // appended, with a slash added only when the value lacks one. A null apiversion adds
        // nothing after c/.
        if(!Dz.gg(oAuthServerUrl, "/services/soap", true))
        {
          var lastChar = oAuthServerUrl.EndsWith("/") ? "" : "/";
          oAuthServerUrl = oAuthServerUrl + lastChar + "services/Soap/c/" + connection.qH("apiversion");
        }
        item.bu("serverurl", oAuthServerUrl);
      }
      else if(!Dz.CT(connection.qH("_persist_oauthserverurl")))
      {
        item.bu("_persist_oauthserverurl", connection.qH("_persist_oauthserverurl"));
      }

      if(!Dz.CT(connection.qH("oauthrefreshtoken")))
        item.bu("refresh_token", connection.qH("oauthrefreshtoken"));
      if(!Dz.CT(connection.qH("_persist_oauthexpiresin")))
        item.bu("_persist_oauthexpiresin", connection.qH("_persist_oauthexpiresin"));

      if(!Dz.CT(connection.qH("oauthclientid"))) {
        item.bu("consumer_key", connection.qH("oauthclientid"));
        item.bu("oauth_client_id", connection.qH("oauthclientid"));
      }
      if(!Dz.CT(connection.qH("oauthclientsecret"))) {
        item.bu("consumer_secret", connection.qH("oauthclientsecret"));
        item.bu("oauth_client_secret", connection.qH("oauthclientsecret"));
      }

      // Dz.lq is nested so the item's own CallbackURL is tried before the connection's, with Wkj.G
      // innermost.
      item.bu("callback_url", Dz.lq(item.eu("CallbackURL"), Dz.lq(connection.qH("CallbackURL"), Wkj.G)));
      if(!Dz.CT(connection.qH("_userconnection")))
        item.bu("_userconnection", connection.qH("_userconnection"));
      if(!Dz.CT(connection.qH("ArchiveMode")))
        item.bu("ArchiveMode", connection.qH("ArchiveMode"));
      // This runs after the ArchiveMode copy. A CacheOptions value containing skipdeleted in any
      // case, such as AutoCache,SkipDeleted, passes true for ArchiveMode last.
      if(!Dz.CT(connection.qH("CacheOptions")) && connection.qH("CacheOptions").ToLower().Contains("skipdeleted"))
        item.bu("ArchiveMode", "true");
      if (!Dz.CT(connection.qH("BulkPollingInterval")))
        item.bu("BulkPollingInterval", connection.qH("BulkPollingInterval"));
      if (!Dz.CT(connection.qH("BulkQueryTimeout")))
        item.bu("BulkQueryTimeout", connection.qH("BulkQueryTimeout"));
      if (!Dz.CT(connection.qH("BulkPageSize")))
        item.bu("BulkPageSize", connection.qH("BulkPageSize"));
      if (!Dz.CT(connection.qH("StripCustomSuffix")))
        item.bu("StripCustomSuffix", connection.qH("StripCustomSuffix"));
      if (!Dz.CT(connection.qH("UseDisplayNames")))
        item.bu("UseDisplayNames", connection.qH("UseDisplayNames"));
      if (!Dz.CT(connection.qH("AggregateCompoundFields")))
        item.bu("AggregateCompoundFields", connection.qH("AggregateCompoundFields"));
      if (!Dz.CT(connection.qH("MaxThreads")))
        item.bu("MaxThreads", connection.qH("MaxThreads"));

      item.bu("IncludeMetadataDescription", Dz.lq(connection.qH("IncludeMetadataDescription"), "NONE"));
    }

    // logs in and stores the new session on the connection
    public static Boolean U(int sessionState, tL connectionObject, fRY context, fYC item) {
      Yg connection = (Yg)connectionObject;
      // timeout starts at 10 and is replaced only when sessiontimeout passes both the Dz.CT and
      // the Dz.CJ checks. It is then handed to WAB.J.
      int timeout = 10;
      if(!Dz.CT(connection.qH("sessiontimeout")))
        if(Dz.CJ(connection.qH("sessiontimeout")))
          timeout = Dz.CY(connection.qH("sessiontimeout"));

      Boolean result = false;
      // Login runs only when sessionState is below 1 and both user and initiateOAuth pass the
      // Dz.CT check. A timeout equal to now (0) still triggers a login. Without login the result
      // stays false.
      if(!(sessionState >= 1 || Dz.CT(connection.qH("user")) || Dz.CT(connection.qH("initiateOAuth")))) {
        WAB session = new WAB();

        session.J(context, item, timeout);
        connection.Ni("_sfsession", session.o); // sessionId
        connection.Ni("_sfserver", session.E); // serverUrl
        connection.Ni("_sessiontimeout", session.R); // timeout
        connection.Ni("_sfmetadataserver", session.t); // metadataServerUrl
        result = true;
      }
      return result;
    }
  }
}
