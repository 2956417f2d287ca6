/*
 * Builds the request settings for one connection by copying connection properties into settings,
 * with one of two authentication paths chosen by the usesso flag. The SSO path copies the
 * SSOProperties entries and the fixed SSO fields, runs KGe, may call StartSsoSession, and then
 * sets a header named X-UserToken from the value held on the connection's Nv object. The other
 * path sets grant_type, checks which credential properties that grant allows, and lets
 * CopyCredentials move them across. Both paths then derive a base URL from Url or Instance and
 * store the table API, authorize and token endpoints built on it.
 */
using System;
using System.Security.Cryptography;
using bn200L;

namespace bn200L
{
	internal class KFC
	{
		public static void f(iTG input, ieJ settings)
		{
			eK connection = (eK)input.YL("connection");
			JG.f(settings, connection);
			bool useSso = connection.FO("usesso", false);
			string url;
			if (useSso)
			{
				// Any exception in this block is discarded by the empty catch. A failure part-way
				// leaves the earlier keys set and the later ones unset, and the method goes on to
				// KGe either way.
				try
				{
					iqa hashtable = JG.g(connection.HN("SSOProperties"));
					iqw enumerator = hashtable.y();
					string text_;
					string text2;
					// Each SSOProperties entry is written under its own key before the fixed SSO
					// keys below. Where a key such as SSOUser appears in both, the fixed value is
					// the one passed last.
					while (enumerator.rF())
					{
						text_ = (string)enumerator.rq();
						text2 = (string)hashtable.i(text_);
						settings.ck(text_, text2);
					}

					settings.ck("usesso", connection.HN("usesso"));
					settings.ck("SSOProvider", connection.HN("SSOProvider"));
					settings.ck("SSOLoginUrl", connection.HN("SSOLoginUrl"));
					settings.ck("SSOUser", connection.HN("SSOUser"));
					settings.ck("SSOPassword", connection.HN("SSOPassword"));
					text_ = connection.HN("Instance");
					settings.ck("ACSUrl", Ha.dX("https://{0}.service-now.com", text_));
				}
				catch (Exception)
				{
				}

				// The X-UserToken value read further down comes from this nG. StartSsoSession
				// fetches its own object through Nv and writes the token there.
				NG nG = connection.Nv();
				KGe kGe = new KGe(input, connection, settings);
				kGe.R();
				// startSSOFlow is read after KGe.R has run with the same settings, so a value set
				// during that call takes part in this decision.
				if (Ha.ed(settings.YW("startSSOFlow"), false))
				{
					StartSsoSession(connection, settings);
				}

				string userToken = (string)KMp.o(nG, "X-UserToken");
				// The header pair is stored with cS rather than ck, the same method
				// StartSsoSession uses for its cookie pair.
				settings.cS("header:name", "X-UserToken");
				settings.cS("header:value", userToken);
			}
			else
			{
				// The static fields c and k are passed as they stand; this class declares them as
				// null and never assigns them.
				KMR.V(connection, settings, c, k);
				if (!Ha.om(connection.HN("OAuthGrantType")))
				{
					settings.ck("grant_type", connection.HN("OAuthGrantType"));
				}

				// When Ha.eT matches initiateoauth against OFF, the credentials are copied without
				// any grant check. Otherwise grant_type decides which credentials are allowed.
				if (!Ha.eT(connection.HN("initiateoauth"), "OFF"))
				{
					if (Ha.eT(settings.YW("grant_type"), "PASSWORD"))
					{
						// The name may come from either user or Username, so this throws only when
						// both pass the Ha.om check. Password is checked on its own.
						if ((Ha.om(connection.HN("user")) && Ha.om(connection.HN("Username"))) ||
						    Ha.om(connection.HN("Password")))
						{
							throw KGU.E("500",
								"Username and Password must be provided to setup a connection.");
						}

						CopyCredentials(settings, connection);
					}
					else
					{
						// Only PASSWORD (handled above) and CODE get past this point; any other
						// grant_type throws.
						if (!Ha.eT(settings.YW("grant_type"), "CODE"))
						{
							throw KGU.E("500",
								"The only valid oauth grant type modes are 'code' and 'password'");
						}

						// Under CODE, the connection is rejected when Ha.om is false for Username
						// or for Password. The user property is not checked here.
						if (!Ha.om(connection.HN("Username")) || !Ha.om(connection.HN("Password")))
						{
							throw KGU.E("500",
								"Username and Password connection properties are not allowed when using OAuthGrantType=CODE.");
						}
					}
				}
				else
				{
					CopyCredentials(settings, connection);
				}
			}

			// Instance is read only on the branch where Ha.om holds for Url; otherwise Url is used
			// as given.
			if (Ha.om(connection.HN("Url")))
			{
				string instance = connection.HN("Instance");
				if (Ha.om(instance))
				{
					throw KGU.E("500", "Parameter {0} is required in the connection string", new object[]
					{
						"Instance"
					});
				}

				if (instance.StartsWith("http://") || instance.StartsWith("https://"))
				{
					throw KGU.E("500",
						"Instance connection string option is of an invalid format. See documentation at: 'Connection String Options -> Instance' for more information");
				}

				settings.ck("Instance", instance);
				url = "https://" + settings.YW("Instance") + ".service-now.com";
			}
			else
			{
				url = connection.HN("Url");
				// Exactly one trailing slash is cut (iOH.R from 0 to Length-1), so the suffixes
				// below, which start with "/", do not produce a doubled slash.
				if (url.EndsWith("/"))
				{
					url = iOH.R(url, 0, url.Length - 1);
				}
			}

			// All three endpoint keys share url, so they always point at the same host.
			settings.ck("BaseUrl", url + "/api/now/v1/table/");
			settings.ck("authorize_url", url + "/oauth_auth.do");
			settings.ck("access_token_url", url + "/oauth_token.do");
			if (!Ha.om(connection.HN("DisplayValue")))
			{
				settings.ck("DisplayValue", connection.HN("DisplayValue"));
			}

			// These four are copied whatever the connection holds, unlike DisplayValue above,
			// which is copied only when its Ha.om check fails.
			settings.ck("PageSize", connection.HN("PageSize"));
			settings.ck("UseDisplayTableNames", connection.HN("UseDisplayTableNames"));
			settings.ck("ShowDescriptions", connection.HN("ShowDescriptions"));
			settings.ck("IncludeSystemTables", connection.HN("IncludeSystemTables"));
		}

