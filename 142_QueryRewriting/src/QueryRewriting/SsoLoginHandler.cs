/*
 * Obtains session cookies through a single sign-on provider and adds them to the request record as
 * cookie name and value properties. RunSsoLogin first picks the provider. It then uses the cookies
 * cached in the connection's context store, and their stored expiry, to decide whether a new flow
 * is needed, and records that decision as startSSOFlow. A new flow gets a SAML response from the
 * provider's authenticator, posts it to ACSUrl and caches the cookies returned. Either the cached
 * or the new cookies are finally passed to ApplyCookies.
 */
using System;

namespace QueryRewriting
{
	internal class SsoLoginHandler
	{
		// Fields
		private readonly ExecutionContext context;

		private readonly DataRecord properties;

		private readonly ProviderConnection connection;

		// Constructors
		public SsoLoginHandler(ExecutionContext context, ProviderConnection connection, DataRecord properties)
		{
			this.context = context;
			this.properties = properties;
			this.connection = connection;
		}

		// Methods
		private static SsoProvider GetProvider (string name)
		{
			if ( ConnectionStringParser.EqualsIgnoreCase(name, "OKTA") )
			{
				return SsoProvider.Okta;
			}
			if ( ConnectionStringParser.EqualsIgnoreCase(name, "ADFS") )
			{
				return SsoProvider.Adfs;
			}
			if ( ConnectionStringParser.EqualsIgnoreCase(name, "OneLogin") )
			{
				return SsoProvider.OneLogin;
			}
			if ( ConnectionStringParser.EqualsIgnoreCase(name, "PingFederate") )
			{
				return SsoProvider.PingFederate;
			}
			return SsoProvider.ServiceNowLogin;
		}

		public void RunSsoLogin()
		{
			ContextStore store = ((ConnectionSettings)connection).GetContextStore();
			string providerName = properties.GetProperty("SSOProvider");
			string alternateProvider = properties.GetProperty("");
			SsoProvider provider;
			ConnectionStringDictionary cookies;
			bool startFlow;
			DateClock now, expiration;
			SsoAuthenticator authenticator;
			string samlResponse, relyingParty;
			ConnectionStringDictionary responseCookies;
			// When the property read into alternateProvider names one of the four providers, it
			// wins over SSOProvider.
			if ( ConnectionStringParser.EqualsIgnoreCase(alternateProvider, "OneLogin") )
			{
				provider = SsoProvider.OneLogin;
			}
			else if ( ConnectionStringParser.EqualsIgnoreCase(alternateProvider, "ADFS") )
			{
				provider = SsoProvider.Adfs;
			}
			else if ( ConnectionStringParser.EqualsIgnoreCase(alternateProvider, "OKTA") )
			{
				provider = SsoProvider.Okta;
			}
			else if ( ConnectionStringParser.EqualsIgnoreCase(alternateProvider, "PingFederate") )
			{
				provider = SsoProvider.PingFederate;
			}
			else
			{
				provider = SsoLoginHandler.GetProvider(providerName);
			}

			cookies = ((ConnectionStringDictionary)(ObjectProperties.Get ( (store), "Cookies")) );
			// No cached cookies means a new sign-on flow is required.
			startFlow = cookies == null ;
			// Expiry is checked only for external providers: once the current time is past the
			// stored expiry, the flow restarts even if cookies are cached.
			if ( provider != ( SsoProvider.ServiceNowLogin ) && ObjectProperties.Get(store, "SSOCookieExpireDateTime") != null )
			{
				now = DateClock.Now();
				expiration = ((DateClock)(ObjectProperties.Get(store, "SSOCookieExpireDateTime")));
				if ( now.CompareTo(expiration) > 0 )
				{
					startFlow =  true;
				}

			}
			properties.SetProperty("startSSOFlow", ConnectionStringParser.BoolToString(startFlow));
			if ( startFlow )
			{
				cookies = new ConnectionStringDictionary();
				samlResponse = "";
				if ( provider == SsoProvider.Okta )
				{
					authenticator = new OktaAuthenticator(connection);
					samlResponse = authenticator.Authenticate(context);
					// In this class only the Okta branch writes the expiry that the check above
					// reads.
					ObjectProperties.Set(store, "SSOCookieExpireDateTime", ( ((OktaAuthenticator)(authenticator)).GetExpiration() ));
				}
				else if ( provider == SsoProvider.Adfs )
				{
					relyingParty = ConnectionStringParser.Coalesce(properties.GetProperty("RelyingParty"), properties.GetProperty("InstanceUrl"));
					authenticator = new AdfsAuthenticator(((ConnectionSettings)(connection)), relyingParty);
					samlResponse = authenticator.Authenticate(context);
				}
				else if ( provider == SsoProvider.OneLogin )
				{
					authenticator = new OneLoginAuthenticator(((ConnectionSettings)(connection)));
					samlResponse = authenticator.Authenticate(context);
				}
				else if ( provider == SsoProvider.PingFederate )
				{
					// PingFederate is given the instance URL plus /navpage.do and is authenticated
					// with a null context.
					authenticator = new PingFederateAuthenticator(((ConnectionSettings)(connection)), properties.GetProperty("InstanceUrl") + "/navpage.do");
					samlResponse = authenticator.Authenticate(null);
				}
				else
				{
					// Any other provider, including the ServiceNowLogin fallback, fails here once
					// a flow must start; the raw SSOProvider value goes into the message.
					throw new AuthenticationException("500", ConnectionStringParser.Format("The specified SSOProvider, {0}, is invalid or not supported", providerName));
				}
				responseCookies = this.PostSamlResponse(properties, samlResponse);
				// The response cookies are copied into a fresh dictionary, and that dictionary
				// replaces the cached one.
				MergeCookies(cookies, responseCookies);
				ObjectProperties.Set(store, "Cookies", (object)cookies);
			}
			// Cookies is non-null at this point: when nothing was cached, startFlow was true and a
			// new dictionary was built.
			ApplyCookies(cookies);
		}

