/*
 * Fills the connection record oUcon from the "_connection" record obtained through the language
 * service, using the request's own aVar.OW values as a fallback for the OAuth client id and
 * secret. Whether either client value was found decides the authentication branch: if so, version,
 * sign method and a token pair are set; if not, the "token" field goes under "user", and its
 * absence raises ActivityException. A company name is mandatory because it forms the host part of
 * the endpoint. Schema location, verbosity, logging, proxy, firewall and timeout fields then
 * follow under renamed keys, and some of them are upper-cased.
 */
namespace Records
{
  using System;

  internal class ConnectionConfigurator
  {
    public static void ApplyConnectionSettings(ConnectorRequest aVar, DataRecord oUcon)
    {
      // get data in input table or connection table (depends on how you define your connection properties and 
      // that you can define in the connections properties as input or connection fields
      ILanguageService interp = (ILanguageService)aVar.Oz("language.service");
      // Every later field comes from this one record, including the persisted token pair. The
      // OAuth branch below can also call connInput.RR with a newly entered pair.
      DataRecord connInput = interp.OQ("_connection");

      // Becomes true as soon as either OAuth client value is found in either source, so a secret
      // without an id still selects the OAuth branch. It is the only thing that picks the
      // authentication branch further down.
      bool has_input_set = false;
      string connCompanyName = connInput.Im("CompanyName");
      string connAccessToken = connInput.Im("oauthaccesstoken");
      string connAccessTokenSecret = connInput.Im("oauthaccesstokensecret");
      string connClientId = connInput.Im("oauthclientid");
      string connClientSecret = connInput.Im("oauthclientsecret");
      int verbosity;

      // Setup OAuth Token Configs.
      if (!StringSplitter.bg(connClientSecret)) {
        // The connection field wins. aVar.OW("oauthclientsecret") is consulted only when
        // StringSplitter.bg is true for the connection field, and the client id below follows the
        // same order.
        oUcon.RR("client_secret", connClientSecret);
        has_input_set = true;
      } else if (!StringSplitter.bg(aVar.OW("oauthclientsecret"))) {
        oUcon.RR("client_secret", aVar.OW("oauthclientsecret"));
        has_input_set = true;
      }
      if (!StringSplitter.bg(connClientId)) {
        oUcon.RR("client_id", connClientId);
        has_input_set = true;
      } else if (!StringSplitter.bg(aVar.OW("oauthclientid"))) {
        oUcon.RR("client_id", aVar.OW("oauthclientid"));
        has_input_set = true;
      }
      // The browser command has no fallback source and does not touch has_input_set.
      if (!StringSplitter.bg(connInput.Im("OAuthLaunchBrowserCmd"))) {
        oUcon.RR("launch_browser_cmd", connInput.Im("OAuthLaunchBrowserCmd"));
      }

      // Check CompanyName
      if (!StringSplitter.bg(connCompanyName)) {
        oUcon.RR("company_name", connCompanyName);
      } else {
        // Control stops here when there is no company name, because the endpoint cannot be formed.
        // The client keys above have already been given to oUcon.RR by then.
        throw new ActivityException("Connection", "A company name is required to connect to FreshBooks.");
      }

      // Setup URI
      oUcon.RR("uri", "https://" + oUcon.Im("company_name") + ".freshbooks.com/api/2.1/xml-in");

      bool expiresInPast = StringSplitter.Y(connInput.Im("_persist_expires"), false);

      // In the OAuth branch the persisted pair takes precedence. The entered pair is used only
      // when the persisted one is incomplete, and it is then also handed to connInput.RR under the
      // same "_persist_" keys that the first test reads. If neither pair is complete, no token key
      // is set and no error is raised.
      if (has_input_set)
      {
        // We are using the builtin oauth mechanism, so add keys to connection string to utilize the FreshBooks auth algorithm.
        oUcon.RR("version", "1.0");
        oUcon.RR("sign_method", "PLAINTEXT");
        // Both halves must pass the StringSplitter.bg test, so a persisted token without its
        // secret falls through to the entered pair.
        if (!StringSplitter.bg(connInput.Im("_persist_oauthaccesstoken")) && !StringSplitter.bg(connInput.Im("_persist_oauthaccesstokensecret")))
        {
          oUcon.RR("token", connInput.Im("_persist_oauthaccesstoken"));
          oUcon.RR("token_secret", connInput.Im("_persist_oauthaccesstokensecret"));
        }
        else if (!StringSplitter.bg(connAccessToken) && !StringSplitter.bg(connAccessTokenSecret))
        {
          oUcon.RR("token", connAccessToken);
          oUcon.RR("token_secret", connAccessTokenSecret);
          connInput.RR("_persist_oauthaccesstoken", connAccessToken);
          connInput.RR("_persist_oauthaccesstokensecret", connAccessTokenSecret);
        }
      } else {
        // Without any OAuth client value, the "token" field is the only accepted credential, and
        // it is passed under the key "user" rather than "token".
        if (!StringSplitter.bg(connInput.Im("token")))
        {
          oUcon.RR("user", connInput.Im("token"));
        }
        else
        {
          throw new ActivityException("Connection", "If not using OAuth, an authentication token must be specified.");
        }
      }

      // Setup remainder of configuration parameters
      if (!StringSplitter.bg(connInput.Im("location")))
      {
        // An explicit "location" beats "_defaultlocation". The fallback is passed on as it is,
        // without a StringSplitter.bg test of its own.
        oUcon.RR("schemafilelocation", connInput.Im("location"));
      }
      else
      {
        // default
        oUcon.RR("schemafilelocation", connInput.Im("_defaultlocation"));
      }

      // Verbosity defaults to 1 and is replaced by StringSplitter.bu's result only when a
      // "verbosity" field is present.
      verbosity = 1;
      if (!StringSplitter.bg(connInput.Im("verbosity")))
      {
        verbosity = StringSplitter.bu(connInput.Im("verbosity"));
      }
      // The number is passed as text, e.g. 3 becomes "3".
      oUcon.RR("Verbosity", "" + verbosity);

      // The log file needs a verbosity above 1, so with the default of 1 a given "logfile" is
      // ignored, while "logfile" plus verbosity 2 passes it on.
      if (!StringSplitter.bg(connInput.Im("logfile")) && verbosity > 1)
      {
        oUcon.RR("Logfile", connInput.Im("logfile"));
      }

      if (!StringSplitter.bg(connInput.Im("cachefile")))
      {
        oUcon.RR("__httptestfile", connInput.Im("cachefile"));
      }

      // Each optional setting from here on is skipped entirely when StringSplitter.bg is true for
      // it, so no key is set at all rather than an empty one.
      if (!StringSplitter.bg(connInput.Im("SSLCert")))
      {
        oUcon.RR("SSLCert", connInput.Im("SSLCert"));
      }

      if (!StringSplitter.bg(connInput.Im("FirewallServer")))
      {
        oUcon.RR("firewall_server", connInput.Im("FirewallServer"));
      }

      if (!StringSplitter.bg(connInput.Im("FirewallType")))
      {
        // The firewall type, proxy auto-detect and proxy auth scheme are upper-cased with ToUpper,
        // e.g. "basic" becomes "BASIC". The other firewall and proxy fields are passed unchanged.
        oUcon.RR("firewall_type", connInput.Im("FirewallType").ToUpper());
      }

      if (!StringSplitter.bg(connInput.Im("FirewallUser")))
      {
        oUcon.RR("firewall_user", connInput.Im("FirewallUser"));
      }

      if (!StringSplitter.bg(connInput.Im("FirewallPassword")))
      {
        oUcon.RR("firewall_password", connInput.Im("FirewallPassword"));
      }

      if (!StringSplitter.bg(connInput.Im("FirewallPort")))
      {
        oUcon.RR("firewall_port", connInput.Im("FirewallPort"));
      }

      if (!StringSplitter.bg(connInput.Im("ProxyAutoDetect")))
      {
        oUcon.RR("proxy_auto", connInput.Im("ProxyAutoDetect").ToUpper());
      }

      if (!StringSplitter.bg(connInput.Im("ProxyAuthScheme")))
      {
        oUcon.RR("proxy_authscheme", connInput.Im("ProxyAuthScheme").ToUpper());
      }

      if (!StringSplitter.bg(connInput.Im("ProxySSLType")))
      {
        oUcon.RR("proxy_ssltype", connInput.Im("ProxySSLType"));
      }

      if (!StringSplitter.bg(connInput.Im("ProxyServer")))
      {
        oUcon.RR("proxy_server", connInput.Im("ProxyServer"));
      }

      if (!StringSplitter.bg(connInput.Im("ProxyUser")))
      {
        oUcon.RR("proxy_user", connInput.Im("ProxyUser"));
      }

      if (!StringSplitter.bg(connInput.Im("ProxyPassword")))
      {
        oUcon.RR("proxy_password", connInput.Im("ProxyPassword"));
      }

      if (!StringSplitter.bg(connInput.Im("ProxyPort")))
      {
        oUcon.RR("proxy_port", connInput.Im("ProxyPort"));
      }

      if (!StringSplitter.bg(connInput.Im("Timeout")))
      {
        oUcon.RR("timeout", connInput.Im("Timeout"));
      }
      
      if (!StringSplitter.bg(connInput.Im("UseManagedSecurityAPI")))
      {
        oUcon.RR("usemanagedsecurityapi", connInput.Im("UseManagedSecurityAPI"));
      }
    }
  }
}
