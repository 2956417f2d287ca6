/*
 * Shared OAuth driver for request writers. LoadSettings reads OAuth and Azure connection
 * properties into public fields, and the next method copies them into Parameters.
 * GetOAuthAccessToken runs both steps, validates the configuration and copies request attributes.
 * It then calls the AddAuthSteps hook, which subclasses override to invoke their procedure.
 * Connection, Context and Parameters must already be set up, as the subclasses do by calling
 * ConfigureRequest first.
 */
using System;

namespace Compression
{
	internal class OAuthBase : ODataRequestWriter
	{
    public string AzureResource = null;
    public string AzureTenant = null;
    public string CallbackUrl = null;
    public string ClientId = null;
    public string ClientSecret = null;
    public string GrantType = null;
    public string OAuthVersion = null;
    public string AuthorizationUrl = null;
    public string AccessTokenUrl = null;
    public string RequestTokenUrl = null;
    public string RefreshTokenUrl = null;

    protected internal virtual void LoadSettings()
    {
      this.OAuthVersion = this.Connection.GetProperty("OAuthVersion");
      this.AuthorizationUrl = this.Connection.GetProperty("OAuthAuthorizationUrl");
      this.AccessTokenUrl = this.Connection.GetProperty("OAuthAccessTokenUrl");
      this.RequestTokenUrl = this.Connection.GetProperty("OAuthRequestTokenUrl");
      this.RefreshTokenUrl = this.Connection.GetProperty("OAuthRefreshTokenURL");
      // AzureResource falls back to AzureADResource when the plain property is empty.
      string resource = this.Connection.GetProperty("AzureResource");
      bool flag = !StringUtil.IsEmpty(resource);
      if (!flag)
      {
        resource = this.Connection.GetProperty("AzureADResource");
      }
      this.AzureResource = resource;
      string tenant = this.Connection.GetProperty("AzureTenant");
      flag = !StringUtil.IsEmpty(tenant);
      if (!flag)
      {
        tenant = this.Connection.GetProperty("AzureADTenant");
      }
      flag = StringUtil.IsEmpty(tenant);
      if (!flag)
      {
        this.AzureTenant = this.Connection.GetProperty("AzureADTenant");
      }
      // A grant type in Parameters wins over the connection property.
      this.GrantType = StringUtil.Coalesce(this.Parameters.GetValue("OAuthGrantType"), this.Connection.GetProperty("OAuthGrantType"));
      this.ClientId = this.Connection.GetProperty("oauthclientid");
      this.ClientSecret = this.Connection.GetProperty("oauthclientsecret");
      // CallbackUrl keeps its current value when the property is empty.
      flag = StringUtil.IsEmpty(this.Connection.GetProperty("CallbackUrl"));
      if (!flag)
      {
        this.CallbackUrl = this.Connection.GetProperty("CallbackUrl");
      }
    }

    protected internal void GetDateTimeOffsetFormat()
    {
      this.Parameters.SetValue("version", this.OAuthVersion);
      this.Parameters.SetValue("OAuthAuthorizationUrl", this.AuthorizationUrl);
      this.Parameters.SetValue("OAuthAccessTokenUrl", this.AccessTokenUrl);
      // The resource parameter is written only when an Azure resource is configured.
      bool flag = StringUtil.IsEmpty(this.AzureResource);
      if (!flag)
      {
        this.Parameters.SetValue("param:resource", this.AzureResource);
        flag = StringUtil.IsEmpty(this.AzureTenant);
        if (!flag)
        {
          this.Parameters.SetValue("version", this.AzureTenant);
        }
      }
      this.Parameters.SetValue("callbackurl", this.CallbackUrl);
      this.Parameters.SetValue("oauthversion", this.OAuthVersion);
    }

    /// <summary>
    /// Checks run in a fixed order and the first failure throws. AddAuthSteps runs last, so
    /// subclasses see fully populated Parameters.
    /// </summary>
    protected internal void GetOAuthAccessToken(IRequestContext context)
    {
      this.LoadSettings();
      this.GetDateTimeOffsetFormat();
      // The connection scope fills in only when Parameters has none.
      bool flag = !StringUtil.IsEmpty(this.Parameters.GetValue("scope")) || StringUtil.IsEmpty(this.Connection.GetProperty("scope"));
      if (!flag)
      {
        this.Parameters.SetValue("scope", this.Connection.GetProperty("scope"));
      }
      // A granttype attribute on the request overrides the configured grant type.
      flag = StringUtil.IsEmpty(context.GetAttribute("granttype"));
      if (!flag)
      {
        this.GrantType = context.GetAttribute("granttype");
      }
      this.Parameters.SetValue("granttype", this.GrantType);
      flag = StringUtil.IsEmpty(this.OAuthVersion);
      if (!flag)
      {
        // OAuth 1.0 needs a request token URL. Any other or empty version skips this check.
        flag = !this.OAuthVersion.Equals("1.0") || !StringUtil.IsEmpty(this.RequestTokenUrl);
        if (!flag)
        {
          throw LocalizedMessages.CreateException("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0." );
        }
      }
      flag = !StringUtil.IsEmpty(this.AccessTokenUrl);
      if (!flag)
      {
        throw LocalizedMessages.CreateException("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.");
      }
      // REFRESH is matched case-sensitively here. When a refresh URL is set, it replaces the
      // access token URL that is sent.
      flag = !"REFRESH".Equals(this.GrantType) || StringUtil.IsEmpty(this.RefreshTokenUrl);
      if (!flag)
      {
        this.Parameters.SetValue("OAuthAccessTokenUrl", this.RefreshTokenUrl);
      }
      // PASSWORD (any case) needs no client credentials. Every other grant needs both id and
      // secret.
      flag = StringUtil.EqualsIgnoreCase(this.GrantType, "PASSWORD") || !StringUtil.IsEmpty(this.ClientId) && !StringUtil.IsEmpty(this.ClientSecret);
      if (!flag)
      {
        throw LocalizedMessages.CreateException("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.");
      }
      flag = StringUtil.IsEmpty(context.GetAttribute("authmode"));
      if (!flag)
      {
        string authMode = context.GetAttribute("authmode");
        // Any casing of web maps to Web; any other non-empty mode maps to App.
        flag = !authMode.ToLower().Equals("web");
        if (!flag)
        {
          this.Parameters.SetValue("authmode", "Web");
        }
        else
        {
          this.Parameters.SetValue("authmode", "App");
        }
      }
      // Token, secret and callback attributes are copied only when present.
      flag = StringUtil.IsEmpty(this.Context.GetAttribute("AuthToken"));
      if (!flag)
      {
        this.Parameters.SetValue("AuthToken", this.Context.GetAttribute("AuthToken"));
      }
      flag = StringUtil.IsEmpty(this.Context.GetAttribute("AuthSecret"));
      if (!flag)
      {
        this.Parameters.SetValue("AuthSecret", this.Context.GetAttribute("AuthSecret"));
      }
      flag = StringUtil.IsEmpty(this.Context.GetAttribute("CallbackUrl"));
      if (!flag)
      {
        this.Parameters.SetValue("CallbackUrl", this.Context.GetAttribute("CallbackUrl"));
      }
      this.AddAuthSteps();
    }

    /// <summary>
    /// Empty hook; OAuthAppFlow and OAuthAzureAdFlow override it to invoke their procedure.
    /// </summary>
    protected internal virtual void AddAuthSteps()
    {
    }
	}
}
