/*
 * Pushes authentication settings from a connection into an output attribute collection. Configure
 * runs four steps in order. ApplySettings stores the request context, connection settings and
 * output and builds the base connection properties. SetAuthParameters writes the values for the
 * OAuth flow, the SSO properties load only when the flow is SSO, and the OnAfterConfigure hook
 * runs last. Every protected property setter funnels into ApplyProperty, which copies a connection
 * option into the output, writes a default, or throws when a required option is missing.
 * Subclasses set the flow, token and callback fields before Configure runs.
 */
using System;
using System.Runtime.CompilerServices;

namespace DataProvider
{
	internal abstract partial class AuthenticationBase : AuthenticatorBase
	{
		protected internal string authorizeUrl;
		protected internal string requestTokenUrl;
		protected internal string accessTokenUrl;
		protected internal string scope;
		protected internal RequestContext service;
		protected internal IDatabase settings;
		protected internal AttributeCollection2 output;
		
		public virtual void Configure(RequestContext a, IDatabase c, AttributeCollection2 d)
		{
			ApplySettings(a, c, d);
			SetAuthParameters();
			// Only the SSO flow loads the SSO properties. SetAuthParameters handles only OAUTH2
			// and TOKEN_SECRET, so for SSO it writes just the callback flag.
			if (authFlow == OAuthFlow.SSO)
			{
				LoadSsoProperties();
			}
			OnAfterConfigure();
		}
		
		public virtual void ApplySettings(RequestContext a, IDatabase c, AttributeCollection2 d)
		{
			// Every later step reads these fields rather than the parameters, so this must run
			// first.
			service = a;
			settings = c;
			output = d;
			ConnectionHelper.BuildConnectionProperties(d, c);
		}
		
		public virtual void SetAuthParameters()
		{
			// set CallBack
			output.SetValue("useEvdeFenCallback", StringUtil.ToBoolString(this.useEvdeFenCallback));
			// 1) Configuration properties for this type of authentication
			if (authFlow == OAuthFlow.OAUTH2)
			{
				// OAUTH2 writes only the access-token and authorize URLs. request_token_url and
				// scope are written only for TOKEN_SECRET below.
				OAuthParams.ApplyOAuth2Connection(settings, output, this.tokenName, this.callbackUrl, this.callbackKey);
				output.SetValue("access_token_url", this.accessTokenUrl);
				output.SetValue("authorize_url", this.authorizeUrl);
			}
			else if (authFlow == OAuthFlow.TOKEN_SECRET)
			{
				OAuthParams.ApplyConnectionAuth(settings, output, this.tokenName, this.callbackUrl, this.callbackKey);
				output.SetValue("authorize_url", this.authorizeUrl);
				output.SetValue("request_token_url", this.requestTokenUrl);
				output.SetValue("access_token_url", this.accessTokenUrl);
				output.SetValue("scope", this.scope);
			}
		}
		
		public virtual void LoadSsoProperties()
		{
			// 2) Standard configuration properties
			this.SetOptionalProperty("usesso");
			// These SSO options are optional: an empty one is skipped without error, and a
			// non-empty one is copied under the same name.
			this.SetOptionalProperty("SSOProvider");
			this.SetOptionalProperty("SSOLoginUrl");
			this.SetOptionalProperty("SSOUser");
			this.SetOptionalProperty("SSOPassword");
			
			// 3) Optional SSO properties
			try
			{
				// SSOProperties holds a nested connection string whose key/value pairs are copied
				// into the output as they are. Any exception while parsing or copying is
				// swallowed, so pairs already copied stay and Configure continues.
				CookieJar xproperties = ConnectionHelper.ParseConnectionString(settings.GetConnectionOption("SSOProperties"));
				ConnectionStringEnumerator keys = xproperties.GetKeys();
				while (keys.HasNext())
				{
					string respPropKey_c = (string)keys.Next();
					string respPropVal_c = (string)xproperties.Get(respPropKey_c);
					output.SetValue(respPropKey_c, respPropVal_c);
				}
			}
			catch (Exception)
			{
			}
		}
		
		public virtual void OnAfterConfigure()
		{
		}
		
		/// <returns> boolean
		/// </returns>
		protected internal bool SetOptionalProperty(string a)
		{
			// Optional, with no allowed-value list, no slash trimming and no default. A non-empty
			// value already in the output wins over the connection option, because every wrapper
			// reaches ApplyProperty with its last flag true.
			bool c = SetPropertyFlag(a, false);
			return c;
		}
		
