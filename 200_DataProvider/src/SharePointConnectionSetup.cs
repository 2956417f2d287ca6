/*
 * Copies connection options into the request properties used for SharePoint calls, renaming some
 * and filling defaults. A site url is required. The auth scheme is uppercased, OAuth is rejected
 * and KERBEROSDELEGATION is mapped to PROPRIETARY. For online editions, or on-premise ones using
 * federated sign-on, credentials are required and an auth cookie is fetched or reused. Cookies are
 * kept on the connection as _persist_authcookie and _persist_expires. GetCookieState decides from
 * the stored expiry whether a new one must be fetched.
 */
using System;

namespace DataProvider
{
	internal class SharePointConnectionSetup
	{
		public static void ApplyConnectionSettings(RequestContext connection, AttributeCollection2 properties, ConnectionContext connectionProperties)
		{
			bool flag = !StringUtil.vO(connectionProperties.GetConnectionOption("url"));
			if (flag)
			{
				properties.XP("siteurl", connectionProperties.GetConnectionOption("url"));
			}
			else
			{
				throw SharePointMessages.CreateException("SharePoint Exception", "The site URL cannot be empty.", new object[0]);
			}
			// stsurl and user come from the connection only when the properties have no value of
			// their own, so a request value wins.
			flag = (!StringUtil.vO(properties.Lf("stsurl")) || StringUtil.vO(connectionProperties.GetConnectionOption("stsurl")));
			if (!flag)
			{
				properties.XP("stsurl", connectionProperties.GetConnectionOption("stsurl"));
			}
			flag = (!StringUtil.vO(properties.Lf("user")) || StringUtil.vO(connectionProperties.GetConnectionOption("user")));
			if (!flag)
			{
				properties.XP("user", connectionProperties.GetConnectionOption("user"));
			}
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("ssodomain"));
			if (!flag)
			{
				properties.XP("ssodomain", connectionProperties.GetConnectionOption("ssodomain"));
			}
			// UseSSO reflects IsFederatedAuth. The same result later lets online connections skip
			// the user and password requirement.
			bool value = SharePointConnectionSetup.IsFederatedAuth(connectionProperties);
			properties.XP("UseSSO", StringUtil.vI(value));
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("authscheme"));
			if (!flag)
			{
				string text = connectionProperties.GetConnectionOption("authscheme").ToUpper();
				flag = text.Equals("OAUTH");
				if (flag)
				{
					throw SharePointMessages.CreateException("SharePoint Exception", "AuthScheme=OAuth is only supported on Sharepoint Online and when Schema=REST.", new object[0]);
				}
				flag = text.Equals("KERBEROSDELEGATION");
				if (flag)
				{
					text = "PROPRIETARY";
				}
				properties.XP("authscheme", text);
			}
			// Records whether a password exists, either already in properties or copied from the
			// connection. The online credential check needs both a user and this.
			bool flag2 = false;
			flag = StringUtil.vO(properties.Lf("password"));
			if (!flag)
			{
				flag2 = true;
			}
			else
			{
				flag = StringUtil.vO(connectionProperties.GetConnectionOption("password"));
				if (!flag)
				{
					properties.XP("password", connectionProperties.GetConnectionOption("password"));
					flag2 = true;
				}
			}
			flag = !StringUtil.tA(properties.Lf("authscheme"), "NONE");
			if (!flag)
			{
				properties.XP("authscheme", "NONE");
			}
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("kerberosspn"));
			if (!flag)
			{
				properties.XP("kerberosspn", connectionProperties.GetConnectionOption("kerberosspn"));
			}
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("accesstoken"));
			if (!flag)
			{
				properties.XP("accesstoken", connectionProperties.GetConnectionOption("accesstoken"));
			}
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("oauthclientid"));
			if (!flag)
			{
				properties.XP("client_id", connectionProperties.GetConnectionOption("oauthclientid"));
			}
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("oauthclientsecret"));
			if (!flag)
			{
				properties.XP("client_secret", connectionProperties.GetConnectionOption("oauthclientsecret"));
			}
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("CallbackUrl"));
			if (!flag)
			{
				properties.XP("CallbackUrl", connectionProperties.GetConnectionOption("CallbackUrl"));
			}
			// FolderOption defaults to RecursiveAll when the connection sets none.
			flag = !StringUtil.vO(connectionProperties.GetConnectionOption("FolderOption"));
			if (!flag)
			{
				properties.XP("FolderOption", "RecursiveAll");
			}
			else
			{
				properties.XP("FolderOption", connectionProperties.GetConnectionOption("FolderOption"));
			}
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("ntlmv2auth"));
			if (!flag)
			{
				bool flag4 = StringUtil.tX(connectionProperties.GetConnectionOption("ntlmv2auth"), false);
				flag = !flag4;
				if (!flag)
				{
					properties.XP("usentlmv2", "false");
				}
				else
				{
					properties.XP("usentlmv2", "true");
				}
			}
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("usedisplaynames"));
			if (!flag)
			{
				properties.XP("usedisplaynames", connectionProperties.GetConnectionOption("usedisplaynames"));
			}
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("_subsite"));
			if (!flag)
			{
				properties.XP("_subsite", connectionProperties.GetConnectionOption("_subsite"));
			}
			// Runs after the options above are in place, and before ConnectionId and the edition
			// handling.
			ConnectionHelper.BuildConnectionProperties(properties, connectionProperties);
			string text2 = connectionProperties.GetConnectionOption("_userconnection");
			flag = StringUtil.vO(text2);
			if (!flag)
			{
				properties.XP("ConnectionId", text2);
			}
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("isofflinetestrequest"));
			if (!flag)
			{
				properties.XP("isofflinetestrequest", connectionProperties.GetConnectionOption("isofflinetestrequest"));
			}
			flag = StringUtil.vO(connectionProperties.GetConnectionOption("sharepointedition"));
			if (!flag)
			{
				string text3 = connectionProperties.GetConnectionOption("authscheme");
				string str = connectionProperties.GetConnectionOption("sharepointedition").ToLower();
				// The edition is lowercased and stripped of spaces, so "SharePoint Online" becomes
				// "sharepointonline".
				str = str.Replace(" ", "");
				properties.XP("edition", str);
				flag = (str.Equals("sharepointonpremise") && (StringUtil.tA(text3, "ADFS") || StringUtil.tX(connectionProperties.GetConnectionOption("usesso"), false)));
				// The block below runs for sharepointonline or online, and for sharepointonpremise
				// when authscheme tA-matches ADFS or usesso is set through tX.
				flag = (!str.Equals("sharepointonline") && !str.Equals("online") && !flag);
				if (!flag)
				{
					// This test uses the raw authscheme option, not the uppercased value written
					// earlier; when it fails, the scheme becomes BASIC.
					flag = (!StringUtil.vO(text3) && !StringUtil.tA(text3, "NTLM"));
					if (!flag)
					{
						properties.XP("authscheme", "BASIC");
					}
					flag = (value || (!StringUtil.vO(connectionProperties.GetConnectionOption("user")) && flag2));
					if (!flag)
					{
						throw SharePointMessages.CreateException("SharePoint Exception", "You must either set an auth cookie or specify a username and password to connect to SharePoint Online.", new object[0]);
					}
					properties.XP("SSOLoginUrl", connectionProperties.GetConnectionOption("SSOLoginUrl"));
					properties.XP("SSOProperties", connectionProperties.GetConnectionOption("SSOProperties"));
					SharePointConnectionSetup.ApplyCookieSettings(connection, properties, connectionProperties);
				}
			}
		}
		public static void ApplyCookieSettings(RequestContext connection, AttributeCollection2 properties, ConnectionContext connectionProperties)
		{
			// A cookie is fetched only when the state is "old". Otherwise the persisted cookie is
			// reused unchanged.
			bool flag = !SharePointConnectionSetup.GetCookieState(connection).Equals("old");
			if (!flag)
			{
				CookieFetcher fetcher = new CookieFetcher();
				fetcher.Fetch(connection, properties);
				// Each value is stored in properties and persisted on the connection. A failure
				// names the option it was writing.
				try
				{
					properties.XP("cookies", fetcher.AuthCookie);
					connectionProperties.SetConnectionOption("_persist_authcookie", fetcher.AuthCookie);
				}
				catch (Exception)
				{
					throw SharePointMessages.CreateException("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", new object[]
					{
						"_persist_authcookie",
						fetcher.AuthCookie
					});
				}
				try
				{
					properties.XP("expires", fetcher.Expires);
					connectionProperties.SetConnectionOption("_persist_expires", fetcher.Expires);
				}
				catch (Exception)
				{
					throw SharePointMessages.CreateException("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", new object[]
					{
						"_persist_expires",
						fetcher.Expires
					});
				}
				return;
			}
			properties.XP("cookies", connectionProperties.GetConnectionOption("_persist_authcookie"));
		}
		/// <summary>
		/// Returns "new" only when the stored expiry is more than 30 minutes ahead of now, in
		/// minutes since the Unix epoch. An expiry 25 minutes ahead, or no stored value, gives
		/// "old". A non-numeric stored value makes long.Parse throw.
		/// </summary>
		public static string GetCookieState(RequestContext context)
		{
			ConnectionContext connection = (ConnectionContext)context.Lk("connection");
			string result = "old";
			bool flag = !StringUtil.vO(connection.GetConnectionOption("_persist_expires"));
			if (flag)
			{
				long num = long.Parse(connection.GetConnectionOption("_persist_expires"));
				long num2 = (long)TimeSpan.FromTicks(DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks).TotalMinutes;
				flag = (num - num2 > 30L);
				if (flag)
				{
					result = "new";
				}
				else
				{
					result = "old";
				}
			}
			return result;
		}
		/// <summary>
		/// True when authscheme tA-matches any of the four listed scheme names, or when usesso is
		/// set through tX.
		/// </summary>
		public static bool IsFederatedAuth(IDatabase database)
		{
			string value = database.GetConnectionOption("authscheme");
			bool cond = StringUtil.tA(value, "ADFS") || StringUtil.tA(value, "OneLogin") || StringUtil.tA(value, "OKTA") || StringUtil.tA(value, "PingFederate") || StringUtil.tX(database.GetConnectionOption("usesso"), false);
			return cond;
		}
	}
}
