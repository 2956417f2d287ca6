/*
 * Sends a SOAP logout request and checks the logoutresponse status. A timed-out session is
 * recorded as an errorCode rather than raised as an error.
 */
using System;
using System.Data.Common;
using System.Security;

namespace NetSuiteConnector {
  internal class LogoutHandler : RequestBase, IRecordHandler {
    public string GetName() {
      string name = "";
      return name;
    }
    public void Execute(ConfigSource config) {
      aek = config;

      // No request is built when config.nS gives 0 for cookiename.
      if (config.nS("cookiename") == 0) 
      {
        return;
      }

      Initialize();
      EnvelopeBuilder.s("logout");
      EnvelopeBuilder.A(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", config.nn("nsversion")));
      EnvelopeBuilder.u("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", config.nn("nsversion")));
      // Reuses the login message text, with 'Logout' as the source.
      if (StringUtil.Ot(config.nn("accountid"))) throw ErrorMessages2.CreateException("Logout", "An account must be specified in order to login to NetSuite.");

      string logoutBody = "    <logout/>";
      EnvelopeBuilder.J(logoutBody);
      EnvelopeBuilder.p(GetPortUrl());
      try {
        String response = EnvelopeBuilder.u();
        ItemList2<string> statusPaths = new ItemList2<string>();
        statusPaths.Add("/envelope/body/logoutresponse/sessionresponse/status");
        ItemList2<string> statusDetailPaths = new ItemList2<string>();
        statusDetailPaths.Add("/envelope/body/logoutresponse/sessionresponse/status/statusdetail");
        SearchResultHandler resultHandler = new SearchResultHandler(config);
        resultHandler.SetStatusPaths(statusDetailPaths);
        resultHandler.SetResultPathPrefix("/envelope/body/logoutresponse/sessionresponse/");
        // The response is parsed for the sessionresponse status and its statusdetail under the
        // logoutresponse prefix.
        resultHandler.StartParsing(response, statusPaths, null, true);

      }
      catch (Exception e) {
        String err = StringUtil.kl(e);
        // SESSION_TIMED_OUT is stored as errorCode and followed by config.Pc(). Any other error
        // text is rethrown as ConnectorException, and a successful logout never reaches Pc.
        if (err.Contains("SESSION_TIMED_OUT")) 
        {
          config.qY("errorCode", "SESSION_TIMED_OUT");
          config.Pc();
        }
        else throw new ConnectorException(err);
      }

    }
  }
}
