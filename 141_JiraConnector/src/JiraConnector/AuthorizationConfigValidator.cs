/*
 * Checks the request's settings for the authorization step, then hands a defaulted
 * IAssertionSettings object to OAuthFlow.p. authorize_url and client_id are required. Version,
 * sign method, grant type, proxy and firewall values must satisfy Kp or match a listed literal
 * through tQ, and the first failure throws ConfigurationException. Defaults are then written into
 * the OAuth state where Kp holds for its current value. OAuthFlow.p is called with false and its
 * result is dropped, while UserAuthorizationUrlProvider passes true and outputs the URL it
 * returns.
 */
namespace JiraConnector
{
	internal class AuthorizationConfigValidator : ExecutableOperation
	{
		public string DisplayName ()
		{
			string name = "";
			return name;
		}

		public void Execute (OperationRequest request)
		{
			IAssertionSettings oauth;
			// Both required keys are checked before any optional one, so a missing authorize_url
			// is reported first even when other values are also invalid.
			bool check = !ConnectionStringParser.Kp (request.NT ("authorize_url"));
			if (!check) {
				throw new ConfigurationException ("authorize_url is required");
			}

			check = !ConnectionStringParser.Kp (request.NT ("client_id"));
			if (!check) {
				throw new ConfigurationException ("client_id is required");
			}

			check = ConnectionStringParser.Kp (request.NT ("version")) || ConnectionStringParser.tQ (request.NT ("version"), "1.0") || ConnectionStringParser.tQ (request.NT ("version"), "2.0");
			if (!check) {
				throw new ConfigurationException ("version should be set to one of these values: 1.0,2.0");
			}

			// sign_method here also accepts RSA-SHA1, which AccessTokenConfigValidator does not
			// list.
			check = ConnectionStringParser.Kp (request.NT ("sign_method")) || ConnectionStringParser.tQ (request.NT ("sign_method"), "HMAC-SHA1") || ConnectionStringParser.tQ (request.NT ("sign_method"), "RSA-SHA1") || ConnectionStringParser.tQ (request.NT ("sign_method"), "PLAINTEXT");
			if (!check) {
				throw new ConfigurationException ("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
			}

			// Only Code and Implicit are listed, where the token validator lists four grant types.
			check = ConnectionStringParser.Kp (request.NT ("grant_type")) || ConnectionStringParser.tQ (request.NT ("grant_type"), "Code") || ConnectionStringParser.tQ (request.NT ("grant_type"), "Implicit");
			if (!check) {
				throw new ConfigurationException ("grant_type should be set to one of these values: Code,Implicit");
			}

			check = ConnectionStringParser.Kp (request.NT ("proxy_auto")) || ConnectionStringParser.tQ (request.NT ("proxy_auto"), "TRUE") || ConnectionStringParser.tQ (request.NT ("proxy_auto"), "FALSE");
			if (!check) {
				throw new ConfigurationException ("proxy_auto should be set to one of these values: TRUE,FALSE");
			}

			check = ConnectionStringParser.Kp (request.NT ("")) || ConnectionStringParser.tQ (request.NT (""), "BASIC") || ConnectionStringParser.tQ (request.NT (""), "DIGEST") || ConnectionStringParser.tQ (request.NT (""), "PROPRIETARY") || ConnectionStringParser.tQ (request.NT (""), "NONE") || ConnectionStringParser.tQ (request.NT (""), "NTLM") || ConnectionStringParser.tQ (request.NT (""), "NEGOTIATE");
			if (!check) {
				throw new ConfigurationException ("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
			}

			check = ConnectionStringParser.Kp (request.NT ("proxy_ssltype")) || ConnectionStringParser.tQ (request.NT ("proxy_ssltype"), "AUTO") || ConnectionStringParser.tQ (request.NT ("proxy_ssltype"), "ALWAYS") || ConnectionStringParser.tQ (request.NT ("proxy_ssltype"), "NEVER") || ConnectionStringParser.tQ (request.NT ("proxy_ssltype"), "TUNNEL");
			if (!check) {
				throw new ConfigurationException ("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			}

			check = ConnectionStringParser.Kp (request.NT ("firewall_type")) || ConnectionStringParser.tQ (request.NT ("firewall_type"), "NONE") || ConnectionStringParser.tQ (request.NT ("firewall_type"), "TUNNEL") || ConnectionStringParser.tQ (request.NT ("firewall_type"), "SOCKS4") || ConnectionStringParser.tQ (request.NT ("firewall_type"), "SOCKS5");
			if (!check) {
				throw new ConfigurationException ("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}

			// Defaults are applied only after every check has passed, so they never hide an
			// invalid input.
			oauth = IAssertionSettings.VZ (request);
			check = !ConnectionStringParser.Kp (oauth.Y ());
			if (!check) {
				oauth.i ("1.0");
			}

			check = !ConnectionStringParser.Kp (oauth.W ());
			if (!check) {
				oauth.i ("");
			}

			check = !ConnectionStringParser.Kp (oauth.KC ());
			if (!check) {
				oauth.tM ("CODE");
			}

			// The remaining defaults are FALSE, BASIC, AUTO and NONE, the same proxy and firewall
			// defaults AccessTokenProvider writes into its settings row.
			check = !ConnectionStringParser.Kp (oauth.Cq ());
			if (!check) {
				oauth.VG ("FALSE");
			}

			check = !ConnectionStringParser.Kp (oauth.CW ());
			if (!check) {
				oauth.Vs ("BASIC");
			}

			check = !ConnectionStringParser.Kp (oauth.CU ());
			if (!check) {
				oauth.VO ("AUTO");
			}

			check = !ConnectionStringParser.Kp (oauth.CV ());
			if (!check) {
				oauth.VQ ("NONE");
			}

			// Runs last, once checks and defaults are done, and its return value is not used.
			OAuthFlow.p (oauth, request, false);
		}
	}
}
