/*
 * Builds an OAuth 2.0 authorization URL for the connect.squareup.com authorize endpoint and
 * returns it as the single "url" output. Execute gets a client from OAuthClient.pZ and passes it
 * to BuildAuthorizationUrl. That method sets the version and endpoint and copies the optional
 * scope and grant_type values into client parameters. OAuthFlowHelper.s then produces the final
 * string.
 */
namespace AdoOperations
{
	internal class AuthorizationUrlCommand : ICommand {

		public string GetDescription() {
			XmlBuilder builder = new XmlBuilder();
			builder.ab("<rsb:info desc='Generate user authorization url.'>");
			builder.ab("<input name='Scope' desc='The specific permissions request from the user.'/>");
			builder.ab("<input name='client_id' required='true' desc='The client id.'/>");
			builder.ab("<input name='callback_url' desc='The callback URL.'/>");
			builder.ab("<input name='grant_type' values='code,token' default='code' desc='Authorization grant type. Only available for OAUTH v2.0.'/>");
			builder.ab("<output name='url' desc='The URL used to be user authorization.'/>");
			builder.ab("</rsb:info>");
			return builder.ToString();
		}
		public void Execute(CommandRequest request) {
            OAuthClient client = OAuthClient.pZ(request);
			
            request.YE("url", BuildAuthorizationUrl(client, request));
			request.ta();
		}
        /// <summary>
        /// The grant_type value is sent under the parameter name response_type. Either parameter is
        /// skipped when StringUtil.Qp returns true for its value.
        /// </summary>
        public static string BuildAuthorizationUrl( OAuthClient client, CommandRequest request ) {
              client.H("2.0");
              client.x("https://connect.squareup.com/oauth2/authorize");

              if( !StringUtil.Qp( request.td( "scope" ) ) )
                  client.Sc().H( "scope", request.td( "scope" ) );

              if( !StringUtil.Qp( request.td( "grant_type" ) ) )
                  client.Sc().H( "response_type", request.td( "grant_type" ) );

            string url = OAuthFlowHelper.s( client, request, true );

               return url;
        }
    }
}