		/// <summary>
		/// Writes the name under both Username and user, taking user first and falling back to
		/// Username only when user passes the Ha.om check. Password is copied separately, and
		/// nothing is written for a property that passes the check.
		/// </summary>
		private static void CopyCredentials(ieJ config_, eK connection_)
		{
			if (!Ha.om(connection_.HN("user")))
			{
				config_.ck("Username", connection_.HN("user"));
				config_.ck("user", connection_.HN("user"));
			}
			else if (!Ha.om(connection_.HN("Username")))
			{
				config_.ck("Username", connection_.HN("Username"));
				config_.ck("user", connection_.HN("Username"));
			}

			if (!Ha.om(connection_.HN("Password")))
			{
				config_.ck("Password", connection_.HN("Password"));
			}
		}

		/// <summary>
		/// Requests navpage.do on the instance host and takes the text between the marker "var g_ck
		/// = '" and the next quote as the user token. It merges the table returned by response.E()
		/// into the Cookies table read from nG, then stores the token and the table back on nG.
		/// </summary>
		private static void StartSsoSession(eK connection_, ieJ config_)
		{
			NG nG = connection_.Nv();
			iqa hashtable = (iqa)KMp.o(nG, "Cookies");
			iz request = new iz(config_);
			request.nk(Ha.dX("https://{0}.service-now.com/navpage.do", connection_.HN("Instance")));
			ie response = new ie(request);
			string text = new ia().E(response);
			// Two cuts isolate the token: drop everything up to the end of the marker, then keep
			// only what comes before the first quote. For example, ...var g_ck = 'abc123';...
			// yields abc123.
			text = iOH.p(text, text.IndexOf("var g_ck = '") + "var g_ck = '".Length);
			text = iOH.R(text, 0, text.IndexOf("'"));
			iqa hashtable2 = response.E();
			iqw enumerator = hashtable2.y();
			// cookiename and cookievalue are overwritten on each pass, so after the loop they hold
			// the last entry. That cookievalue stops before the first semicolon, while the Cookies
			// table receives the full text.
			while (enumerator.rF())
			{
				string text2 = (string)enumerator.rq();
				string text3 = (string)hashtable2.i(text2);
				config_.cS("cookiename", text2);
				config_.cS("cookievalue", iOH.R(text3, 0, text3.IndexOf(";")));
				hashtable.x(text2, text3);
			}

			KMp.w(nG, "X-UserToken", text);
			KMp.w(nG, "Cookies", hashtable);
		}

		/// <summary>
		/// f passes c and k to KMR.V; nothing in this class assigns them.
		/// </summary>
		protected internal static string c = null;
		protected internal static string k = null;
	}
}
