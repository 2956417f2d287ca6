/*
 * Configures authentication with no OAuth flow, then handles CustomURL. A non-empty value gets a
 * trailing "/" when the StringUtil.tr test fails and is stored together with
 * usevirtualhosting=false. Without one, only the usevirtualhosting property flag is cleared. AWS
 * credentials are applied last, and database must be a ConnectionContext or the cast throws.
 */
namespace DataProvider
{
    internal class S3ServiceConfigurator : AuthenticationBase
    {
        public override void Configure(RequestContext requestContext, IDatabase database, AttributeCollection2 settings)
        {
            authFlow = AuthenticationBase.OAuthFlow.None;
            base.Configure(requestContext, database, settings);
            SetPropertyFlag("Region", false);
            string customUrl;
            if (!StringUtil.vO(database.GetConnectionOption("CustomURL")))
            {
                customUrl = database.GetConnectionOption("CustomURL");
                if (!StringUtil.tr(customUrl, "/", true))
                {
                    customUrl += "/";
                }
                settings.XP("CustomURL", customUrl);
                settings.XP("usevirtualhosting", "false");
            }
            else
            {
                SetPropertyFlag("usevirtualhosting", false);
            }
            AwsCredentialResolver.ApplyConnectionCredentials(settings, (ConnectionContext)database);
        }
    }
}
