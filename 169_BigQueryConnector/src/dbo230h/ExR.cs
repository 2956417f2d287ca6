/*
 * Prepares the OAuth parameters. It copies a Scope setting into the parameters, lets EWj fill
 * them, and falls back to both AuthorizedScopes. For the embedded app without JWT, it rejects any
 * scope outside that list.
 */
using System;
using System.Management;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.CompilerServices;

namespace dbo230h
{
	internal class ExR : Exu
	{
		private static string[] AuthorizedScopes = new string[]
		{
			"https://www.googleapis.com/auth/bigquery",
			"https://www.googleapis.com/auth/drive"
		};
		
		protected internal override void Mx()
		{
			bool flag = !aa.SZ(this.eks.fD("Scope"));
			if (flag)
			{
				this.ekq.nD("scope", this.eks.fD("Scope"));
			}
			this.EWj.c(this.ekq);
			flag = aa.SZ(this.ekq.Ca("scope"));
			if (flag)
			{
				// The default is the two AuthorizedScopes joined by a space.
				this.ekq.nD("scope", "https://www.googleapis.com/auth/bigquery https://www.googleapis.com/auth/drive");
			}
			bool embeddedApp = aa.Pg(this.ekq.Ca("IsEvdeFenOAuth"), false);
			bool useJwt = aa.Pg(this.ekq.Ca("oauth_use_jwt"), false);
			flag = (!embeddedApp || useJwt);
			if (!flag)
			{
				// Scopes are split on spaces and trimmed, and the first one outside the list
				// throws PP.
				string[] scopes = aa.BR(this.ekq.Ca("scope"), " ");
				for (int i = 0; i < scopes.Length; i++)
				{
					string scope = scopes[i];
					flag = !aa.EQ(ExR.AuthorizedScopes, scope.Trim(), false);
					if (flag)
					{
						throw new PP("GoogleBigQuery", "Scope " + scope + " is not authorized for the embedded OAuth app. Please create your own app.");
					}
				}
			}
		}
		
		protected internal override bool Lo(Kqf settings)
		{
			this.EWj.X(settings);
			return true;
		}
	}
}
