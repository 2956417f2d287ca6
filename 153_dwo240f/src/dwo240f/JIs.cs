using System;
using MelmeTro;

namespace dwo240f
{
	/// <summary>
	/// This class prepares the connection settings for the SharePoint adapter.
	/// </summary>
	internal class JIs
	{
		public static void w(RSBContext context, RSBItem pOutput, fk pConfig)
		{
			// Validate required parameters
			if (!LA.Gh(pConfig.Wu("url")))
			{
				pOutput.SetAttr("siteurl", pConfig.Wu("url"));
			}
			else
			{
				throw VAB.y("SharePoint Exception", "The site URL cannot be empty.");
			}

			// Url of the IdP's STS endpoint
			if (LA.Gh(pOutput.GetAttr("stsurl")) && !LA.Gh(pConfig.Wu("stsurl")))
			{
				pOutput.SetAttr("stsurl", pConfig.Wu("stsurl"));
			}

			//STS username
			if (LA.Gh(pOutput.GetAttr("user")) && !LA.Gh(pConfig.Wu("user")))
			{
				pOutput.SetAttr("user", pConfig.Wu("user"));
			}

			//Optional DOMAIN for the STS
			if (!LA.Gh(pConfig.Wu("ssodomain")))
			{
				pOutput.SetAttr("ssodomain", pConfig.Wu("ssodomain"));
			}

			// Try SSO authentication
			bool useSSO = j(pConfig);
			pOutput.SetAttr("UseSSO", LA.Gi(useSSO));

			//Auth Scheme
			if (!LA.Gh(pConfig.Wu("authscheme")))
			{
				var authScheme = pConfig.Wu("authscheme").ToUpper();
				if (authScheme.Equals("OAUTH"))
				{
					throw VAB.y("SharePoint Exception", "AuthScheme=OAuth is only supported on Sharepoint Online and when Schema=REST.");
				}

				// Kerberos delegation uses the proprietary scheme
				if (authScheme.Equals("KERBEROSDELEGATION")) 
				{
					authScheme = "PROPRIETARY"; 
				}
				
				pOutput.SetAttr("authscheme", authScheme);
			}

			//STS password
			bool hasPassword = false;
			if (!LA.Gh(pOutput.GetAttr("password")))
			{
				hasPassword = true;
			}
			else
			{
				if (!LA.Gh(pConfig.Wu("password")))
				{
					pOutput.SetAttr("password", pConfig.Wu("password"));
					hasPassword = true;
				}
			}

			bool selfAuth = false;
			if (LA.NL(pOutput.GetAttr("authscheme"), "NONE"))
			{
				pOutput.SetAttr("authscheme", "NONE");
				selfAuth = true;
			}

			//Proprietary Kerberos SPN
			if (!LA.Gh(pConfig.Wu("kerberosspn")))
			{
				pOutput.SetAttr("kerberosspn", pConfig.Wu("kerberosspn"));
			}

			//OAuth AccessToken
			if (!LA.Gh(pConfig.Wu("accesstoken")))
			{
				pOutput.SetAttr("accesstoken", pConfig.Wu("accesstoken"));
			}

			//OAuth Client Id
			if (!LA.Gh(pConfig.Wu("oauthclientid")))
			{
				pOutput.SetAttr("client_id", pConfig.Wu("oauthclientid"));
			}

			//OAuth Client Secret
			if (!LA.Gh(pConfig.Wu("oauthclientsecret")))
			{
				pOutput.SetAttr("client_secret", pConfig.Wu("oauthclientsecret"));
			}

			//OAuth Callback URL
			if (!LA.Gh(pConfig.Wu("CallbackUrl")))
			{
				pOutput.SetAttr("CallbackUrl", pConfig.Wu("CallbackUrl"));
			}

			//Recursively retrieve files in all subfolders    
			if (LA.Gh(pConfig.Wu("FolderOption")))
			{
				pOutput.SetAttr("FolderOption", "RecursiveAll");
			}
			else
			{
				pOutput.SetAttr("FolderOption", pConfig.Wu("FolderOption"));
			}

			//SharePoint2010 NTLMv2 support
			if (!LA.Gh(pConfig.Wu("usentlmv2")))
			{
				bool usenltmv2 = LA.LS(pConfig.Wu("usentlmv2"), false);
				if (usenltmv2)
				{
					pOutput.SetAttr("usentlmv2", "false");
				}
				else
				{
					pOutput.SetAttr("usentlmv2", "true");
				}
			}

			//SharePoint display names bool
			if (!LA.Gh(pConfig.Wu("usedisplaynames")))
			{
				pOutput.SetAttr("usedisplaynames", pConfig.Wu("usedisplaynames"));
			}

			//Subsite selection
			if (!LA.Gh(pConfig.Wu("_subsite")))
			{
				pOutput.SetAttr("_subsite", pConfig.Wu("_subsite"));
			}
			IO.a(pOutput, pConfig);

			String cxnId = pConfig.Wu("_userconnection");
			if (!LA.Gh(cxnId))
			{
				pOutput.SetAttr("ConnectionId", cxnId);
			}

			//isOfflineTestRequest
			if (!LA.Gh(pConfig.Wu("isofflinetestrequest")))
			{
				pOutput.SetAttr("isofflinetestrequest", pConfig.Wu("isofflinetestrequest"));
			}

			//SP2010/SP2013/SP2016/SharePointOnline
			if (!LA.Gh(pConfig.Wu("sharepointedition")))
			{
				var authScheme = pConfig.Wu("authscheme");
				var spedition = pConfig.Wu("sharepointedition").ToLower();
				spedition = spedition.Replace(" ", "");

				pOutput.SetAttr("edition", spedition);

				bool onPremSSO = spedition.Equals("sharepointonpremise") && (LA.NL(authScheme, "ADFS") || LA.LS(pConfig.Wu("usesso"), false));

				if (spedition.Equals("sharepointonline") || spedition.Equals("online") || onPremSSO)
				{
					// Default to basic authentication for online sites.
					if (LA.Gh(authScheme) || LA.NL(authScheme, "NTLM"))
					{
						pOutput.SetAttr("authscheme", "BASIC");
					}

					if (!(useSSO || (!LA.Gh(pConfig.Wu("user")) && hasPassword)))
					{
						throw VAB.y("SharePoint Exception", "You must either set an auth cookie or specify a username and password to connect to SharePoint Online.");
					}

					pOutput.SetAttr("SSOLoginUrl", pConfig.Wu("SSOLoginUrl"));

					pOutput.SetAttr("SSOProperties", pConfig.Wu("SSOProperties"));
			
					y(context, pOutput, pConfig);
				}
			}
		}

