/*
 * Holds an HTTP settings record of server, authentication scheme, user, password and domain, plus
 * the autoDetect and enabled flags, all set through its constructors.
 */
using System.Security;
using System.Xml.Serialization;

namespace QueryEngine {
  internal class HttpOptions {
    private string password;
    private string user;
    private string server;
    private string domain;
    private bool autoDetect;
    private string authScheme;
    private bool enabled;


    /// <summary>
    /// Defaults every string to empty, with autoDetect false and enabled true.
    /// </summary>
    public HttpOptions(): this("", "", "", "", "", false, true) {
    }

    
    public HttpOptions(string serverValue, string authSchemeValue, string userValue, string passwordValue, string domainValue, bool autoDetectValue, bool enabledValue) {
      server = serverValue;
      authScheme = authSchemeValue;
      user = userValue;
      password = passwordValue;
      domain = domainValue;
      autoDetect = autoDetectValue;
      enabled = enabledValue;
    }
  }
}
