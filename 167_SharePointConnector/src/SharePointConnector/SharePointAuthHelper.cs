/*
 * Prepares SharePoint connection requests. ConfigureConnection is the static entry used by the
 * schema loaders. It derives an edition name from the connection with spaces removed. For the
 * on-premise edition it hands off to SharePointConnectionBuilder.ApplyConnectionSettings;
 * otherwise it configures either federated SSO cookie headers or OAuth-style entries with scope
 * defaults. As a request builder it also marks sensitive URL parameters and response attributes
 * and qualifies OAuth scopes with the site URL. The other static members supply error message
 * paths, a navigation property name test, column-type-to-kind mapping and slash trimming.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Linq;
namespace SharePointConnector {
#pragma warning disable 1591
    internal class SharePointAuthHelper : RequestBuilderBase {
        /// <summary>
        /// authUrlMode selects the scope suffix in ApplyScopes. "AuthURL", the default, and
        /// "AccessToken" append offline_access; "AdminAuthURL" writes nothing further. Any other
        /// mode gets the qualified scopes alone.
        /// </summary>
        protected internal string authUrlMode = "AuthURL";
        public SharePointAuthHelper() { }
        public SharePointAuthHelper(string authURLParam) {
          this.authUrlMode = authURLParam;
        }

        /// <summary>
        /// The base builder runs first. ApplyScopes runs last because it reads the request's scope
        /// entry.
        /// </summary>
        public override PropertyBag BuildRequest(IRequestContext context) {
            PropertyBag request = base.BuildRequest(context);
            request.bl("useEvdeFenCallback","true");
            this.AddSensitiveUrlParams(request,"client_secret,code,refresh_token");
            this.SetSensitiveAttributes(request,"access_token,refresh_token");
            request.bl("oauthendpointversion", "2.0");
            ApplyScopes(request, context);
            return request;
        }

        public void ApplyScopes(PropertyBag request, IRequestContext context) {
          // The connection is taken from the context under "connection" and cast to IDataContext.
          // Its URL, passed through LL, prefixes every scope.
          IDataContext connection = (IDataContext)context.Yl("connection");

          // scope needs to be qualified at the URL.
          string fullURL = ODataHelper.LL(connection.wR("URL"), true);

          TextBuffer scope = new TextBuffer();
          if(!ODataHelper.hY(request.vR("scope"))) {
            // Each part Po returns from the space-separated scope gets the site URL and a slash in
            // front, and parts are joined with single spaces. For example, URL "<site>" and scope
            // "AllSites.Read Sites.Search" give "<site>/AllSites.Read <site>/Sites.Search".
            string[] parts = ODataHelper.Po(request.vR("scope"), true, ' ');
            for(int i = 0; i < parts.Length; i++) {
              scope.vc(fullURL).vc("/").vc(parts[i]);
              if(i != parts.Length -1) {
                scope.vc(" ");
              }
            }
          }
          else  {
            request.bl("scope", fullURL + "/AllSites.Manage");
          }
          if(ODataHelper.Ko(authUrlMode, "AuthURL") || ODataHelper.Ko(authUrlMode, "AccessToken")) {
            request.bl("scope", scope + " offline_access");
          }
          else if(!ODataHelper.Ko(authUrlMode, "AdminAuthURL")) {
            request.bl("scope", scope.ToString());
          }
        }

        public void SetSensitiveAttributes(PropertyBag request, string attributes) {
          // set the sensitive headers.
          request.bl("encodingsensitiveattributes","true");
          request.bl("sensitiveresponseattributes", attributes);
        }
        /// <summary>
        /// Appends to the existing sensitiveurlparams with a comma separator, so earlier entries
        /// are kept. For example, existing "a" plus "b,c" gives "a,b,c"; a zero-length existing
        /// value gets no leading comma.
        /// </summary>
        public void AddSensitiveUrlParams(PropertyBag request, string parameters) {
          // set the sensitive headers.
          string val = request.vR("sensitiveurlparams");
          request.bl("encodingsensitivepostdata","true");
          val += (val.Length == 0 ? "" : ",") + parameters;
          request.bl("sensitiveurlparams", val);
        }

        public override string GetClientId() {
                    string val = "YOUR_CLIENT_ID";
                    return val;
        }
        public override string GetClientSecret() {
                    string val = "YOUR_CLIENT_SECRET";
                    return val;
        }

        /// <summary>
        /// The url entry must be on the request before this call. Otherwise error 500 "The URL is
        /// required" is thrown before the request is touched.
        /// </summary>
        public static void ConfigureConnection(IDataContext connection, IRequestContext context, PropertyBag request) {
          if(ODataHelper.hY(request.vR("url")))
          {
            throw ErrorFactory.x("500", "The URL is required");
          }
          // Spaces are removed, so "Sharepoint OnPremise" compares as "SharepointOnPremise".
          string val = connection.wR("sharepointedition").Replace(" ","");
          request.bl("edition", val);

          // The on-premise path hands a ClientConnection cast of the connection to
          // SharePointConnectionBuilder, so the connection object must be of that type.
          if(ODataHelper.Ko(val, "SharepointOnPremise")) {
            request.bl("UseSPOnlineAuth","true");
            SharePointConnectionBuilder.ApplyConnectionSettings(context, request, (ClientConnection)connection);
          }
          else {
            ConfigureAuthentication(connection, context, request);
          }
        }

        static void ConfigureAuthentication(IDataContext connection, IRequestContext context, PropertyBag request) {
          // Federated SSO reuses a cookie cached on the connection under _ssoCookie. Only when the
          // hY check finds none are the SSO settings given to ConnectionCookieSetter. Its cookie
          // value is then handed back to the connection through Tz, so later calls take the else
          // branch.
          if(SharePointConnectionBuilder.UsesFederatedSso(connection)) {
            request.bl("UseSPOnlineAuth","true");
            request.bl("UseSSO", "true");
            if(ODataHelper.hY(connection.wR("_ssoCookie")))
            {
              if(!ODataHelper.hY(connection.wR("SSODomain")))
                request.bl("SSODomain", connection.wR("SSODomain"));
              request.bl("siteurl", request.vR("url"));
              request.bl("SSOLoginUrl", connection.wR("SSOLoginUrl"));
              request.bl("SSOProperties", connection.wR("SSOProperties"));
              ConnectionCookieSetter handler = new ConnectionCookieSetter();
              handler.ApplyConnectionCookie(context, request);
              request.bl("header:name", "Cookie");
              request.bl("header:value", handler.cookieValue);
              try {
                connection.Tz("_ssoCookie", handler.cookieValue);
              }
              catch(System.Exception ex) {
                // A failure while caching the cookie is rethrown as FeedState with code 500 and a
                // message built from the exception.
                throw new FeedState("500", ODataHelper.YQ(ex));
              }
            }
            else {
              request.bl("header:name", "Cookie");
              request.bl("header:value", connection.wR("_ssoCookie"));
            }
          }
          else {
            string authScheme = request.vR("");
            bool isServicePrincipal = ODataHelper.Ko(authScheme, "OAuthJWT") || ODataHelper.Ko(authScheme, "AzureServicePrincipalCert");
            bool isAzureAD = ODataHelper.Ko(authScheme, "AzureServicePrincipal");
            // Only OAuth, AzureAD, AzurePassword, AzureMSI, SharePointOAuth, OAuthJWT,
            // AzureServicePrincipalCert and AzureServicePrincipal get past this check. Any other
            // value raises FeedState 300.
            if(!(ODataHelper.Kd(new string[] { "OAuth", "AzureAD", "AzurePassword", "AzureMSI", "SharePointOAuth" }, authScheme) || isServicePrincipal || isAzureAD))
              throw new FeedState("300", "Please specify a valid AuthScheme when connecting to Sharepoint Online using the REST schema.");

            string oauthGrantType = connection.wR("oauthgranttype");
            string scope = connection.wR("scope");

            // A scope already on the request is left as is. Otherwise the connection's scope is
            // used unless it fails the hY check or matches NONE. In that case service principals,
            // AzureServicePrincipal and the CLIENT grant type get ".default", and everything else
            // gets "AllSites.Manage".
            if(ODataHelper.hY(request.vR("scope"))) {
              if(!(ODataHelper.hY(scope) || ODataHelper.Ko(scope, "NONE") || !ODataHelper.hY(request.vR("scope")))) {
                request.bl("scope", connection.wR("scope"));
              }
              else if(isServicePrincipal || isAzureAD || ODataHelper.Ko(oauthGrantType, "CLIENT")) {
                request.bl("scope", ".default");
              }
              else {
                request.bl("scope", "AllSites.Manage");
              }
            }

            request.bl("state", ODataHelper.KI(request.vR("state"), connection.wR("state")));
            request.bl(AuthFieldNames.d, ODataHelper.KI(connection.wR(AuthFieldNames.d), connection.wR(AuthFieldNames.U)));
            // authscheme is overwritten with NONE only after the scheme check above, so that check
            // must come first.
            request.bl("authscheme", "NONE");
            request.bl("version", "2.0");
            // Only the OAuthJWT and AzureServicePrincipalCert schemes carry the JWT issued-at,
            // expiration and not-before settings from the connection.
            if(isServicePrincipal) {
              request.bl("OAuthJWTIssuedAt", connection.wR("OAuthJWTIssuedAt"));
              request.bl("OAuthJWTExpiration", connection.wR("OAuthJWTExpiration"));
              request.bl("OAuthJWTNotBeforeTime", connection.wR("OAuthJWTNotBeforeTime"));
            }
          }
        }
        /// <summary>
        /// Each call builds a new table whose errormessagepath entry lists two JSON error paths,
        /// error_description first.
        /// </summary>
        public static MessageTable<string, string[]> CreateErrorPaths() {
          MessageTable<string, string[]> pages = new MessageTable<string, string[]>();
          // check for an error from the service.
          pages.S("errormessagepath", errorMessagePaths);
          return pages;
        }

        static string[] errorMessagePaths = new string[] {"/json/error_description", "/json/error/message/value"};

        /// <summary>
        /// Tests the type against eight fixed navigation property names through PE, rebuilding the
        /// array on every call.
        /// </summary>
        public static bool IsNavigationProperty(string type) {
            string[] types = new string[] {
                "Attachments",
                "RoleAssignments",
                "RoleAssignmentMember",
                "RoleDefinitionBindings",
                "Subsites",
                "Users",
                "Comments",
                "ListItems"};

          bool found = ODataHelper.PE(types, type, true);

          return found;
        }
        /// <summary>
        /// Maps a column type name to a field kind code by trying each branch in order. Several
        /// aliases share a code: int and integer give 1; string, varchar and text give 2; decimal,
        /// double, float and number give 9; User and person give 20. Any unknown name raises
        /// FeedState 500 listing the accepted names. For example, "Geolocation" gives "31", which
        /// ProcessField and IsReadOnlyField single out.
        /// </summary>
        public static string MapColumnType(string columnType) {
            // ColumnType
            // Numbers
            string kind;

            if(ODataHelper.Ko("int", columnType) || ODataHelper.Ko("integer", columnType)) {
              kind =  "1";
            }
            else if(ODataHelper.Ko("string", columnType) || ODataHelper.Ko("varchar", columnType) || ODataHelper.Ko("text", columnType)) {
              kind = "2";
            }
            else if(ODataHelper.Ko("Note", columnType)) {
              kind = "3";
            }
            else if(ODataHelper.Ko("datetime", columnType)) {
              kind = "4";
            }
            else if(ODataHelper.Ko("Counter", columnType)) {
              kind = "5";
            }
            else if(ODataHelper.Ko("Choice", columnType)) {
              kind = "6";
            }
            else if(ODataHelper.Ko("Lookup", columnType)) {
              kind = "7";
            }
            else if(ODataHelper.Ko("Boolean", columnType)) {
              kind =  "8";
            }
            else if(ODataHelper.Ko("decimal", columnType) || ODataHelper.Ko("double", columnType) || ODataHelper.Ko("float", columnType) || ODataHelper.Ko("number", columnType)) {
              kind = "9";
            }
            else if(ODataHelper.Ko("Currency", columnType)) {
              kind =  "10";
            }
            else if(ODataHelper.Ko("url", columnType)) {
              kind = "11";
            }
            else if(ODataHelper.Ko("Guid", columnType)) {
              kind =  "14";
            }
            else if(ODataHelper.Ko("MultiChoice", columnType)) {
              kind =  "15";
            }
            else if(ODataHelper.Ko("User", columnType) || ODataHelper.Ko("person", columnType)) {
              kind =  "20";
            }
            else if(ODataHelper.Ko("ModStat", columnType)) {
              kind =  "23";
            }
            else if(ODataHelper.Ko("PageSeparator", columnType)) {
              kind =  "26";
            }
            else if(ODataHelper.Ko("WorkflowEventType", columnType)) {
              kind = "30";
            }
            else if(ODataHelper.Ko("Geolocation", columnType)) {
              kind =  "31";
            }
            else {
              throw new FeedState("500", "Invalid value for attribute ColumnType. The allowed values are: Integer, Text, Note, DateTime, Counter, Choice, Lookup, Boolean, Number, Currency, URL, Guid, MultiChoice, User, ModStat, PageSeparator, WorkflowEventType, Geolocation.");
            }

            return kind;
          }

        /// <summary>
        /// When the PP check on "/" passes, startIndex becomes 1; when the PS check passes,
        /// endIndex drops by one. Both indices go to StringUtil.H. For example, "/a/b/" has length
        /// 5, so with both checks passing H gets 1 and 4. Input passing the hY check yields "".
        /// </summary>
        public static string TrimSlashes(string path) {
          int startIndex, endIndex;
          string parent;
          if(ODataHelper.hY(path))
          {
            parent = "";
          }
          else {
            startIndex = 0;
            if(ODataHelper.PP(path, "/", true)) {
              startIndex++;
            }
            endIndex = path.Length;
            if(ODataHelper.PS(path, "/", true)) {
              endIndex--;
            }
            parent = StringUtil.H(path, startIndex, endIndex);
          }
          return parent;
        }
    }
}
