/*
 * Builds OAuth settings for Azure AD and ADFS sign-in on top of OAuthSettingsBase. The constructor
 * fills the URL tables for the chosen environment and keeps either a resource or a scope,
 * depending on endpoint version. ReadConnectionSettings then resolves the resource, tenant and
 * ADFS server and recomputes the endpoint URLs before the base reads explicit URL overrides.
 * WriteRequestParams writes the resource or scope, the client-credential adjustments and the final
 * grant type into the request properties. The URL tables are static, so every instance reads the
 * tables written by the most recent constructor.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CosmosDb.Metadata {
  internal class AzureAdOAuthSettings : OAuthSettingsBase {
    
/// <summary>
/// Read from the oauthendpointversion property; "2.0" selects the v2 URL slot and the scope-based
/// request path.
/// </summary>
private string endpointVersion;
/// <summary>
/// Captured from the connection in ReadConnectionSettings and compared with azureServicePrincipal
/// in WriteRequestParams.
/// </summary>
private string authScheme;
public string AdfsServer = null;
public string Resource = null;
/// <summary>
/// Fills the placeholder of the non-ADFS URL templates; the "common" default is rejected later for
/// the client grant.
/// </summary>
public string Tenant = "common";
public string Scope2 = null;
/// <summary>
/// UpdateEndpoints indexes these tables with slot 0 for v1, slot 1 for v2 and slot 2 for ADFS,
/// where the placeholder takes the server instead of the tenant. AdminConsentUrls has only slots 0
/// and 1.
/// </summary>
public static string[] AuthorizeUrls;
public static string[] TokenUrls;
public static string[] RefreshUrls;
public static string[] AdminConsentUrls;
public static string AdfsServerKey;
public static string ApiVersionKey;
public static string IncludeNavigationPropertiesKey;
public static string OrganizationUrlKey;
public static string AzureTenantKey;
public static string TenantKey;
public static string DefaultRedirectUrl;
private bool adminConsent = false;
/// <summary>
/// Static defaults for the URL tables and the connection key names; each instance constructor later
/// replaces the four tables.
/// </summary>
static AzureAdOAuthSettings() {
AuthorizeUrls = new string[]{"https://login.microsoftonline.com/{0}/oauth2/authorize","https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize","{0}/adfs/oauth2/authorize"};
TokenUrls = new string[]{"https://login.microsoftonline.com/{0}/oauth2/token","https://login.microsoftonline.com/{0}/oauth2/v2.0/token","{0}/adfs/oauth2/token"};
RefreshUrls = new string[]{"https://login.microsoftonline.com/{0}/oauth2/token","https://login.microsoftonline.com/{0}/oauth2/v2.0/token","{0}/adfs/oauth2/token"};
AdminConsentUrls = new string[]{"https://login.microsoftonline.com/{0}/adminconsent","https://login.microsoftonline.com/{0}/v2.0/adminconsent"};
AdfsServerKey = "ADFSServer";
ApiVersionKey = "ApiVersion";
IncludeNavigationPropertiesKey = "IncludeNavigationProperties";
OrganizationUrlKey = "OrganizationUrl";
AzureTenantKey = "AzureTenant";
TenantKey = "Tenant";
DefaultRedirectUrl = "http://localhost:33333";
}
public AzureAdOAuthSettings(string resource, ConnectionProperties props) : base() {
endpointVersion = props.rw("oauthendpointversion");
OAuthVersion = "2.0";
string environment = ConnectionStringUtil.ji(props.rw("AzureEnvironment"),"GLOBAL");
// These assignments replace the static tables, so they change the URLs seen by every instance, not
// only this one. Slots 0 and 1 come from UrlTemplates with the environment and the numbers 1 and
// 2; slot 2 keeps the ADFS template.
AuthorizeUrls = new string[]{UrlTemplates.W(environment,"{0}",1),UrlTemplates.W(environment,"{0}",2),"{0}/adfs/oauth2/authorize"};
TokenUrls = new string[]{UrlTemplates.u(environment,"{0}",1),UrlTemplates.u(environment,"{0}",2),"{0}/adfs/oauth2/token"};
RefreshUrls = new string[]{UrlTemplates.u(environment,"{0}",1),UrlTemplates.u(environment,"{0}",2),"{0}/adfs/oauth2/token"};
AdminConsentUrls = new string[]{UrlTemplates.j(environment,"{0}",1),UrlTemplates.j(environment,"{0}",2)};
    // Tenant still holds its "common" default here, so the first URLs use that tenant until
    // ReadConnectionSettings recomputes them.
    this.UpdateEndpoints();
    SetErrorPaths(props);
    // Only one of the two is set here: with endpoint version 2.0 the scope property goes to
    // Scope2, otherwise the resource argument goes to Resource, which WriteRequestParams prefers
    // over any scope.
    bool skip = !ConnectionStringUtil.jA(endpointVersion,"2.0");
    if (!skip) {
      Scope2 = props.rw("scope");
      
    }else {
      Resource = resource;
    }
    
  }
  /// <summary>
  /// Points the error message and error codes at error_description and error_codes in the JSON
  /// response; static, and called from the constructor.
  /// </summary>
  public static void SetErrorPaths(ConnectionProperties props) {
    props.UX("errormessagepath","/json/error_description");
    props.UX("errorcodepath","/json/error_codes");
      
  }
  /// <summary>
  /// Reads connection values in a fixed order: auth scheme, an optional AzureADResource override,
  /// the tenant, the ADFS server, then recomputes the endpoints. The base call runs last, so
  /// explicit OAuthAuthorizationUrl, OAuthAccessTokenUrl and OAuthRefreshTokenURL values replace
  /// the computed URLs.
  /// </summary>
  protected internal override void ReadConnectionSettings(RequestContext context,ConnectionProperties props) {
    ConnectionSettings connection = (ConnectionSettings)context.rN("connection");
    authScheme = connection.dv("");
    bool skip = ConnectionStringUtil.cI(connection.dv("AzureADResource"));
    if (!skip) {
      Resource = connection.dv("AzureADResource");
    }
    // The tenant comes from the first usable source among connection Tenant, property Tenant,
    // connection AzureTenant and property AzureTenant; if none is usable, Tenant keeps its current
    // value.
    skip = ConnectionStringUtil.cI(connection.dv(TenantKey));
    if (!skip) {
      Tenant = connection.dv(TenantKey);
      
    }else {
      skip = ConnectionStringUtil.cI(props.rw(TenantKey));
      if (!skip) {
        Tenant = props.rw(TenantKey);
        
      }else {
        skip = ConnectionStringUtil.cI(connection.dv(AzureTenantKey));
        if (!skip) {
          Tenant = connection.dv(AzureTenantKey);
          
        }else {
          skip = ConnectionStringUtil.cI(props.rw(AzureTenantKey));
          if (!skip) {
            Tenant = props.rw(AzureTenantKey);
          }
          
        
        }
      
      }
      
    }
    // A connection ADFS server makes UpdateEndpoints switch to slot 2 below.
    skip = ConnectionStringUtil.cI(connection.dv(AdfsServerKey));
    if (!skip) {
      this.AdfsServer = ConnectionStringUtil.jE(connection.dv(AdfsServerKey),true);
      
    }
    skip = ConnectionStringUtil.cI(Tenant);
    if (!skip) {
      this.UpdateEndpoints();
      
    }
    base.ReadConnectionSettings(context,props);
    
  }
  /// <summary>
  /// GrantType is filled from the granttype property only when no earlier step has set it.
  /// </summary>
  protected internal override void WriteRequestParams(RequestContext context,ConnectionProperties props) {
    bool skip = base.GrantType != null || ConnectionStringUtil.cI(props.rw("granttype"));
    if (!skip) {
      base.GrantType = props.rw("granttype");
      
    }
    // Resource wins over scope. The scope is written under both oauthparam:scope and param:scope
    // only when no resource is set and the grant type is not PASSWORD.
    skip = ConnectionStringUtil.cI(Resource);
    if (!skip) {
      props.UN("oauthparam:resource",Resource);
      props.UN("param:resource",Resource);
      
    }else {
      skip = ConnectionStringUtil.cI(Scope2)  ||  ConnectionStringUtil.jA(base.GrantType,"PASSWORD");
      if (!skip) {
        props.UN("oauthparam:scope",Scope2);
        props.UN("param:scope",Scope2);
        
      }
      
    }
    // The scheme is read before the base call and falls back to authScheme; the AzureADOpenID
    // scheme then turns oauth_use_jwt off.
    string scheme = ConnectionStringUtil.ji(props.rw(""),authScheme);
    base.WriteRequestParams(context,props);
    skip = !ConnectionStringUtil.jA(scheme,"AzureADOpenID");
    if (!skip) {
      props.UN("oauth_use_jwt","false");
    }      
    props.UN("authscheme","NONE");
    skip = base.GrantType == null || !ConnectionStringUtil.jA(base.GrantType,"CLIENT");
    if (!skip) {
      skip = !ConnectionStringUtil.jA(endpointVersion,"2.0");
      if (!skip) {
        skip = ConnectionStringUtil.cI(Scope2)  ||  Scope2.Contains("/.default")  ||  !(Scope2.IndexOf("https://") > - 1);
        if (!skip) {
          string[] scopes = ConnectionStringUtil.Xl(Scope2,true,' ');
          int index = 0;
          while (index < scopes.Length) {
            skip = !(scopes[index].IndexOf("https://") == 0);
            if (!skip) {
              string scope = "https://" + ConnectionStringUtil.cG(scopes[index]) + "/.default";
              props.UN("oauthparam:scope",scope);
              props.UN("param:scope",scope);
              break;
            }
            index++;
          }
          
        }
        // other_options is set to a single space on every v2 client-credential path, whether or
        // not the scope was rewritten.
        props.UN("other_options"," ");
      }
      // The client grant needs a named tenant, so the "common" default raises a 500
      // ConnectorException.
      skip = !Tenant.Equals("common");
      if (!skip) {
        throw new ConnectorException("500","When the client credential grant type, the Tenant must be specified!");
      }
      
    }
    // The azureServicePrincipal scheme forces the CLIENT grant and a client grant_type. This runs
    // after the checks above, so a grant type first set here does not go through the v2 scope
    // rewrite or the tenant check.
    skip = !ConnectionStringUtil.jA(authScheme,"azureServicePrincipal");
    if (!skip) {      
      base.GrantType = "CLIENT";
      props.UN("other_options"," ");
      props.UN("grant_type","client");
      
    }      
    else {
      // Otherwise a missing grant type defaults to CODE, and an existing one is replaced by CODE
      // only when adminConsent is set.
      skip = base.GrantType != null && !adminConsent;
      if (!skip) {
        base.GrantType = "CODE";
      }
      
    }
    
  }
  private void UpdateEndpoints() {
    int urlIndex = ConnectionStringUtil.jA(endpointVersion,"2.0") ? 1 : 0;
    bool skip = ConnectionStringUtil.cI(this.AdfsServer);
    if (!skip) {
      urlIndex = 2;
      skip = this.AdfsServer.ToLower().StartsWith("http:")  ||  this.AdfsServer.ToLower().StartsWith("https:");
      if (!skip) {
        this.AdfsServer = "https://" + this.AdfsServer;
      }
      this.AuthorizationUrl = ConnectionStringUtil.wf(AuthorizeUrls[urlIndex],new string[]{this.AdfsServer});
      this.AccessTokenUrl = ConnectionStringUtil.wf(TokenUrls[urlIndex],new string[]{this.AdfsServer});
      this.RefreshTokenUrl = ConnectionStringUtil.wf(RefreshUrls[urlIndex],new string[]{this.AdfsServer});
      
    }else {
      this.AuthorizationUrl = ConnectionStringUtil.wf(!adminConsent ? AuthorizeUrls[urlIndex] : AdminConsentUrls[urlIndex],new string[]{Tenant});
      this.AccessTokenUrl = ConnectionStringUtil.wf(TokenUrls[urlIndex],new string[]{Tenant});
      this.RefreshTokenUrl = ConnectionStringUtil.wf(RefreshUrls[urlIndex],new string[]{Tenant});
      
    }
    
  }
  
  }
  
}
