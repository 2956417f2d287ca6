/*
 * Turns connection settings from tB into request properties. R requires a url and fills stsurl and
 * user only when properties lacks them. It sets UseSSO from w, normalises AuthScheme, takes the
 * password from properties or from the connection, and copies optional settings across, with
 * RecursiveAll as the folderoption fallback. For the online edition names, or the on-premise
 * edition used with single sign-on, it may force BASIC. With no authcookie it then requires SSO or
 * a user and password before q obtains cookies. q reuses the persisted cookie when n returns
 * "new"; otherwise it fetches a fresh one through SQc and writes the cookie and expiry back to the
 * connection under _persist_ keys.
 */
using System;

namespace rxo220u
{
	internal class SQY
	{
		public static void R(cef context, cOA properties, tB connection)
		{
			bool hasPassword = false;
			if (!pO.YF(connection.DJ("url")))
			{
				properties.NI("siteurl", connection.DJ("url"));
			}
			else
			{
				throw SGd.R("SharePoint Exception", "The site URL cannot be empty.", new object[0]);
			}
			if (pO.YF(properties.MH("stsurl")) && !pO.YF(connection.DJ("stsurl")))
			{
				properties.NI("stsurl", connection.DJ("stsurl"));
			}
			if (pO.YF(properties.MH("user")) && !pO.YF(connection.DJ("user")))
			{
				properties.NI("user", connection.DJ("user"));
			}
			if (!pO.YF(connection.DJ("ssodomain")))
			{
				properties.NI("ssodomain", connection.DJ("ssodomain"));
			}
			bool useSso = SQY.w(connection);
			properties.NI("UseSSO", pO.Wk(useSso));
			if (!pO.YF(connection.DJ("AuthScheme")))
			{
				// AuthScheme is upper-cased before it is compared, so OAuth and oauth both throw,
				// and KERBEROSDELEGATION is sent as PROPRIETARY.
				string authScheme = connection.DJ("AuthScheme").ToUpper();
				if (authScheme.Equals("OAUTH"))
				{
					throw SGd.R("SharePoint Exception", "AuthScheme=OAuth is only supported on Sharepoint Online and when Schema=REST.", new object[0]);
				}
				if (authScheme.Equals("KERBEROSDELEGATION"))
				{
					authScheme = "PROPRIETARY";
				}
				properties.NI("authscheme", authScheme);
			}
			// A password already in properties wins over the connection's. hasPassword records
			// whether either source supplied one, for the sign-in check further down.
			if (!pO.YF(properties.MH("password")))
			{
				hasPassword = true;
			}
			else if (!pO.YF(connection.DJ("password")))
			{
				properties.NI("password", connection.DJ("password"));
				hasPassword = true;
			}
			if (pO.QN(properties.MH("AuthScheme"), "NONE"))
			{
				properties.NI("authscheme", "NONE");
			}
			if (!pO.YF(connection.DJ("kerberosspn")))
			{
				properties.NI("kerberosspn", connection.DJ("kerberosspn"));
			}
			if (!pO.YF(connection.DJ("accesstoken")))
			{
				properties.NI("accesstoken", connection.DJ("accesstoken"));
			}
			if (!pO.YF(connection.DJ("oauthclientid")))
			{
				properties.NI("client_id", connection.DJ("oauthclientid"));
			}
			if (!pO.YF(connection.DJ("oauthclientsecret")))
			{
				properties.NI("client_secret", connection.DJ("oauthclientsecret"));
			}
			if (!pO.YF(connection.DJ("CallbackUrl")))
			{
				properties.NI("CallbackUrl", connection.DJ("CallbackUrl"));
			}
			if (!pO.YF(connection.DJ("folderoption")))
			{
				properties.NI("folderoption", connection.DJ("folderoption"));
			}
			else
			{
				// Without a folderoption setting, RecursiveAll is used.
				properties.NI("folderoption", "RecursiveAll");
			}
			if (!pO.YF(connection.DJ("UseNTLMv2")))
			{
				bool useNtlmV2 = pO.QH(connection.DJ("UseNTLMv2"), false);
				if (useNtlmV2)
				{
					properties.NI("usentlmv2", "false");
				}
				else
				{
					properties.NI("usentlmv2", "true");
				}
			}
			if (!pO.YF(connection.DJ("usedisplaynames")))
			{
				properties.NI("usedisplaynames", connection.DJ("usedisplaynames"));
			}
			if (!pO.YF(connection.DJ("_subsite")))
			{
				properties.NI("_subsite", connection.DJ("_subsite"));
			}
			IV.f(properties, connection);
			string connectionId = connection.DJ("_userconnection");
			if (!pO.YF(connectionId))
			{
				properties.NI("ConnectionId", connectionId);
			}
			if (!pO.YF(connection.DJ("isofflinetestrequest")))
			{
				properties.NI("isofflinetestrequest", connection.DJ("isofflinetestrequest"));
			}
			if (!pO.YF(connection.DJ("sharepointedition")))
			{
				// Lower-casing and removing spaces makes an edition written with capitals and
				// spaces match its compact form; for example, "Online" becomes "online".
				string edition = connection.DJ("sharepointedition").ToLower();
				edition = edition.Replace(" ", "");
				properties.NI("edition", edition);
				bool onPremiseSso = edition.Equals("sharepointonpremise") && (pO.QN(connection.DJ("AuthScheme"), "ADFS") || pO.QH(connection.DJ("usesso"), false));
				if (edition.Equals("sharepointonline") || edition.Equals("online") || onPremiseSso)
				{
					// For these editions, an empty AuthScheme or NTLM is replaced by BASIC.
					if (pO.YF(connection.DJ("AuthScheme")) || connection.DJ("AuthScheme").Equals("NTLM"))
					{
						properties.NI("authscheme", "BASIC");
					}
					if (pO.YF(connection.DJ("authcookie")))
					{
						// With no auth cookie and SSO off, both a user and a password are
						// required.
						if (!useSso && (pO.YF(connection.DJ("user")) || !hasPassword))
						{
							throw SGd.R("SharePoint Exception", "You must either set an auth cookie or specify a username and password to connect to SharePoint Online.", new object[0]);
						}
						properties.NI("SSOLoginUrl", connection.DJ("SSOLoginUrl"));
						properties.NI("SSOProperties", connection.DJ("SSOProperties"));
						SQY.q(context, properties, connection);
					}
				}
			}
		}

