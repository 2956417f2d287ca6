/*
 * Turns stored connection properties into settings on an S3RequestBuilder, maps the AccessPolicy
 * text to a numeric ACL choice, and writes optional debug log entries. ApplyConnectionSettings is
 * the editor-based entry into ApplySettings, which works in a fixed order: keys and user agent,
 * upload limit, firewall, proxy, then virtual hosting, TLS, FIPS, endpoint and redirect options.
 * The logging helpers read Logfile, hidingrequest and hidingresponse from the editor and swallow
 * CdcException, so logging errors of that type do not fail the operation.
 */
using System;

namespace QueryEngine {
  internal class ConnectionHelper {
    // Apply the connection settings to the S3 request
    public static void ApplyConnectionSettings(IDocumentEditor mliProps, S3RequestBuilder sqlsvrS3Connection) {
      ApplySettings(mliProps.Na(), sqlsvrS3Connection);
    }

    public static void ApplySettings(IDocumentNode props, S3RequestBuilder connection) {
      // Tested against null rather than emptiness, so an empty securitytoken still adds a
      // SessionToken= entry.
      if (props.Gq("securitytoken") != null)
        connection.NF("SessionToken=" + props.Gq("securitytoken"));

      connection.NV(props.Gq("secretkey"));

      connection.H(props.Gq("accesskey"));
      
      connection.NF("UserAgent=EvdeFen Data Provider Engine - www.provider-engine.example - Accepts: gzip");

      var simpleUploadLimit = props.Gq("SimpleUploadLimit");
      if (!StringUtil.wF(simpleUploadLimit))
        connection.NF("SimpleUploadLimit=" + simpleUploadLimit);
      
      //firewall settings **
      var firewallServer = props.Gq("firewall_server");
      if (!StringUtil.wF(firewallServer)) {
        connection.R();
        // Lower-casing makes the match case-insensitive, so "SOCKS5" selects 3 and an unrecognised
        // type selects 0.
        var firewallType = props.Gq("firewall_type").ToLower();
        if (firewallType.Equals("tunnel")) {
          connection.I(1);
        } else if (firewallType.Equals("socks4")) {
          connection.I(2);
        } else if (firewallType.Equals("socks5")) {
          connection.I(3);
        } else {
          connection.I(0);
        }

        if (connection.T() != 0) {
          if (!StringUtil.wF(firewallServer))
            connection.M(firewallServer);
          var firewallPort = props.Gq("firewall_port");
          if (!StringUtil.wF(firewallPort))
            connection.O(ConvertUtil.F(firewallPort));
          var firewallUser = props.Gq("firewall_user");
          if (!StringUtil.wF(firewallUser))
            connection.Q(firewallUser);
          var firewallPassword = props.Gq("firewall_password");
          if (!StringUtil.wF(firewallPassword))
            connection.V(firewallPassword);
        }
      }
      //firewall settings **

      //proxy settings **
      var proxyServer = props.Gq("proxy_server");
      // Proxy port, user, exceptions, password and authorization are read only when proxy_server
      // is set; without it none of them are applied.
      if (!StringUtil.wF(proxyServer)) {
        connection.j();
        connection.Nl(proxyServer);
        var proxyPort = props.Gq("proxy_port");
        if (!StringUtil.wF(proxyPort))
          connection.NX(ConvertUtil.F(proxyPort));
        var proxyUser = props.Gq("proxy_user");
        if (!StringUtil.wF(proxyUser))
          connection.NM(proxyUser);
        var proxyExceptions = props.Gq("proxy_exceptions");
        if (!StringUtil.wF(proxyExceptions))
          connection.NF("ProxyExceptionsList=" + proxyExceptions);
        var proxyPassword = props.Gq("proxy_password");
        if (!StringUtil.wF(proxyPassword))
          connection.NW(proxyPassword);
        var proxyAuth = props.Gq("proxy_auth");
        if (!StringUtil.wF(proxyAuth))
          connection.NF("ProxyAuthorization=" + proxyAuth);
      }
      //proxy settings **

      // other custom settings
      bool virtualhosting = StringUtil.Ax(props.Gq("usevirtualhosting"), true);
      connection.ND(virtualhosting);

      var sslType = props.Gq("proxy_ssltype");
      if (StringUtil.wF(sslType)) {
        connection.NI(3);
      }

      var sslServerCert = props.Gq("sslcert");
      // sslcert takes precedence; sslservercert is consulted only when sslcert is empty.
      if (StringUtil.wF(sslServerCert)) {
        sslServerCert = props.Gq("sslservercert");
      }

      if (!StringUtil.wF(sslServerCert)) {
        // "*" accepts any server certificate; other values go to Na or, after StringUtil.jb, to NQ
        // depending on StringUtil.Q.
        if (sslServerCert.Equals("*")) {
          connection.NF("AcceptAnyServerCert=true");
        } else if (StringUtil.Q(sslServerCert)) {
          connection.Na(sslServerCert);
        } else {
          connection.NQ(StringUtil.jb(sslServerCert));
        }
      }

      // use fips compliant http client implementation
      bool useFipsComplianceAPI = StringUtil.Ax(props.Gq("forcefipscompliance"), false);
      if (useFipsComplianceAPI) {
        connection.NF("UseFipsCompliantAPI=true");
      }

      // Setting for localhost
      var localhost = props.Gq("localhost");
      if(!StringUtil.wF(localhost))
        connection.U(localhost);

      // enable/disable the use of service endpoint provider
      int serviceProvider = StringUtil.Aq(props.Gq("ServiceProvider"), 0);
      // 0 skips Nb entirely; 255 is passed to Nb like any other value and additionally sends url
      // as a Url= override below.
      if (serviceProvider != 0) {
        connection.Nb(serviceProvider);
      }

      string region = props.Gq("Region");
      if (!StringUtil.wF(region)) {
          connection.NP(region);
      }

      // override the default endpoint for the specified service provider
      string uri = props.Gq("url");
      // Only provider 255 sends url as the endpoint; for other providers url matters only to the
      // NJ check below.
      if(serviceProvider == 255) {
        connection.NF("Url=" + uri);
      }

      if (StringUtil.Y(uri, "", true)) {
        connection.NJ(false);
      }

      bool UseHTTPKeepAlive = StringUtil.Ax(props.Gq("UseHTTPKeepAlive"), false);
      if(UseHTTPKeepAlive) {
        // enable "connection pooling" aka HTTP/1.1 Keep-Alive (persistent connections)
        connection.NF("KeepAlive=True");
      }

      int FollowRedirects = StringUtil.Aq(props.Gq("FollowRedirects"), 0);
      // Always applied, with 0 as the fallback when FollowRedirects is missing.
      connection.F(FollowRedirects);
    }

