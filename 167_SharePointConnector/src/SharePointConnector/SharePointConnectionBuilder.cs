/*
 * Copies connection settings from a ClientConnection into a PropertyBag, validating and defaulting
 * them along the way. For SharePoint Online, and for on-premise with ADFS or usesso, it requires
 * either SSO or a user and password, then loads auth cookies. ApplyAuthCookies reuses the
 * persisted cookie when GetCookieFreshness reports "new". Otherwise it obtains a fresh cookie
 * through ConnectionCookieSetter and persists it and its expiry on the connection.
 * UsesFederatedSso tells whether the scheme property names a federated provider or usesso is true.
 */
using System;

namespace SharePointConnector
{
	internal class SharePointConnectionBuilder
	{
		/// <summary>
		/// The order of steps matters here. passwordSet must be settled before the edition check
		/// reads it, and authscheme can be written three times: from the scheme parameter, by the
		/// "NONE" override, and finally by "BASIC" in the Online branch.
		/// </summary>
		public static void ApplyConnectionSettings(IRequestContext context, PropertyBag properties, ClientConnection connection)
		{
			bool sharepointEdition_OnlineOrOnPremise;

			#region Validate Parameters and Set Defaults
			// Becomes true if the bag already held a password or the connection supplied one. The
			// Online credential check depends on it.
			bool passwordSet = false;

			// Set URL
			if (!StringHelper.hY(connection.wR("url")))
			{
				properties.bl("siteurl", connection.wR("url"));
			}
			else
			{
				throw ErrorFactory.x("SharePoint Exception", String.Format("The site URL cannot be empty."), new object[0]);
			}

			// stsurl and user are copied only when the bag has no value yet, so values already in
			// the bag take precedence.
			if (StringHelper.hY(properties.vR("stsurl")) && !StringHelper.hY(connection.wR("stsurl")))
			{
				properties.bl("stsurl", connection.wR("stsurl"));
			}

			if (StringHelper.hY(properties.vR("user")) && !StringHelper.hY(connection.wR("user")))
			{
				properties.bl("user", connection.wR("user"));
			}

			if (!StringHelper.hY(connection.wR("ssodomain")))
			{
				properties.bl("ssodomain", connection.wR("ssodomain"));
			}

			bool useSso = SharePointConnectionBuilder.UsesFederatedSso(connection);
			properties.bl("UseSSO", StringHelper.Pz(useSso));
			// The scheme is upper-cased before it is compared. OAUTH is rejected outright, and
			// KERBEROSDELEGATION is stored as PROPRIETARY.
			if (!StringHelper.hY(connection.wR(ODBCm2.Parameters.LKD)))
			{
				// Set Authscheme
				string authScheme = connection.wR(ODBCm2.Parameters.LKD).ToUpper();
				if(authScheme.Equals("OAUTH"))
                {
					throw ErrorFactory.x("SharePoint Exception", "AuthScheme=OAuth is only supported on Sharepoint Online and when Schema=REST.", new object[0]);
                }
				if (authScheme.Equals("KERBEROSDELEGATION"))
				{
					authScheme = "PROPRIETARY";
				}
				properties.bl("authscheme", authScheme);
			}

			if (!StringHelper.hY(properties.vR("password")))
			{
				passwordSet = true;
			} else
            {
				if (!StringHelper.hY(connection.wR("password")))
				{
					properties.bl("password", connection.wR("password"));
					passwordSet = true;
				}
			}

			// This check reads the bag, not the connection.
			if (StringHelper.Ko(properties.vR(ODBCm2.Parameters.LKD), "NONE"))
			{
				properties.bl("authscheme", "NONE");
			}
			if (!StringHelper.hY(connection.wR("kerberosspn")))
			{
				properties.bl("kerberosspn", connection.wR("kerberosspn"));
			}
			if (!StringHelper.hY(connection.wR("accesstoken")))
			{
				properties.bl("accesstoken", connection.wR("accesstoken"));
			}
			if (!StringHelper.hY(connection.wR("oauthclientid")))
			{
				properties.bl("client_id", connection.wR("oauthclientid"));
			}
			if (!StringHelper.hY(connection.wR("oauthclientsecret")))
			{
				properties.bl("client_secret", connection.wR("oauthclientsecret"));
			}
			if (!StringHelper.hY(connection.wR("CallbackUrl")))
			{
				properties.bl("CallbackUrl", connection.wR("CallbackUrl"));
			}
			// FolderOption defaults to "RecursiveAll" when it is not given.
			if (StringHelper.hY(connection.wR("FolderOption")))
			{
				properties.bl("FolderOption", "RecursiveAll");
			}
			else
			{
				properties.bl("FolderOption", connection.wR("FolderOption"));
			}
			if (!StringHelper.hY(connection.wR("UseNTLMv2")))
			{
				// The value is reduced to either "true" or "false" before it is stored.
				bool isNtlmv2 = StringHelper.Kq(connection.wR("UseNTLMv2"), false);
				if (!isNtlmv2)
				{
					properties.bl("usentlmv2", "false");
				}
				else
				{
					properties.bl("usentlmv2", "true");
				}
			}
			if (!StringHelper.hY(connection.wR("usedisplaynames")))
			{
				properties.bl("usedisplaynames", connection.wR("usedisplaynames"));
			}
			if (!StringHelper.hY(connection.wR("_subsite")))
			{
				properties.bl("_subsite", connection.wR("_subsite"));
			}
			Capabilities.G(properties, connection);
			string connectionId = connection.wR("_userconnection");
			if (!StringHelper.hY(connectionId))
			{
				properties.bl("ConnectionId", connectionId);
			}
			if (!StringHelper.hY(connection.wR("isofflinetestrequest")))
			{
				properties.bl("isofflinetestrequest", connection.wR("isofflinetestrequest"));
			}

			var SchemaType_SharepointOnPremise_Or_OtherNTLM = String.Empty;
			if (!StringHelper.hY(connection.wR("sharepointedition")))
			{
				SchemaType_SharepointOnPremise_Or_OtherNTLM = connection.wR(ODBCm2.Parameters.KmS);
				// The edition is lower-cased and stripped of spaces, so "SharePoint Online"
				// becomes "sharepointonline".
				var sharepointEdition = connection.wR("sharepointedition").ToLower();
				sharepointEdition = sharepointEdition.Replace(" ", "");
				properties.bl("edition", sharepointEdition);
				// An on-premise edition follows the Online path when the scheme property is ADFS
				// or usesso is true.
				sharepointEdition_OnlineOrOnPremise = (sharepointEdition.Equals("sharepointonpremise") && (StringHelper.Ko(SchemaType_SharepointOnPremise_Or_OtherNTLM, "ADFS") || StringHelper.Kq(connection.wR("usesso"), false)));

				if (sharepointEdition.Equals("sharepointonline") || sharepointEdition.Equals("online") || sharepointEdition_OnlineOrOnPremise)
				{
					// An empty or NTLM scheme is replaced by BASIC on this path.
					if (StringHelper.hY(SchemaType_SharepointOnPremise_Or_OtherNTLM) || StringHelper.Ko(SchemaType_SharepointOnPremise_Or_OtherNTLM, "NTLM")) 
					{
						properties.bl("authscheme", "BASIC");
					}
					// Throws unless SSO is in use or a user is present on the connection and a
					// password is set. For example, a user with no password anywhere fails here.
					if (!(useSso || (!StringHelper.hY(connection.wR("user")) && passwordSet)))
					{
						throw ErrorFactory.x("SharePoint Exception", String.Format("You must either set an auth cookie or specify a username and password to connect to SharePoint Online."), new object[0]);
					}
					properties.bl("SSOLoginUrl", connection.wR("SSOLoginUrl"));
					properties.bl("SSOProperties", connection.wR("SSOProperties"));
					SharePointConnectionBuilder.ApplyAuthCookies(context, properties, connection);
				}
			}
			#endregion
		}

