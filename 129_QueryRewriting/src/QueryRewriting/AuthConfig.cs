/*
 * Picks the authentication mode from the connection parameters (Basic, an event-collector token,
 * or an access token in all other cases). It then declares which connection properties apply to
 * that mode and normalizes server URLs. Initialize must run before OnAuthenticated, because the
 * later property checks read the AuthenticationType and useEventCollectorToken that Initialize
 * sets.
 */
using System;

namespace QueryRewriting
{
	internal class AuthConfig : AuthenticatorBase
	{
		public override void Initialize(OAuthContext context, ConnectionParams parameters, ResultRecord record)
		{
			bool flag = Compare.sm(parameters.ET(AuthConfig.feg), "Basic");
			if (flag)
			{
				base.AuthenticationType = AuthenticatorBase.AuthMode.Basic;
			}
			else
			{
				flag = Compare.sm(parameters.ET(AuthConfig.feg), "HTTPEventCollectorToken");
				if (flag)
				{
					this.useEventCollectorToken = true;
					base.AuthenticationType = AuthenticatorBase.AuthMode.AccessToken;
					// In event-collector mode the HTTPEventCollectorToken value is also stored in
					// the record under the accesstoken key.
					record.aC("accesstoken", parameters.ET("HTTPEventCollectorToken"));
				}
				else
				{
					// Any value other than the two named ones falls through to plain access-token
					// mode.
					base.AuthenticationType = AuthenticatorBase.AuthMode.AccessToken;
				}
			}
			this.context = context;
			base.Initialize(context, parameters, record);
		}

		public override void OnAuthenticated()
		{
			this.HasPropertyOr("user", base.AuthenticationType == AuthenticatorBase.AuthMode.Basic);
			this.HasPropertyOr("password", base.AuthenticationType == AuthenticatorBase.AuthMode.Basic);
			this.HasPropertyWithMode("url", true, true);
			// The accesstoken condition holds only in plain access-token mode. In event-collector
			// mode the token is governed by the HTTPEventCollectorToken property below instead.
			this.HasPropertyOr("accesstoken", base.AuthenticationType == AuthenticatorBase.AuthMode.AccessToken && !this.useEventCollectorToken);
			this.HasProperty("RowScanDepth");
			this.HasProperty("TypeDetectionScheme");
			this.HasProperty("accesstoken");
			this.HasPropertyOr("HTTPEventCollectorToken", this.useEventCollectorToken);
			this.HasPropertyResolved(AuthConfig.IncludeInternalFieldsKey, false, null, false, "false");
			this.HasProperty(AuthConfig.UseJobsKey);
			// The authscheme output is set only in plain access-token mode, never for Basic or
			// event-collector mode.
			bool flag = base.AuthenticationType == AuthenticatorBase.AuthMode.AccessToken && !this.useEventCollectorToken;
			if (flag)
			{
				this.outputSettings.aC("authscheme", "accesstoken");
			}
		}

		protected internal override string NormalizeUrl(string text, bool remoteIsServer)
		{
			string result;
			bool flag = !remoteIsServer;
			if (flag)
			{
				result = text;
			}
			else
			{
				bool flag2 = !text.StartsWith("http://") && !text.StartsWith("https://");
				if (flag2)
				{
					text = "https://" + text;
				}
				bool flag3 = !text.EndsWith("/");
				if (flag3)
				{
					text += "/";
				}
				result = text;
			}
			return result;
		}

		private OAuthContext context;

		/// <summary>
		/// Set only by Initialize when the auth parameter names the event-collector token.
		/// OnAuthenticated reads it.
		/// </summary>
		private bool useEventCollectorToken = false;

		public static string UseJobsKey = "UseJobs";

		public static string IncludeInternalFieldsKey = "IncludeInternalFields";

		public AuthConfig() : base()
		{
		}
	}
}
