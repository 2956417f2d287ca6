/*
 * Checks the request's token-exchange settings, then builds the OAuth state and starts the token
 * flow. The access_token_url value is required. Version, sign method, grant type, proxy and
 * firewall values must either satisfy Kp or match one of the listed literals through tQ. The first
 * failed check throws ConfigurationException, so later checks and the flow never run. After
 * validation, an IAssertionSettings object from IAssertionSettings.VZ gets defaults where Kp holds
 * for its current values. It is then passed to OAuthFlow.t with a mode chosen from authmode, and
 * IsHttpContextAvailable guards the APP path.
 */
using System;
namespace JiraConnector
{
	internal class AccessTokenConfigValidator : ExecutableOperation
	{
		public string DisplayName ()
		{
			string name = "";
			return name;
		}

		/// <summary>
		/// All validation throws happen before IAssertionSettings.VZ builds the OAuth state, so an
		/// invalid request never reaches OAuthFlow.t.
		/// </summary>
		public void Execute (OperationRequest request)
		{
			IAssertionSettings oauth;
			// access_token_url is the only mandatory key here: the check passes only when Kp does
			// not hold for its value.
			bool check = !ConnectionStringParser.Kp (request.NT ("access_token_url"));
			if (!check) {
				throw new ConfigurationException ("access_token_url is required");
			}

			// Optional keys pass when Kp holds for the value or when tQ matches one of the listed
			// literals, e.g. version "2.0" passes and "3.0" throws.
			check = ConnectionStringParser.Kp (request.NT ("version")) || ConnectionStringParser.tQ (request.NT ("version"), "1.0") || ConnectionStringParser.tQ (request.NT ("version"), "2.0");
			if (!check) {
				throw new ConfigurationException ("version should be set to one of these values: 1.0,2.0");
			}

			check = ConnectionStringParser.Kp (request.NT ("sign_method")) || ConnectionStringParser.tQ (request.NT ("sign_method"), "HMAC-SHA1") || ConnectionStringParser.tQ (request.NT ("sign_method"), "PLAINTEXT");
			if (!check) {
				throw new ConfigurationException ("sign_method should be set to one of these values: HMAC-SHA1,PLAINTEXT");
			}

			// Four grant types are listed here, while AccessTokenProvider also accepts SAML_1.
			check = ConnectionStringParser.Kp (request.NT ("grant_type")) || ConnectionStringParser.tQ (request.NT ("grant_type"), "CODE") || ConnectionStringParser.tQ (request.NT ("grant_type"), "PASSWORD") || ConnectionStringParser.tQ (request.NT ("grant_type"), "CLIENT") || ConnectionStringParser.tQ (request.NT ("grant_type"), "REFRESH");
			if (!check) {
				throw new ConfigurationException ("grant_type should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH");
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

			// Each default below is written only when Kp holds for the value already in the OAuth
			// state, so values carried in from the request are kept.
			oauth = IAssertionSettings.VZ (request);
			check = !ConnectionStringParser.Kp (oauth.Y ());
			if (!check) {
				oauth.i ("1.0");
			}

			check = !ConnectionStringParser.Kp (oauth.KC ());
			if (!check) {
				oauth.tM ("CODE");
			}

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

			// authmode falls back to APP through tE and is upper-cased, so "app" and "App" both
			// take the APP branch.
			string authMode = ConnectionStringParser.tE (request.NT ("authmode"), "APP").ToUpper ();
			check = !authMode.Equals ("APP");
			if (!check) {
				// In APP mode an active HTTP context is a configuration error and aborts the call
				// before the flow starts.
				check = !IsHttpContextAvailable ();
				if (!check) {
					throw new BatchException ("OAuth", "HTTP context should be null when App mode is set.");
				}

				// The last argument picks the flow variant: 1 for APP mode and 0 for any other
				// authmode. The third argument is false here, while AccessTokenProvider passes
				// true.
				OAuthFlow.t (oauth, request, false, 1);
			} else {
				OAuthFlow.t (oauth, request, false, 0);
			}
		}

		/// <summary>
		/// Looks for an active web request by reflection, so the class needs no compile-time
		/// reference to System.Web. Any exception along the way yields false, for example the
		/// assembly failing to load or Type.GetType returning null so that GetProperty throws.
		/// </summary>
		private bool IsHttpContextAvailable ()
		{
			bool result;
			try {
				System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadWithPartialName ("System.Web");
				byte[] token = assembly.GetName ().GetPublicKeyToken ();
				System.Text.StringBuilder hex = new System.Text.StringBuilder ();
				int index = 0;
				while (index < token.Length) {
					// Formats each public key token byte as two lowercase hex digits, e.g. bytes
					// 0x0A, 0xFF become "0aff", the form the PublicKeyToken part of an
					// assembly-qualified name uses.
					hex.Append (token [index].ToString ("x2"));
					index++;
				}

				// The assembly version is built as Major.Minor.0.0 from the running runtime, e.g.
				// runtime 4.0 gives Version=4.0.0.0.
				string typeName = "System.Web.HttpContext, System.Web, Version=" + System.Environment.Version.Major + "." + System.Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + hex.ToString ();
				System.Type contextType = System.Type.GetType (typeName);
				System.Reflection.PropertyInfo currentProperty = contextType.GetProperty ("Current");
				object current = currentProperty.GetValue ((object)null, (object[])null);
				result = !(current == null);
			} catch (System.Exception) {
				result = false;
			}

			return result;
		}
	}
}
