/*
 * Base authentication step whose Execute does nothing; subclasses call ConfigureOAuth with an
 * authenticator. ConfigureOAuth builds properties from the authenticator and reads the
 * ConnectionSettings stored in the context under "connection". It creates AzureAdOAuthSettings
 * whose scope comes from the overridable GetOAuthScope, which returns the account endpoint by
 * default. It then fills in key names, the callback flag and the prompt, and finally calls
 * AuthenticateWithGrant.
 */
namespace CosmosDb.Metadata
{
    internal class OAuthConnectHandler : IAuthStep
    {
        public virtual void Execute(RequestContext context)
        {
        }

        public string GetLabel()
        {
            string result = "";
            return result;
        }

        public virtual string GetOAuthScope(ConnectionSettings settings, AzureAuthenticationBase authentication)
        {
            string endpoint = authentication.GetAccountEndpoint();
            return endpoint;
        }

        public void ConfigureOAuth(RequestContext context, AzureAuthenticationBase authentication)
        {
            ConnectionProperties properties = authentication.BuildConnectionProperties(context);
            ConnectionSettings settings = (ConnectionSettings)context.rN("connection");

            AzureAdOAuthSettings oauth = new AzureAdOAuthSettings(GetOAuthScope(settings, authentication), properties);
            // Client and tenant ids are assigned unless the OAuthGrantType setting both fails cI
            // and passes jA against "CLIENT".
            if (!(!ConnectionStringUtil.cI(settings.dv("OAuthGrantType")) && ConnectionStringUtil.jA(settings.dv("OAuthGrantType"), "CLIENT")))
            {
                oauth.SecretKeyName = authentication.GetClientId();
                oauth.TokenKeyName = authentication.GetTenantId();
            }

            oauth.UseEvdeFenCallback = ConnectionStringUtil.jx(properties.rw("iscdataapp"), ConnectionStringUtil.jx(properties.rw("UseEvdeFenCallback"), false));

            string prompt = properties.rw("prompt");
            // The prompt defaults to "select_account" and is always stored lowercased as
            // "param:prompt" before authentication starts.
            if (ConnectionStringUtil.cI(prompt))
            {
                prompt = "select_account";
            }
            properties.UN("param:prompt", prompt.ToLower());

            oauth.AuthenticateWithGrant(context, properties);
        }
    }
}
