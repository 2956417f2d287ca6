/*
 * Moves connection settings between attribute lists. p takes the "_connection" list from the
 * command's language service. It copies the connection object into the target and fills in any
 * OAuth field that the target lacks and the connection has. R copies the named settings within one
 * list into the lower-case keys that the OAuth inputs in Bsx.I use, such as token, client_id and
 * sign_method.
 */
namespace ck150R {
	using System.Web;

	internal class Bss {
		/// <summary>
		/// Copies the connection object and any missing OAuth settings from the current connection into the target.
		/// </summary>
		/// <param name="command">The command whose language service holds the current connection.</param>
		/// <param name="target">The attribute list that receives the settings.</param>
		public static void p(BDr command, Bns target) {
			Bim languageService = (Bim)command.Gb("language.service");
			Bns connection = languageService.GG("_connection");

			// When the language service holds no connection, the target is left unchanged.
			if ( connection != null ) {
				// Unlike the OAuth fields below, the connection object is copied without checking
				// the target, so it overwrites any value already there.
				target.SetAttr("connectionobject", connection.GetAttr("connectionobject"));

				// copy each setting that the target lacks and the connection has

				if ( BHF.qd(target.GetAttr("OAuthAccessToken")) && !BHF.qd(connection.GetAttr("OAuthAccessToken"))  )
					target.SetAttr("OAuthAccessToken", connection.GetAttr("OAuthAccessToken") );

				// Each field follows the same rule. A token set on the target wins, and the
				// connection's value is used only to fill an empty field.
				if ( BHF.qd(target.GetAttr("OAuthRefreshToken")) && !BHF.qd(connection.GetAttr("OAuthRefreshToken")) ) 
					target.SetAttr("OAuthRefreshToken", connection.GetAttr("OAuthRefreshToken"));

				if ( BHF.qd(target.GetAttr("OAuthAccessTokenSecret")) && !BHF.qd(connection.GetAttr("OAuthAccessTokenSecret")))
					target.SetAttr("OAuthAccessTokenSecret", connection.GetAttr("OAuthAccessTokenSecret"));

				if ( BHF.qd(target.GetAttr("OAuthClientId")) && !BHF.qd(connection.GetAttr("OAuthClientId")) )
					target.SetAttr("OAuthClientId", connection.GetAttr("OAuthClientId"));

				if ( BHF.qd(target.GetAttr("OAuthClientSecret")) && !BHF.qd(connection.GetAttr("OAuthClientSecret")))
					target.SetAttr("OAuthClientSecret", connection.GetAttr("OAuthClientSecret"));

				if ( BHF.qd(target.GetAttr("CallbackUrl")) && !BHF.qd(connection.GetAttr("CallbackUrl")))
					target.SetAttr("CallbackUrl", connection.GetAttr("CallbackUrl"));

				
				// This runs after the OAuth fields are filled, so it sees the target with those
				// values already copied in.
				BHF.yd( target, connection );
			}
		}

        /// <summary>
        /// This reads and writes the same list, so the source settings must already be on it, for
        /// example after p has filled them.
        /// </summary>
        public static void R( Bns settings) {
			settings.SetAttr("token", settings.GetAttr("OAuthAccessToken"));
			settings.SetAttr("token_secret", settings.GetAttr("OAuthAccessTokenSecret"));
			settings.SetAttr("authorize_url", settings.GetAttr("OAuthAuthorizationUrl"));
			settings.SetAttr("access_token_url", settings.GetAttr("OAuthAccessTokenUrl"));
			settings.SetAttr("callback_url", settings.GetAttr("CallbackUrl"));
			settings.SetAttr("client_id", settings.GetAttr("OAuthClientId"));
			settings.SetAttr("client_secret", settings.GetAttr("OAuthClientSecret"));
			settings.SetAttr("grant_type", settings.GetAttr("ResponseType"));
			settings.SetAttr("grant_type", settings.GetAttr("GrantType"));
			settings.SetAttr("other_options", settings.GetAttr("OtherOptions"));
			settings.SetAttr("post_data", settings.GetAttr("PostData"));       
			settings.SetAttr("refresh_token", settings.GetAttr("OAuthRefreshToken"));
			settings.SetAttr("request_token_url", settings.GetAttr("OAuthRequestTokenUrl"));
			settings.SetAttr("sign_method", settings.GetAttr("SignMethod"));
			settings.SetAttr("version", settings.GetAttr("OAuthVersion"));
		}
	}
}
