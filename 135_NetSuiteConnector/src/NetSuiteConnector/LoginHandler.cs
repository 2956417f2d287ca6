/*
 * Sends a SOAP login request to NetSuite and stores a cookie string, built from the response
 * headers, in the config. Execute checks user, password and webservicesurl, sets up namespaces
 * versioned by nsversion, and adds the application info and the passport body. It then posts to
 * GetPortUrl(). When LogoutUnknownSessions is on, two concurrency error codes become a stored
 * errorCode; any other failure is rethrown as ConnectorException.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;

namespace NetSuiteConnector {
  internal class LoginHandler : RequestBase, IRecordHandler {
    public string GetName() {
      string name = "";
      return name;
    }
    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("user");
      RequireField("password");
      RequireField("webservicesurl");

      EnvelopeBuilder = new SoapEnvelopeBuilder(config);
      EnvelopeBuilder.C();
      EnvelopeBuilder.s("login");
      EnvelopeBuilder.A(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", config.nn("nsversion")));
      EnvelopeBuilder.u("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", config.nn("nsversion")));
      EnvelopeBuilder.u("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", config.nn("nsversion")));
      // Checked after the header setup but before any body is added, so a missing accountid throws
      // before any request is sent.
      if (StringUtil.Ot(config.nn("accountid"))) throw ErrorMessages2.CreateException("Login", "An account must be specified in order to login to NetSuite.");

      EnvelopeBuilder.C(BuildApplicationInfo());
      string loginTemplate = "    <login>\r\n      <platformMsgs:passport>\r\n        <platformCore:email>{0}</platformCore:email>\r\n        <platformCore:password>{1}</platformCore:password>\r\n        <platformCore:account>{2}</platformCore:account>\r\n        {3}      </platformMsgs:passport>\r\n    </login>\r\n";
      // When StringUtil.Ot is true for roleid, the {3} slot stays empty, so the passport carries
      // only email, password and account.
      string roleElement = StringUtil.Ot(config.nn("roleid")) ? "" : "<platformCore:role internalId=\"" + StringUtil.Oi(config.nn("roleid")) + "\"  />\r\n";
      EnvelopeBuilder.J(string.Format(loginTemplate, StringUtil.Oi(config.nn("user")), StringUtil.Oi(config.nn("password")), StringUtil.Oi(config.nn("accountid")), roleElement));
      EnvelopeBuilder.p(GetPortUrl());
      bool logoutUnknownSessions = false;
      if (!StringUtil.Ot(config.nn("LogoutUnknownSessions"))) 
      {
        logoutUnknownSessions = StringUtil.yV(config.nn("LogoutUnknownSessions"), false);
      }

      try {
        EnvelopeBuilder.e(true);
        EnvelopeBuilder.u();
      }
      catch (Exception e) {
        String err = StringUtil.kl(e);

        // WS_CONCUR_SESSION_DISALLWD and WS_REQUEST_BLOCKED are both stored as
        // WS_CONCUR_SESSION_DISALLWD. Execution then goes on to the response and cookie steps
        // below instead of throwing.
        if (logoutUnknownSessions && (err.Contains("WS_CONCUR_SESSION_DISALLWD") || err.Contains("WS_REQUEST_BLOCKED"))) 
        {
          config.qY("errorCode", "WS_CONCUR_SESSION_DISALLWD");
        }
        else throw new ConnectorException(err);
      }

      if (EnvelopeBuilder.y().Contains("text/html")) throw new ConnectorException("An unexpected error has occurred. Please go back and try again.");
      String cookies = "";
      ConnectionStringDictionary headers = EnvelopeBuilder.p();
      ConnectionStringCursor names = headers.e();
      // Each header adds at most one 'name=part; ' entry, taken from the first ';'-separated part
      // that lacks '='. For example, parts 'abc' and 'path=/' under header X add 'X=abc; '. If
      // every part holds '=', the header adds nothing.
      while (names.Ea()) 
      {
        string name = (string) names.EL();
        headers.C(name);
        if (headers.C(name) is String) 
        {
          String[] parts = StringUtil.XO((String) headers.C(name), true, ";");
          for (int partIndex = 0;partIndex < parts.Length;partIndex++) 
          {
            string part = parts[partIndex];
            if (part.IndexOf('=') == -1) 
            {
              cookies = cookies + name + "=" + part + "; ";
              break;
            }
          }

        }
        else 
        {
          ElementCollection values = (ElementCollection) headers.C(name);
          for (int valueIndex = 0;valueIndex < values.M();valueIndex++) 
          {
            string headerValue = (String) values.p(valueIndex);
            String[] parts = StringUtil.XO(headerValue, true, ";");
            for (int partIndex = 0;partIndex < parts.Length;partIndex++) 
            {
              string part = parts[partIndex];
              if (part.IndexOf('=') == -1) 
              {
                cookies = cookies + name + "=" + part + "; ";
                // Setting valueIndex to the outer loop's bound ends that loop as well, so a
                // multi-valued header still adds one entry at most.
                valueIndex = values.M();
                break;
              }

            }

          }

        }

      }

      config.qY("cookies", cookies);
      config.Pc();
    }
  }
}