		public static void q(cef context, cOA properties, tB connection)
		{
			if (SQY.n(context).Equals("old"))
			{
				SQc cookieRequest = new SQc();
				cookieRequest.O(context, properties);
				try
				{
					// Each property write has its own try block, so a failure names the _persist_
					// key and the value involved.
					properties.NI("cookies", cookieRequest.H);
					connection.sX("_persist_authcookie", cookieRequest.H);
				}
				catch (System.Exception)
				{
					throw SGd.R("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", new object[]
					{
						"_persist_authcookie",
						cookieRequest.H
					});
				}
				try
				{
					properties.NI("expires", cookieRequest.l);
					connection.sX("_persist_expires", cookieRequest.l);
				}
				catch (System.Exception)
				{
					throw SGd.R("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", new object[]
					{
						"_persist_expires",
						cookieRequest.l
					});
				}
			}
			else
			{
				properties.NI("cookies", connection.DJ("_persist_authcookie"));
			}
		}

		/// <summary>
		/// Returns "new" only when _persist_expires, read as minutes since 1970 UTC, is more than
		/// 30 minutes ahead of now. For example, expiry 1000 with now 960 leaves 40 and gives
		/// "new"; with now 975 it leaves 25 and gives "old". A missing expiry gives "old", and a
		/// non-numeric one makes long.Parse throw.
		/// </summary>
		public static string n(cef context)
		{
			tB connection = (tB)context.kX("connection");
			string result = "old";
			if (!pO.YF(connection.DJ("_persist_expires")))
			{
				long expires = long.Parse(connection.DJ("_persist_expires"));
				long elapsedTicks = DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks;
				long nowMinutes = (long)TimeSpan.FromTicks(elapsedTicks).TotalMinutes;
				if (expires - nowMinutes > 30L)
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
		/// SSO is on when AuthScheme equals any of four named schemes through pO.QN, or when pO.QH
		/// accepts usesso, with false as its default.
		/// </summary>
		public static bool w(Xl connection)
		{
			string authScheme = connection.DJ("AuthScheme");
			bool result = pO.QN(authScheme, "ADFS") || pO.QN(authScheme, "OneLogin") || pO.QN(authScheme, "OKTA") || pO.QN(authScheme, "PingFederate") || pO.QH(connection.DJ("usesso"), false);
			return result;
		}

		public SQY()
		{
		}
	}
}
