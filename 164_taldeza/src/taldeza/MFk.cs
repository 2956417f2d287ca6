/*
 * Helpers that add connection and OAuth settings to an operation's argument set. e copies them
 * from the connection held by the "language.service" object, and G copies OAuth-named values in
 * args to lower-case keys.
 */
namespace taldeza {
	/// <summary>
	/// MFk contains helper functions for use in the connector.
	/// </summary>	
	internal class MFk {
		public static void e(MLN obj, MIt args) {
			MWq service = (MWq)obj.OX("language.service");
			MIt connection = service.OO("_connection");

			// With no connection, args is left as it is.
			bool flag = connection != null;
			if(flag) {
				args.Qk("connectionobject", connection.YN("connectionobject"));
				// Each OAuth value is copied only when the one in args passes MGL.Tg and the
				// connection's does not. A value already in args that fails that test is kept.
				flag = !MGL.Tg(args.YN("OAuthAccessToken")) || MGL.Tg(connection.YN("OAuthAccessToken"));
				if(!flag) {
					args.Qk("OAuthAccessToken", connection.YN("OAuthAccessToken"));
				} // if
				flag = !MGL.Tg(args.YN("OAuthRefreshToken")) || MGL.Tg(connection.YN("OAuthRefreshToken"));
				if(!flag) {
					args.Qk("OAuthRefreshToken", connection.YN("OAuthRefreshToken"));
				} // if
				flag = !MGL.Tg(args.YN("OAuthAccessTokenSecret")) || MGL.Tg(connection.YN("OAuthAccessTokenSecret"));
				if(!flag) {
					args.Qk("OAuthAccessTokenSecret", connection.YN("OAuthAccessTokenSecret"));
				} // if
				flag = !MGL.Tg(args.YN("OAuthClientId")) || MGL.Tg(connection.YN("OAuthClientId"));
				if(!flag) {
					args.Qk("OAuthClientId", connection.YN("OAuthClientId"));
				} // if
				flag = !MGL.Tg(args.YN("OAuthClientSecret")) || MGL.Tg(connection.YN("OAuthClientSecret"));
				if(!flag) {
					args.Qk("OAuthClientSecret", connection.YN("OAuthClientSecret"));
				} // if
				flag = !MGL.Tg(args.YN("CallbackUrl")) || MGL.Tg(connection.YN("CallbackUrl"));
				if(!flag) {
					args.Qk("CallbackUrl", connection.YN("CallbackUrl"));
				} // if
				// The remaining settings are passed to MGL.sZ once the OAuth keys are handled.
				MGL.sZ(args, connection);
			} // if
		} // function

		/// <summary>
		/// Sets the OAuth properties in the arguments of a function so the function can use OAuth.
		/// </summary>
		/// <param name="args">The MIt input.</param>
		public static void G(MIt args) {
			args.Qk("token", args.YN("OAuthAccessToken"));
			args.Qk("token_secret", args.YN("OAuthAccessTokenSecret"));
			args.Qk("authorize_url", args.YN("OAuthAuthorizationUrl"));
			args.Qk("access_token_url", args.YN("OAuthAccessTokenUrl"));
			args.Qk("callback_url", args.YN("CallbackUrl"));
			args.Qk("client_id", args.YN("OAuthClientId"));
			args.Qk("client_secret", args.YN("OAuthClientSecret"));
			args.Qk("grant_type", args.YN("ResponseType"));
			args.Qk("grant_type", args.YN("GrantType"));
			args.Qk("other_options", args.YN("OtherOptions"));
			args.Qk("post_data", args.YN("PostData"));
			args.Qk("refresh_token", args.YN("OAuthRefreshToken"));
			args.Qk("request_token_url", args.YN("OAuthRequestTokenUrl"));
			args.Qk("sign_method", args.YN("SignMethod"));
			args.Qk("version", args.YN("OAuthVersion"));
		} // function
	} // class
} // namespace
