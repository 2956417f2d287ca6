/*
 * The older form of the access-token operation, with lowercase input names. Execute builds the
 * client from the context, picks App or Web from authmode, and passes it to OAuthFlowRunner.Run
 * with false as the third argument. Unlike GetAccessTokenOperation, it sets no outputs and calls
 * no Push itself. HasHttpContext is the same reflection check used there.
 */
namespace AttributeFormatters
{
    using System;
    using System.Reflection;
    using System.Text;

    internal class OAuthLoginOperation : IOperation
    {
        /// <summary>
        /// Builds the markup in pieces. access_token_url is marked required here, but Execute does
        /// not check for it.
        /// </summary>
        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Append("<rsb:info desc='For OAuth 1.0, exchange a request token for an access token. For OAuth 2.0, get an access token or get a new access token with the refresh token.'>");
            builder.Append("<ns prefix=oauth name=http://www.melmetro.com/ns?OauthOps/v1/>");
            builder.Append("<input name='authmode' desc='The OAuth authentication flow. OAuth 2.0 only. If you choose the App mode, this operation will launch your browser and prompt you to authenticate with your account credentials. Set this parameter to Web to authenticate a Web app.' def='App'/>");
            builder.Append("<input name='access_token_url' required='true' desc='The URL to get the access token.'/>");
            builder.Append("<input name='verifier' desc='The verifier code.'/>");
            builder.Append("<input name='version' values='1.0,2.0' default='1.0' desc='The OAuth version.'/>");
            builder.Append("<input name='client_id' desc='The client Id.'/>");
            builder.Append("<input name='client_secret' desc='The client secret.'/>");
            builder.Append("<input name='callback_url' desc='The callback URL.' />");
            builder.Append("<input name='other_options' desc='Other options to control the behavior of OAuth.'/>");
            builder.Append("<input name='authorize_url' desc='The URL to allow user authorization.'/>");
            builder.Append("<input name='token' desc='The request token. OAuth 1.0 only.'/>");
            builder.Append("<input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/>");
            builder.Append("<input name='sign_method' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' />");
            builder.Append("<input name='request_token_url' desc='The request URL. Required for OAuth 1.0. OAuth 1.0 only.'/>");
            builder.Append("<input name='cert' desc='Path for the PFX personal certificate file. OAuth 1.0 only.' />");
            builder.Append("<input name='cert_password' desc='Personal certificate password. OAuth 1.0 only.' />");
            // grant_type is the lowercase name that MapOAuthParameters fills from GrantType for
            // GetAccessTokenOperation.
            builder.Append("<input name='grant_type' values='Code,Password,Client,Refresh' default='Code' desc='Authorization grant type. OAuth 2.0 only.'/>");
            builder.Append("<input name='post_data' desc='The HTTP POST data.'/>");
            builder.Append("<input name='param:*' desc='Other parameters.'/>");
            builder.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            builder.Append("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            builder.Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            builder.Append("<input name=logfile desc='Specifies a file where the request and response XML are logged.'/>");
            // Output names token, token_secret and param:* correspond to OAuthAccessToken,
            // OAuthTokenSecret and OAuthParam:* in GetAccessTokenOperation.
            builder.Append("<output name='token' desc='The access token.'/>");
            builder.Append("<output name='token_secret' desc='The access token secret.'/>");
            builder.Append("<output name='param:*' desc='Other parameters sent from the server.'/>");
            builder.Append("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        public void Execute(IExecutionContext context)
        {
            // FromContext reads the settings straight from the context, so no connection values
            // are merged in.
            OAuthClient client = OAuthClient.FromContext(context);
            // An empty or missing authmode counts as Web. Upper-casing makes the App test
            // case-insensitive.
            string authMode = ParseHelper.DefaultIfEmpty(context.GetInput("authmode"), "Web").ToUpper();
            bool flag = !authMode.Equals("APP");
            if (!flag)
            {
                // App mode throws an OperationException whenever an HTTP context is live.
                // Otherwise the runner gets 1 as its last argument; any other mode passes 0.
                flag = !this.HasHttpContext();
                if (!flag)
                {
                    throw new OperationException("OAuth", "HTTP context should be null when App mode is set.");
                }
                // The third argument is false in both branches, whereas GetAccessTokenOperation
                // passes true.
                OAuthFlowRunner.Run(client, context, false, 1);
            }
            else
            {
                OAuthFlowRunner.Run(client, context, false, 0);
            }
        }

        /// <summary>
        /// Reports whether System.Web.HttpContext.Current is non-null by building the type's
        /// assembly-qualified name and reading the static property through reflection. Any
        /// exception, such as System.Web not loading or the type not resolving, returns false.
        /// </summary>
        private bool HasHttpContext()
        {
            try
            {
                Assembly assembly = Assembly.LoadWithPartialName("System.Web");
                byte[] token = assembly.GetName().GetPublicKeyToken();
                StringBuilder builder = new StringBuilder();
                for (int index = 0; (index < token.Length); index += 1)
                {
                    // Each token byte becomes two lowercase hex digits; for example, 0x0A gives
                    // "0a".
                    builder.Append(token[index].ToString("x2"));
                }
                // The runtime's major and minor numbers form the version; for example, runtime 4.0
                // gives Version=4.0.0.0.
                string typeName = "System.Web.HttpContext, System.Web, Version=" + Environment.Version.Major + "." + Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + builder.ToString();
                Type type = Type.GetType(typeName);
                PropertyInfo property = type.GetProperty("Current");
                object current = property.GetValue(null, null);
                bool flag = !(current == null);
                return flag;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
