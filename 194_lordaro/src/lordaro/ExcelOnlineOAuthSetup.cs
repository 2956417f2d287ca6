/*
 * Prepares OAuth settings for an Excel Online connection. It copies selected connection properties
 * into the settings and sets v2.0 authorize and token endpoints on the common tenant for the
 * connection's Azure environment. Configure also stores the API base URL in the static BaseUrl,
 * which every caller shares, so the most recent call's environment is the one kept.
 */
using System;
using EvdeFen.ADO;
using Visonet.ODataProvider;
using lordaro.Visonet;
namespace lordaro {
  internal class ExcelOnlineOAuthSetup {
    public static string BaseUrl;
    private ExcelOnlineOAuthSetup() {
    }
    public static void Configure(VAz context, VId settings) {
      JS connection = (JS)context.cV("connection");
      Jf.U(settings, (RA)connection);
      if (!dN.Me(settings.of("IsEvdeFenApp"), false))
        settings.JT("UseEvdeFenCallback", "true");
      VQe.U(connection, settings, "OAUTH_CLIENT_ID_PLACEHOLDER", "OAUTH_CLIENT_SECRET_PLACEHOLDER", "http://localhost:33333");
      CopyProperty("PageSize", settings, connection);
      CopyProperty("UseSimpleNames", settings, connection);
      CopyProperty("Header", settings, connection);
      CopyProperty("TypeDetectionScheme", settings, connection);
      CopyProperty("ValueRenderOption", settings, connection);
      CopyProperty("ValueInputOption", settings, connection);
      CopyProperty("DefineTables", settings, connection);
      CopyProperty("AllowFormula", settings, connection);
      CopyProperty("Drive", settings, connection);
      CopyProperty("user", settings, connection);
      CopyProperty("Workbook", settings, connection);
      CopyProperty("IgnoreWorksheetsErrors", settings, connection);
      CopyProperty("SharepointAccessToken", settings, connection);
      CopyProperty("state", settings, connection);
      // RowScanDepth is the only property copied with a fallback, "50".
      CopyPropertyOrDefault("RowScanDepth", settings, connection, "50");
      // The environment is upper-cased here before it reaches VmT.
      string environment = dN.Mc(connection.BB("AzureEnvironment"), "GLOBAL").ToUpper();
      settings.JT("authorize_url", VmT.h(environment, "common", 2));
      settings.JT("access_token_url", VmT.p(environment, "common", 2));
      settings.JT("version", "2.0");
      if (!dN.mo(connection.BB(""))) {
        settings.JT("authscheme", connection.BB(""));
        // The resource is always built for GLOBAL, while BaseUrl below uses the connection's
        // environment.
        settings.JT("resource", VmT.N("GLOBAL"));
      }
      ExcelOnlineOAuthSetup.BaseUrl = VmT.N(environment) + "v1.0/";
      settings.JT("BaseUrl", ExcelOnlineOAuthSetup.BaseUrl);
      string sharepointUrl = connection.BB("SharepointURL");
      if (!dN.mo(sharepointUrl)) {
        // A trailing slash is added when it is missing, so later paths can be appended directly.
        if (!dN.Lu(sharepointUrl, "/", true))
          sharepointUrl += "/";
        settings.JT("SharepointURL", sharepointUrl);
      }
    }
    private static void CopyProperty(string name, VId settings, JS connection) {
      CopyPropertyOrDefault(name, settings, connection, null);
    }
    private static void CopyPropertyOrDefault(string name, VId settings, JS connection, string defaultValue) {
      // When the value fails the check, the setting is not written, so any existing value stays in
      // place.
      string value = dN.Mc(connection.BB(name), defaultValue);
      if (!dN.mo(value)) {
        settings.JT(name, value);
      }
    }
  }
}
