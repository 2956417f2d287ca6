/*
 * Fills an operation's settings bag from the shared connection item, then copies its PascalCase
 * OAuth keys to lowercase names. CopyConnectionSettings reads "_connection" from the language
 * service and fills only blank values, so values the caller supplied take priority.
 * MapOAuthParameters then copies the merged values to the lowercase names. Both operations that
 * use this class call the two methods in that order, so tokens filled in from the connection also
 * reach the lowercase keys.
 */
namespace AttributeFormatters
{
    internal class ConnectionSettingsCopier
    {
        /// <summary>
        /// If there is no "_connection" item, the bag is left as it is. Otherwise connectionobject
        /// is always overwritten. Each OAuth key below is copied only when the bag's own value is
        /// empty and the connection's value is not.
        /// </summary>
        public static void CopyConnectionSettings(IExecutionContext context, IPropertyBag settings)
        {
            ILanguageService languageService = (ILanguageService) context.GetService("language.service");
            IPropertyBag connectionSettings = languageService.GetItem("_connection");
            bool flag = connectionSettings == null;
            if (!flag)
            {
                settings.SetValue("connectionobject", connectionSettings.GetValue("connectionobject"));
                // flag is false only when settings lacks the value and the connection has one. For
                // example, an empty OAuthClientId in settings with "abc" in the connection becomes
                // "abc", while a settings value "xyz" stays "xyz". The same test repeats for each
                // key below.
                flag = !ParseHelper.IsEmpty(settings.GetValue("OAuthAccessToken")) || ParseHelper.IsEmpty(connectionSettings.GetValue("OAuthAccessToken"));
                if (!flag)
                {
                    settings.SetValue("OAuthAccessToken", connectionSettings.GetValue("OAuthAccessToken"));
                }
                flag = !ParseHelper.IsEmpty(settings.GetValue("OAuthRefreshToken")) || ParseHelper.IsEmpty(connectionSettings.GetValue("OAuthRefreshToken"));
                if (!flag)
                {
                    settings.SetValue("OAuthRefreshToken", connectionSettings.GetValue("OAuthRefreshToken"));
                }
                flag = !ParseHelper.IsEmpty(settings.GetValue("OAuthAccessTokenSecret")) || ParseHelper.IsEmpty(connectionSettings.GetValue("OAuthAccessTokenSecret"));
                if (!flag)
                {
                    settings.SetValue("OAuthAccessTokenSecret", connectionSettings.GetValue("OAuthAccessTokenSecret"));
                }
                flag = !ParseHelper.IsEmpty(settings.GetValue("OAuthClientId")) || ParseHelper.IsEmpty(connectionSettings.GetValue("OAuthClientId"));
                if (!flag)
                {
                    settings.SetValue("OAuthClientId", connectionSettings.GetValue("OAuthClientId"));
                }
                flag = !ParseHelper.IsEmpty(settings.GetValue("OAuthClientSecret")) || ParseHelper.IsEmpty(connectionSettings.GetValue("OAuthClientSecret"));
                if (!flag)
                {
                    settings.SetValue("OAuthClientSecret", connectionSettings.GetValue("OAuthClientSecret"));
                }
                flag = !ParseHelper.IsEmpty(settings.GetValue("CallbackUrl")) || ParseHelper.IsEmpty(connectionSettings.GetValue("CallbackUrl"));
                if (!flag)
                {
                    settings.SetValue("CallbackUrl", connectionSettings.GetValue("CallbackUrl"));
                }
                // Runs only after the explicit OAuth keys are settled, with the bag as the first
                // argument and the connection item as the second.
                ParseHelper.CopyMissing(settings, connectionSettings);
            }
        }

        /// <summary>
        /// Each lowercase target is set to whatever GetValue returns for its PascalCase source,
        /// whether or not that value is empty. The source keys are left in place, so later reads of
        /// either name work.
        /// </summary>
        public static void MapOAuthParameters(IPropertyBag settings)
        {
            settings.SetValue("token", settings.GetValue("OAuthAccessToken"));
            settings.SetValue("token_secret", settings.GetValue("OAuthAccessTokenSecret"));
            settings.SetValue("authorize_url", settings.GetValue("OAuthAuthorizationUrl"));
            settings.SetValue("access_token_url", settings.GetValue("OAuthAccessTokenUrl"));
            settings.SetValue("callback_url", settings.GetValue("CallbackUrl"));
            settings.SetValue("client_id", settings.GetValue("OAuthClientId"));
            settings.SetValue("client_secret", settings.GetValue("OAuthClientSecret"));
            settings.SetValue("grant_type", settings.GetValue("ResponseType"));
            settings.SetValue("grant_type", settings.GetValue("GrantType"));
            settings.SetValue("other_options", settings.GetValue("OtherOptions"));
            settings.SetValue("post_data", settings.GetValue("PostData"));
            settings.SetValue("refresh_token", settings.GetValue("OAuthRefreshToken"));
            settings.SetValue("request_token_url", settings.GetValue("OAuthRequestTokenUrl"));
            settings.SetValue("sign_method", settings.GetValue("SignMethod"));
            settings.SetValue("version", settings.GetValue("OAuthVersion"));
        }
    }
}