    // ACLS
    public static void ApplyAccessPolicy(IDocumentEditor connector, S3RequestBuilder connection) {
      // Access Policy
      string policy = StringUtil.AS(connector.vN("AccessPolicy"), "");
      policy = policy.ToLower();
      // Matching is case-insensitive, so "PublicRead" selects 1; an empty, missing or unrecognised
      // policy falls through to 4.
      if (policy.Equals("private"))
        connection.T(0);
      else if (policy.Equals("publicread"))
        connection.T(1);
      else if (policy.Equals("publicreadwrite"))
        connection.T(2);
      else if (policy.Equals("authenticatedread"))
        connection.T(3);
      else
        connection.T(4);
    }

    // LOGGING
    // Call this function to log a binary payload.
    public static void LogBytes(IDocumentEditor classBase, int category, int eventType, string message, byte[] payload) {
      try {
        // Logfile is checked before StringUtil.jU converts the payload, so nothing is converted
        // while logging is off; LogMessage then applies the hiding flags.
        if (!StringUtil.wF(classBase.vN("Logfile")))
          LogMessage(classBase, category, eventType, message, StringUtil.jU(payload));
      } catch (CdcException) { /*Don't fail because of logging.*/ }
    }
    // Call this function to log a text message
    public static void LogMessage(IDocumentEditor classBase, int category, int eventType, string message, string payload) {
      string payloadFilePath;
      try {
        payloadFilePath = classBase.vN("Logfile");
        var hidingResponse = StringUtil.Ax(classBase.vN("hidingresponse"), false);
        var hidingRequest = StringUtil.Ax(classBase.vN("hidingrequest"), false);

        // Category 0 is the request side and 1 the response side, matching BucketCreator's labels.
        // hidingrequest drops 0 and hidingresponse drops 1, while other categories such as -1 are
        // unaffected by either flag.
        if (StringUtil.wF(payloadFilePath) || ((category == 0 && hidingRequest) || (category == 1 && hidingResponse)))
          return;

        Grl miLog = Grl.B(payloadFilePath);
        // A null from Grl.B skips the entry without raising an error.
        if (miLog != null) miLog.C(eventType, "[" + message + "]: " + payload);
      } catch (CdcException) { /*Don't fail because of logging.*/ }
    }
  }
}
