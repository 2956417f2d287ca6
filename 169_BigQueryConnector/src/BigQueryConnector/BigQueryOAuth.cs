/*
 * Prepares OAuth arguments before a command runs. A connection-level Scope value is copied into
 * the scope argument before OAuthConfig.N processes the arguments, and a scope still empty after
 * that defaults to the two allowedScopes entries joined by a space. ShouldProcessResponse passes
 * each response to OAuthConfig.h and always continues.
 */
using System;
using System.Runtime.Versioning;
using System.Web;
using mj;
using rp;
using rq;
using z;

namespace BigQueryConnector
{
	internal class BigQueryOAuth : BigQueryCommand
	{
		private static string[] allowedScopes = new string[]{"https://www.googleapis.com/auth/bigquery", "https://www.googleapis.com/auth/drive"};

		protected internal override void OnBeforeExecute()
		{
			bool flag = !StringUtils.bJ(this.Connection.Sn("Scope"));
			if (flag)
			{
				this.Arguments.dV("scope", this.Connection.Sn("Scope"));
			}
			OAuthConfig.N(this.Arguments);
			flag = StringUtils.bJ(this.Arguments.qV("scope"));
			if (flag)
			{
				this.Arguments.dV("scope", "https://www.googleapis.com/auth/bigquery https://www.googleapis.com/auth/drive");
			}
			bool isEmbeddedApp = StringUtils.Bv(this.Arguments.qV("IsEvdeFenOAuth"), false);
			bool useJwt = StringUtils.Bv(this.Arguments.qV("oauth_use_jwt"), false);
			// The check applies only when IsEvdeFenOAuth is true and oauth_use_jwt is false. Each
			// space-separated, trimmed scope must appear in allowedScopes, and the first one that
			// does not throws.
			flag = (isEmbeddedApp && !useJwt);
			if (flag)
			{
				string[] scopes = StringUtils.lv(this.Arguments.qV("scope"), " ");
				string[] array = scopes;
				for (int i = 0; i < array.Length; i++)
				{
					string scope = array[i];
					flag = !StringUtils.De(BigQueryOAuth.allowedScopes, scope.Trim(), false);
					if (flag)
					{
						throw new BigQueryException("GoogleBigQuery", "Scope " + scope + " is not authorized for the embedded OAuth app. Please create your own app.");
					}
				}
			}
		}

		protected internal override bool ShouldProcessResponse(ConfigRecord response)
		{
			OAuthConfig.h(response);
			bool result = true;
			return result;
		}
	}
}
