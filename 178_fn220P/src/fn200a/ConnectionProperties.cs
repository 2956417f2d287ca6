/*
 * Derives connection and OAuth settings from the connection's values and passes them to a shared
 * properties object. Initialize stores that object first, because ResolveGeoLocation and
 * SetOAuthUrls both work on this.properties. It then picks the geolocation and instance URLs and
 * checks the grant type against the supplied credentials. Next it passes on tokens, callback,
 * client id and secret, and it ends with the authorize, token and refresh URLs. Several
 * combinations of values throw a "500" error instead.
 */
namespace fn200a
{
	internal class ConnectionProperties
	{
		protected internal void Initialize(WLn properties, Lj connection)
		{
			this.properties = properties;
			dF.Q(properties, (ha)connection);
			properties.gc("version", "2.0");
			properties.gc("Region", connection.mW("Region"));
			// UseSandbox is read with false as the second argument and UseNewOAuthVersion with
			// true. Both are kept in fields because SetOAuthUrls branches on them later.
			useSandbox = FO.mA(connection.mW("UseSandbox"), false);
			useNewOAuthVersion = FO.mA(connection.mW("UseNewOAuthVersion"), true);
			// The geolocation URL is resolved first because it is the second argument to FO.mq for
			// ConcurInstanceUrl. It is also the base for RefreshTokenUrl and the old-version OAuth
			// URLs.
			geoLocationUrl = ResolveGeoLocation(connection, useNewOAuthVersion);
			this.instanceUrl = FO.mq(connection.mW("ConcurInstanceUrl"), geoLocationUrl);
			Fy instanceUri;
			bool skip;
			// If constructing Fy from instanceUrl throws, the exception is caught and instanceUrl
			// keeps its value. When FO.mj on instanceUri.B() and the fixed domain is true,
			// instanceUrl is replaced by a fixed value.
			try
			{
				instanceUri = new Fy(this.instanceUrl);
				skip = !FO.mj(instanceUri.B(), "concursolutions.com");
				if (!skip)
				{
					this.instanceUrl = "https://www.concursolutions.com";
				}
			}
			catch (System.Exception)
			{
			}
			properties.gc("UseNewOAuthVersion", FO.mq(connection.mW("UseNewOAuthVersion"), "true"));
			// BaseUrl uses instanceUrl after the replacement above, followed by /api/.
			properties.gc("BaseUrl", this.instanceUrl + "/api/");
			// Grant-type checks run only for the new OAuth version. PASSWORD needs both Username
			// and password. CODE needs FO.Se to hold for Username and password and CredType to
			// match None. Any other grant type throws.
			skip = !useNewOAuthVersion;
			if (!skip)
			{
				properties.gc("grant_type", FO.mq(connection.mW("oauthgranttype"), "Code"));
				skip = !FO.mj(properties.Pm("grant_type"), "PASSWORD");
				if (!skip)
				{
					skip = FO.Se(connection.mW("Username"));
					if (!skip)
					{
						properties.gc("Username", connection.mW("Username"));
					}
					else
					{
						throw ppE.T("500", "Username and Password must be provided to setup a connection.");
					}
					skip = FO.Se(connection.mW("password"));
					if (!skip)
					{
						properties.gc("password", connection.mW("password"));
					}
					else
					{
						throw ppE.T("500", "Username and Password must be provided to setup a connection.");
					}
				}
				else
				{
					skip = !FO.mj(properties.Pm("grant_type"), "CODE");
					if (!skip)
					{
						skip = FO.Se(connection.mW("Username")) && FO.Se(connection.mW("password")) && FO.mj(connection.mW("CredType"), "None");
						if (!skip)
						{
							throw ppE.T("500", "Username, Password and CredType connection properties are not allowed when using OAuthGrantType different than Password.");
						}
					}
					else
					{
						throw ppE.T("500", "The only valid oauth grant type modes are 'CODE' and 'PASSWORD'");
					}
				}
			}
			// oauthaccesstoken takes precedence over _persist_oauthaccesstoken. When FO.Se holds
			// for both, no AccessToken entry is passed.
			skip = FO.Se(connection.mW("oauthaccesstoken"));
			if (!skip)
			{
				properties.gc("AccessToken", connection.mW("oauthaccesstoken"));
			}
			else
			{
				skip = FO.Se(connection.mW("_persist_oauthaccesstoken"));
				if (!skip)
				{
					properties.gc("AccessToken", connection.mW("_persist_oauthaccesstoken"));
				}
			}
			// callback_url takes the first source available: a CallbackURL already in properties,
			// then the connection's CallbackURL, then a fixed local default.
			skip = FO.Se(properties.Pm("CallbackURL"));
			if (!skip)
			{
				properties.gc("callback_url", properties.Pm("CallbackURL"));
			}
			else
			{
				skip = FO.Se(connection.mW("CallbackURL"));
				if (!skip)
				{
					properties.gc("callback_url", connection.mW("CallbackURL"));
				}
				else
				{
					properties.gc("callback_url", "http://localhost:33333");
				}
			}
			skip = FO.Se(connection.mW("oauthclientid"));
			if (!skip)
			{
				properties.gc("client_id", connection.mW("oauthclientid"));
			}
			skip = FO.Se(connection.mW("oauthclientsecret"));
			if (!skip)
			{
				properties.gc("client_secret", connection.mW("oauthclientsecret"));
			}
			// SetOAuthUrls must run after Region, useSandbox and useNewOAuthVersion are set, since
			// it reads all three.
			SetOAuthUrls();
			properties.gc("RefreshTokenUrl", geoLocationUrl + "/net2/oauth2/getaccesstoken.ashx");
			// LoginId is taken from the connection only when properties has none of its own and
			// the connection supplies one.
			skip = !FO.Se(properties.Pm("LoginId")) || FO.Se(connection.mW("LoginId"));
			if (!skip)
			{
				properties.gc("LoginId", connection.mW("LoginId"));
			}
		}
		/// <summary>
		/// Chooses the authorize and token URLs from the version, the sandbox flag and the region.
		/// The old version builds both from geoLocationUrl. The new version in sandbox accepts only
		/// US or EU, sets only access_token_url, and throws kv for any other region. New production
		/// covers US, EU and CN and sets nothing for other regions.
		/// </summary>
		private void SetOAuthUrls()
		{
			string region = this.properties.Pm("Region");
			bool skip = !useNewOAuthVersion;
			if (!skip)
			{
				skip = !useSandbox;
				if (!skip)
				{
					skip = !FO.mj(region, "US");
					if (!skip)
					{
						this.properties.gc("access_token_url", FO.uV("https://{0}-impl.api.concursolutions.com/oauth2/v0/token", "us"));
					}
					else
					{
						skip = !FO.mj(region, "EU");
						if (!skip)
						{
							this.properties.gc("access_token_url", FO.uV("https://{0}-impl.api.concursolutions.com/oauth2/v0/token", "emea"));
						}
						else
						{
							throw new kv("500", "CN region is not supported in Sandbox environment.");
						}
					}
				}
				else
				{
					skip = !FO.mj(region, "US");
					if (!skip)
					{
						this.properties.gc("authorize_url", FO.uV("https://www-{0}.api.concursolutions.com/oauth2/v0/authorize", "us"));
						this.properties.gc("access_token_url", FO.uV("https://{0}.api.concursolutions.com/oauth2/v0/token", "us"));
					}
					else
					{
						skip = !FO.mj(region, "EU");
						if (!skip)
						{
							this.properties.gc("authorize_url", FO.uV("https://www-{0}.api.concursolutions.com/oauth2/v0/authorize", "emea"));
							this.properties.gc("access_token_url", FO.uV("https://{0}.api.concursolutions.com/oauth2/v0/token", "emea"));
						}
						else
						{
							skip = !FO.mj(region, "CN");
							if (!skip)
							{
								this.properties.gc("authorize_url", "https://www-cn.api.concurcdc.cn/oauth2/v0/authorize");
								this.properties.gc("access_token_url", "https://cn.api.concurcdc.cn/oauth2/v0/token");
							}
						}
					}
				}
			}
			else
			{
				this.properties.gc("authorize_url", geoLocationUrl + "/net2/oauth2/Login.aspx");
				this.properties.gc("access_token_url", geoLocationUrl + "/net2/oauth2/GetAccessToken.ashx");
			}
		}
		/// <summary>
		/// For the new version, GeoLocation from the connection, or a US default, is passed to
		/// properties, and the value read back is returned. The old version returns a fixed host
		/// and leaves properties untouched.
		/// </summary>
		private string ResolveGeoLocation(Lj connection, bool newOAuthVersion)
		{
			string result;
			bool skip = !newOAuthVersion;
			if (!skip)
			{
				skip = FO.Se(connection.mW("GeoLocation"));
				if (!skip)
				{
					this.properties.gc("GeoLocation", connection.mW("GeoLocation"));
				}
				else
				{
					this.properties.gc("GeoLocation", "https://us.api.concursolutions.com");
				}
				result = this.properties.Pm("GeoLocation");
			}
			else
			{
				result = "https://www.concursolutions.com";
			}
			return result;
		}
		private string instanceUrl;
		/// <summary>
		/// Must be set before SetOAuthUrls runs, because both the old-version branch and
		/// RefreshTokenUrl build on it.
		/// </summary>
		private string geoLocationUrl;
		private bool useSandbox = false;
		private bool useNewOAuthVersion = false;
		private WLn properties;
	}
}