		#region SSO Connection
		/// <summary>
		/// When the stored cookie is not fresh, a new one is obtained and written to the bag as
		/// "cookies" and "expires", and persisted on the connection. A failure while storing either
		/// value is rethrown naming the property and value.
		/// </summary>
		public static void ApplyAuthCookies(IRequestContext context, PropertyBag properties, ClientConnection connection)
		{
			string identityversion = SharePointConnectionBuilder.GetCookieFreshness(context);
			if (StringHelper.Ko(identityversion, "old"))
			{
				var cookieSetter = new ConnectionCookieSetter();
				// Exceptions from ApplyConnectionCookie itself are not wrapped.
				cookieSetter.ApplyConnectionCookie(context, properties);
				try
				{
					properties.bl("cookies", cookieSetter.cookieValue);
					connection.Tz("_persist_authcookie", cookieSetter.cookieValue);
				}
				catch (Exception)
				{
					throw ErrorFactory.x("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", new object[] { "_persist_authcookie", cookieSetter.cookieValue });
				}

				try
				{
					properties.bl("expires", cookieSetter.cookieExpires);
					connection.Tz("_persist_expires", cookieSetter.cookieExpires);
				}
				catch (Exception)
				{
					throw ErrorFactory.x("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", new object[] { "_persist_expires", cookieSetter.cookieExpires });
				}

			}
			else
			{
				properties.bl("cookies", connection.wR("_persist_authcookie"));
			}

		}

		/// <summary>
		/// The connection is taken from the context entry "connection". With no stored expiry the
		/// result is "old". Otherwise the expiry, read as minutes since the Unix epoch, must be
		/// more than 30 minutes ahead: an expiry of 1000 against 960 now gives "new", while against
		/// 970 it gives "old". A non-numeric expiry makes long.Parse throw.
		/// </summary>
		public static string GetCookieFreshness(IRequestContext context)
		{
			ClientConnection connection = (ClientConnection)context.Yl("connection");
			string toret = "old";
			if (!StringHelper.hY(connection.wR("_persist_expires")))
			{
				long c2 = long.Parse(connection.wR("_persist_expires"));
				long c3 = (long)TimeSpan.FromTicks(DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks).TotalMinutes;
				if (c2 - c3 > 30)
				{
					toret = "new";
				}
				else
				{
					toret = "old";
				}
			}

			return toret;
		}

		public static bool UsesFederatedSso(IDataContext context)
		{
			var scheme = context.wR(ODBCm2.Parameters.KmS);
			// The scheme must match ADFS, OneLogin, OKTA or PingFederate; otherwise usesso must
			// read as true, with false as the default.
			bool isNTLM = (StringHelper.Ko(scheme, "ADFS") || StringHelper.Ko(scheme, "OneLogin") ||
				StringHelper.Ko(scheme, "OKTA") || StringHelper.Ko(scheme, "PingFederate") || StringHelper.Kq(context.wR("usesso"), false));
			return isNTLM;
		}
		#endregion
	}
}
