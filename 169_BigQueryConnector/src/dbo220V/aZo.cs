/*
 * Prepares OAuth parameters. JR copies a configured Scope, lets esq.x fill in the rest and then
 * falls back to the BigQuery and Drive scopes. When IsEvdeFenOAuth is true and oauth_use_jwt is
 * not, JR also rejects any scope outside embeddedAppScopes. JW delegates to esq.q and always
 * returns true.
 */
using System;

namespace dbo220V
{
	internal class aZo : aZj
	{
		/// <summary>
		/// The only scopes allowed when the embedded OAuth app is in use.
		/// </summary>
		private static string[] embeddedAppScopes;

		static aZo()
		{
			string[] scopes = new string[] { "https://www.googleapis.com/auth/bigquery", "https://www.googleapis.com/auth/drive" };
			aZo.embeddedAppScopes = scopes;
		}

		protected internal override void JR(kdZ parameters)
		{
			if (!Uv.QK(this.v.Yg("Scope")))
			{
				parameters.RV("scope", this.v.Yg("Scope"));
			}
			esq.x(parameters);
			// The default is applied after esq.x, so it is used only when neither the Scope
			// setting nor esq.x supplied a scope.
			if (Uv.QK(parameters.nB("scope")))
			{
				parameters.RV("scope", "https://www.googleapis.com/auth/bigquery https://www.googleapis.com/auth/drive");
			}
			bool isEmbeddedApp = Uv.Cj(parameters.nB("IsEvdeFenOAuth"), false);
			bool usesJwt = Uv.Cj(parameters.nB("oauth_use_jwt"), false);
			if (!isEmbeddedApp || usesJwt)
			{
				return;
			}
			// Scopes are split on spaces and trimmed before lookup, and a single unlisted scope
			// makes the whole call throw.
			string[] scopes = Uv.Nu(parameters.nB("scope"), " ");
			for (int i = 0; i < scopes.Length; i++)
			{
				string scope = scopes[i];
				if (!Uv.ss(aZo.embeddedAppScopes, scope.Trim(), false))
				{
					throw new lj("GoogleBigQuery", string.Concat("Scope ", scope, " is not authorized for the embedded OAuth app. Please create your own app."));
				}
			}
		}

		protected internal override bool JW(kdZ parameters)
		{
			esq.q(parameters);
			return true;
		}
	}
}