		private void ApplyCookies(ConnectionStringDictionary cookies)
		{
			DriverEnumerator keys;
			keys = cookies.GetKeys();
			while ( keys.MoveNext() )
			{
				string name;
				string value;
				name = keys.GetCurrent().ToString();
				value = ((string)(cookies.Get(name)));
				if ( ConnectionStringParser.Contains(value, ";", true) )
				{
					// Only the part before the first semicolon is kept, so "abc; Path=/" becomes
					// "abc".
					value = CharBufferHelper.Substring(value, 0, value.IndexOf(";"));
				}
				properties.AddProperty("cookiename", name);
				properties.AddProperty("cookievalue", value);
			}
		}

		/// <summary>
		/// Copies every source entry into target, overwriting values for names already present.
		/// </summary>
		private void MergeCookies(ConnectionStringDictionary target, ConnectionStringDictionary source)
		{
			DriverEnumerator keys;
			keys = source.GetKeys();
			while ( keys.MoveNext() )
			{
				string name;
				string value;
				name = keys.GetCurrent().ToString();
				value = ((string)(source.Get(name)));
				target.Set(name, value);
			}
		}

		/// <summary>
		/// Posts the URL-encoded SAML response with redirects disabled. A 302 arrives as an
		/// AuthenticationException and is treated as success, and its cookies are returned. Any
		/// other failing status is rethrown. A post that raises nothing returns an empty
		/// dictionary.
		/// </summary>
		private ConnectionStringDictionary PostSamlResponse(DataRecord record, string samlResponse)
		{
			HttpRequest request;
			ChannelHost channel;
			ConnectionStringDictionary cookies;
			request = new HttpRequest(record, connection.GetHttpOptions());
			request.SetUrl(record.GetProperty("ACSUrl"));
			request.SetMaxRedirects(0);
			request.SetContentType(null );
			channel = new ChannelHost( request );
			channel.SetBody("SAMLResponse=" + ConnectionStringParser.UrlEncode( ( samlResponse) ));
			cookies = new ConnectionStringDictionary();
			try
			{
				new ChannelWrapper().Execute(channel, "post");
			}
			catch ( AuthenticationException )
			{
				if ( !( channel.GetStatusCode() == 302 ) )
				{
					throw;
				}

				cookies = channel.GetCookies();
			}

			return cookies;
		}
	}
}