		/// <returns> boolean
		/// </returns>
		protected internal bool SetProperty(string a, string c)
		{
			// The second argument lands in the allowed-values parameter, so it constrains the
			// value rather than supplying a default. For example, SetProperty("mode", "a,b")
			// throws when the mode option is "c".
			bool d = this.SetPropertyOrDefault(a, false, c);
			return d;
		}
		
		/// <returns> boolean
		/// </returns>
		protected internal bool SetPropertyFlag(string a, bool c)
		{
			bool d = this.SetPropertyWithDefault(a, c, null, false);
			return d;
		}
		
		/// <returns> boolean
		/// </returns>
		protected internal bool SetPropertyOrDefault(string a, bool c, string d)
		{
			bool f = this.SetPropertyWithDefault(a, c, d, false);
			return f;
		}
		
		/// <returns> boolean
		/// </returns>
		protected internal bool SetPropertyWithDefault(string a, bool c, string d, bool f)
		{
			bool i = this.SetPropertyRequired(a, c, d, f, null);
			return i;
		}
		
		/// <returns> boolean
		/// </returns>
		protected internal bool SetPropertyRequired(string a, bool c, string d, bool f, string i)
		{
			bool j = this.ApplyProperty(a, c, d, f, i, true);
			return j;
		}
		
		/// <returns> boolean
		/// </returns>
		protected internal virtual bool ApplyProperty(string a, bool c, string d, bool f, string i, bool j)
		{
			// Parameters: a is the option name, c marks it required, d is a comma-separated
			// allowed-values list or null, f trims one trailing slash, i is the default, and j
			// prefers an existing output value. Returns true when something was written, and false
			// when option and default are both empty and the option isn't required.
			bool n = true;
			if (!StringUtil.IsNullOrEmpty(settings.GetConnectionOption(a)))
			{
				// With j true, output already holding "x" and the option "y", "x" is kept. The
				// option only decides that this branch runs.
				string o = j && !StringUtil.IsNullOrEmpty(output.GetValue(a)) ? output.GetValue(a) : settings.GetConnectionOption(a);
				
				o = this.ResolveUrl(o, f);
				AuthenticationBase.ValidatePropertyValue(a, o, d);
				
				string q = GetPropertyName(a);
				
				output.SetValue(q, o);
			}
			else if (c && StringUtil.IsNullOrEmpty(i))
			{
				// A required option fails here only when there is no default. With a default, the
				// default is written even for a required option.
				throw ErrorFactory2.CreateErrorWithArgs("500", "{0} connection property is required.", new object[] { a });
			}
			else if (!StringUtil.IsNullOrEmpty(i))
			{
				string t = GetPropertyName(a);
				
				output.SetValue(t, i);
			}
			else
			{
				n = false;
			}
			return n;
		}
		
		/// <returns> String
		/// </returns>
		protected internal virtual string ResolveUrl(string a, bool c)
		{
			string d;
			if (!c)
			{
				d = a;
			}
			else if (a.EndsWith("/"))
			{
				d = a.Substring(0, a.Length - 1);
			}
			else
			{
				d = a;
			}
			return d;
		}
		
		/// <returns> String
		/// </returns>
		protected internal virtual string GetPropertyName(string a)
		{
			// Identity by default. An override changes the output key ApplyProperty writes to, not
			// the connection option it reads.
			string c = a;
			return c;
		}
		
		protected internal static void ValidatePropertyValue(string a, string c, string d)
		{
			// A null list disables the check. Otherwise the value must equal one entry, ignoring
			// case: with "true,false", "TRUE" passes and "yes" throws.
			if (d != null)
			{
				bool f = false;
				string[] g = StringUtil.Split(d, ",");
				for (int i = 0; i < g.Length; ++i)
				{
					string j = g[i];
					f = f || StringUtil.EqualsIgnoreCase(j, c);
				}
				if (!f)
				{
					throw ErrorFactory2.CreateErrorWithArgs("500", "The specified value: [{0}] is not valid for property: [{1}].", new object[] { c, a });
				}
			}
		}
		
		/// <summary>
		/// Decides which URL set SetAuthParameters writes and whether the SSO properties load.
		/// </summary>
		protected internal OAuthFlow authFlow = OAuthFlow.OAUTH2;
		
		protected internal string tokenName = null;
		
		protected internal string callbackUrl = null;
		
		protected internal bool useEvdeFenCallback = false;
		
		protected internal string callbackKey = OAuthParams.DefaultCallbackUrl;
	}
}