		/// <summary>
		/// For SharePoint Online, we override the value of Authorization Cookies and Expire DateTime.
		/// </summary>
		/// <param name="context">The context, gives access to the connection parameters.</param>
		/// <param name="pOutput">The output item representing the connection.</param>
		/// <param name="pConfig">The connection holding the connection properties specified by the user.</param>
		public static void y(RSBContext context, RSBItem pOutput, fk pConfig)
		{
			if (i(context).Equals("old"))
			{
				JIJ OAuthProvider = new JIJ();
				OAuthProvider.i(context, pOutput);
				try
				{
					pOutput.SetAttr("cookies", OAuthProvider.dhy);
					pConfig.Js("_persist_authcookie", OAuthProvider.dhy);
				} 
				catch (Exception e) 
				{
					throw VAB.y("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}",
							"_persist_authcookie", OAuthProvider.dhy);
				}
				try
				{
					pOutput.SetAttr("expires", OAuthProvider.g);
					pConfig.Js("_persist_expires", OAuthProvider.g);
				}
				catch (Exception e)
				{
					throw VAB.y("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}",
							"_persist_expires", OAuthProvider.g);
				}
			}
			else
			{
				pOutput.SetAttr("cookies", pConfig.Wu("_persist_authcookie"));
			}
		}

		/// <summary>
		/// Outputs the 'old' or 'new' flow result based on auth cookie and auth cookie expiration
		/// </summary>
		/// <returns>The results of the OAuth flow check</returns>
		/// <param name="context">The context object, provides access to connection params</param>
		public static string i(RSBContext context)
		{
			fk pConfig = (fk)context.GetObject("connection");
			String flowresult = "old";
			if (!LA.Gh(pConfig.Wu("_persist_expires")))
			{
				long oldcookieexpires = long.Parse(pConfig.Wu("_persist_expires"));
				long utcdatetimeminutes = (long)System.TimeSpan.FromTicks((DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks)).TotalMinutes;

				if (oldcookieexpires - utcdatetimeminutes > 30L)
				{
					flowresult = "new";
				}
				else
				{
					flowresult = "old"; //authcookie expiration date has passed or within threshold of 30 minutes
				}
			}
			return flowresult;
		}

		/// <summary>
		/// Determines whether SSO authentication should be attempted.
		/// </summary>
		public static bool j(kE ps)
		{
			string authScheme = ps.Wu("authscheme");
			bool trySSO = LA.NL(authScheme, "ADFS")
				|| LA.NL(authScheme, "OneLogin")
				|| LA.NL(authScheme, "OKTA")
				|| LA.NL(authScheme, "PingFederate")
				|| LA.LS(ps.Wu("usesso"), false);
			return trySSO;
		}
	}
}
