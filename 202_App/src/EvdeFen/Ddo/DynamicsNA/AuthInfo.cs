/*
 * Supplies OAuth settings for a Business Central connection: fixed client credentials, and token
 * request parameters whose scope comes from the OrganizationUrl connection property.
 * BeforeOAuthAccessTokenRequest takes the base parameter set and passes it through
 * SetOAuthAccessURL, which stores the normalized organization URL in the baseUrl field. GetScope
 * returns that field, so it is empty until a token request has been prepared.
 */
namespace EvdeFen.Ddo.DynamicsNA {
  using System;
  using System.Collections.Concurrent;
  using System.Data;
  using System.Data.Common;
  using System.ComponentModel.Design;
  using System.Diagnostics.CodeAnalysis;
  using System.Security.Permissions;
  using System.Security.Principal;
  using System.Windows.Forms;
  using System.Data.SqlTypes;
  using EvdeFen.Ddo.DynamicsNA.Utilities;

  class AuthInfo : OAuthProvider {
    #region Constructors
    public AuthInfo() { }
    public AuthInfo(string adminAuthURL) {
      // The value decides the scope branch for delegated grants in SetOAuthAccessURL; only a value
      // equal to AdminAuthURL selects the .default scope.
      this.adminAuthURL = adminAuthURL;
    }
    #endregion
    #region Private Variables
    /// <summary>
    /// The parameterless constructor keeps this default, which is not AdminAuthURL, so delegated
    /// grants get the user_impersonation scope.
    /// </summary>
    private string adminAuthURL = "AuthURL";
    #endregion
    public override string GetClientId() { return "OrM+XXDiSgLTY2tEz3bkC3WtZJWy9anSm4NQzmVNqCS5UYGbiDpsr2dK+bcoJ0Rm"; }
    public override string GetClientSecret() { return "5OCEDQVq0VIP5k8eQwgCgowgukqHQ5hdBohlnIkOqn0dpE2ijXOdUfJ4T8snta4kSqkvG"; }

    string baseUrl = ""; //Need to form the specific scopes for businesscentral

    public override string GetScope() {
      return baseUrl;
    }

    public override ParameterSet BeforeOAuthAccessTokenRequest(IProvider provider) {
      ParameterSet sqv = base.BeforeOAuthAccessTokenRequest(provider);
      sqv = SetOAuthAccessURL(provider, sqv, adminAuthURL);
      return sqv;
    }

    public ParameterSet SetOAuthAccessURL(IProvider provider, ParameterSet sqv, string adminAuthURL) {
      
      // Throws when OrganizationUrl is null or empty, before any parameter is set.
      BaseConnection connection = (BaseConnection)provider.GetValue("connection");
      string baseUrl = connection.GetPropertyString("OrganizationUrl");
      if (Tools.IsNullOrEmpty(baseUrl)) {
        throw new CoreException("", "OrganizationUrl Connection Property cannot be empty");
      }

      this.baseUrl = Tools.NormalizeUrl(baseUrl, true);

      if (this.baseUrl.Equals("https://businesscentral.dynamics.com")) {
        this.baseUrl = "https://api.businesscentral.dynamics.com";
      }

      sqv.Set("useEvdeFenCallback", "true");
      sqv.Set("oauthendpointversion", "2.0");
      // Client grants and both service principal schemes get the resource .default scope; other
      // grants get offline_access plus user_impersonation unless adminAuthURL equals AdminAuthURL.
      if (Tools.IsEqual(connection.GetPropertyString("oauthgranttype"), "CLIENT")
          || Tools.IsEqual(connection.GetPropertyString("AuthScheme"), "AzureServicePrincipal")
          || Tools.IsEqual(connection.GetPropertyString("AuthScheme"), "AzureServicePrincipalCert")) {
        sqv.Set("scope", this.baseUrl + "/.default");
      }
      else {
        if (!Tools.IsNullOrEmpty(adminAuthURL) && Tools.IsEqual(adminAuthURL, "AdminAuthURL")) {
          sqv.Set("scope", this.baseUrl + "/.default");
        }
        else {
          sqv.Set("scope", "offline_access " + this.baseUrl + "/user_impersonation");
        }
      }
      
      return sqv;
    }
  }
}
