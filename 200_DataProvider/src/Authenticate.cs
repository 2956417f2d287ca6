/*
 * Refreshes an OAuth access token for a SharePoint site. Accept builds a request signer from the
 * context, derives the host name and realm from the siteURL parameter, points the signer at the
 * realm's token URL with client and resource parameters, dispatches the refresh grant and saves
 * the tokens. When a DetailedException escapes any of these steps, the signer's last response is
 * parsed by a JSON handler that has this object as its listener.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class Authenticate : IIdentified, IPageLoader
{
  public void Accept(RequestContext context) {
    RequestSigner signer = SharePointOAuth.BuildAuthContext(context);
    try {
      signer.SetGrantType("refresh");
      string hostName = SharePointOAuth.GetHostName(context.GetParameter("siteURL"));
      string realm = SharePointOAuth.GetRealm(context,context.GetParameter("siteURL"));

      // if host name is empty/null
      if (StringUtil.IsNullOrEmpty(hostName)) {
        throw new DetailedException("SharePoint Exception",
          "Retrieving SharePoint host name failed.");
      }

      // if realm is empty/null
      if (StringUtil.IsNullOrEmpty(realm)) {
        throw new DetailedException("SharePoint Exception",
          "Retrieving SharePoint realm failed.");
      }

      signer.SetTokenUrl(StringUtil.FormatWith(SharePointOAuth.AuthorizationUrlFormat, new string[] { realm }));

      var parameters = new CookieJar();
      // Example: client_id "abc" with realm "r1" is sent as "abc@r1", and resource becomes
      // "<principal id>/<host>@r1".
      parameters.Set("client_id", context.GetParameter("client_id") + "@" + realm);
      parameters.Set("resource", SharePointOAuth.ResourcePrincipalId + "/" + hostName + "@" + realm);
      signer.SetParameters(parameters);

      signer.SetRefreshToken(context.GetParameter("oauthrefreshtoken"));

      // executes request
      OAuthFlow.DispatchGrant(signer, context, true, 0);

      // store tokens
      SharePointOAuth.SaveTokens(context, signer);
    } catch (DetailedException e) {
      try {
        string response = signer.GetLastResponse();
        PagedJsonHandler handler = new PagedJsonHandler(context);

        handler.SetListener(this);
        handler.Parse(response);
      } catch (Exception ) {
        // If parsing the last response fails, the original DetailedException is rethrown rather
        // than the parsing error.
        throw e;
      }
    }
  }

  public void Initialize(RequestContext context) {
    string message = context.GetCurrentRecord().GetValue("message");
    // The current record's message text becomes an exception with code "500".
    throw SharePointMessages.CreateException("500", message);
  }

  public void ConfigureSink(RecordList2<AttributeCollection2> op) {
    // Do nothing
  }

  public string GetIdentifier() {
    // Intentionally Empty
    string identifier = "";
    return identifier;
  }

}
}
