/*
 * The older form of the authorization URL operation, whose inputs use lowercase names such as
 * authorize_url and client_id. Its description declares the same names that MapOAuthParameters
 * writes for the newer operations. Execute builds the client directly from the context: it does no
 * input, attribute or connection merge and no key mapping.
 */
namespace AttributeFormatters
{
    internal class LegacyAuthorizationUrlOperation : IOperation
    {
        internal static byte[] PublicKeyCache;

        /// <summary>
        /// Builds the markup in pieces with DescriptionBuilder. The markup marks authorize_url and
        /// client_id as required, but Execute checks neither.
        /// </summary>
        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Append("<rsb:info desc='Generates the user authorization URL. OAuth 2.0 will not access the network in this operation.'>");
            builder.Append("<ns prefix=oauth name=http://www.melmetro.com/ns?OauthOps/v1/>");
            builder.Append("<input name='authorize_url' required='true' desc='The URL to allow user authorization.'/>");
            builder.Append("<input name='client_id' required='true' desc='The client Id.'/>");
            builder.Append("<input name='version' values='1.0,2.0' default='1.0' desc='The OAuth version.'/>");
            builder.Append("<input name='callback_url' desc='The callback URL.' default='http://127.0.0.1/' />");
            builder.Append("<input name='client_secret' desc='The client secret. Required for OAuth 1.0.'/>");
            builder.Append("<input name='other_options' desc='Other options to control the behavior of OAuth.'/>");
            builder.Append("<input name='request_token_url' desc='The request URL. Required for OAuth 1.0. OAuth 1.0 only.'/>");
            builder.Append("<input name='sign_method' values='HMAC-SHA1,RSA-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' />");
            builder.Append("<input name='cert' desc='Path for the personal certificate PFX file. OAuth 1.0 only.' />");
            builder.Append("<input name='cert_password' desc='Personal certificate password. OAuth 1.0 only.' />");
            // param:* here serves the same purpose as OAuthParam:* in
            // GetUserAuthorizationUrlOperation.
            builder.Append("<input name='param:*' desc='Other parameters. OAuth 1.0 only.'/>");
            builder.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            builder.Append("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            builder.Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            builder.Append("<input name=logfile desc='Specifies a file where the request and response XML are logged.'/>");
            // grant_type here offers Code and Implicit, the same choices as ResponseType in
            // GetUserAuthorizationUrlOperation.
            builder.Append("<input name='grant_type' values='Code,Implicit' default='Code' desc='Authorization grant type. OAuth 2.0 only.'/>");
            // Execute sets none of these outputs directly and ignores the URL that
            // GetAuthorizationUrl returns.
            builder.Append("<output name='url' desc='The URL used to authorize the user.'/>");
            builder.Append("<output name='token' desc='The request token. OAuth 1.0 only.'/>");
            builder.Append("<output name='token_secret' desc='The request token secret. OAuth 1.0 only.'/>");
            builder.Append("<output name='param:*' desc='Other parameters sent from the server. OAuth 1.0 only.'/>");
            builder.Append("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        public void Execute(IExecutionContext context)
        {
            // FromContext takes the client settings from the context itself, so the connection
            // item is never consulted here.
            OAuthClient client = OAuthClient.FromContext(context);
            // Passes false where GetUserAuthorizationUrlOperation passes true. No Push follows in
            // this method.
            OAuthFlowRunner.GetAuthorizationUrl(client, context, false);
        }
    }
}
