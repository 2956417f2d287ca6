using System;

namespace QueryRewriting
{
	/// <summary>
	/// Applies the connection properties and the authentication settings of a data connection to the
	/// connection attributes used to reach the web service.
	/// </summary>
	internal abstract partial class AuthenticatorBase : isW
	{
		/// <summary>
		/// Gets or sets the authorize URL. </summary>
		protected internal string AuthorizeUrl;
		/// <summary>
		/// Gets or sets the request Token URL. </summary>
		protected internal string RequestTokenUrl;
		/// <summary>
		/// Gets or sets the access Token URL. </summary>
		protected internal string AccessTokenUrl;
		/// <summary>
		/// Gets or sets the scope to use.
		/// </summary>
		protected internal string Scope;

		protected internal OAuthContext requestContext;
		protected internal ConnectionParams connectionProperties;
		protected internal OAuthSettings outputSettings;

		/// <summary>
		/// Represents the type of authorization the data connection is using. </summary>
		protected internal AuthMode AuthenticationType = AuthMode.OAUTH;

		protected internal string ConsumerKey = null;
		protected internal string ConsumerSecret = null;

		protected internal bool UseEvdeFenCallback = false;

		protected internal string CallbackUrl = iUq.l;

		protected AuthenticatorBase() : base()
		{
		}

		/// <summary>
		/// Binds the connection objects, applies the authentication settings and, for single sign-on,
		/// the single sign-on properties.
		/// </summary>
		public virtual void Initialize(OAuthContext parent, ConnectionParams definition, OAuthSettings connection)
		{
			BindContext(parent, definition, connection);

			ApplyDefaults();

			if (AuthenticationType == AuthMode.SSO)
			{
				ReadSsoProperties();
			}

			OnAuthenticated();
		}

		/// <summary>
		/// Preset the instance variables to be able to apply the connection properties.  </summary>
		/// <param name="parent"> the request context. </param>
		/// <param name="definition"> the connection definition. </param>
		/// <param name="connection"> the connection attributes to fill. </param>
		public virtual void BindContext(OAuthContext parent, ConnectionParams definition, OAuthSettings connection)
		{
			this.requestContext = parent;
			this.connectionProperties = definition;
			this.outputSettings = connection;

			OperationHelper.H(connection, definition);
		}

		/// <summary>
		/// Writes the OAuth settings of the current authorization scheme to the connection attributes.
		/// </summary>
		public virtual void ApplyDefaults()
		{
			outputSettings.aC("useEvdeFenCallback", Compare.yH(UseEvdeFenCallback));
			if (AuthenticationType == AuthMode.OAUTH)
			{

				iUq.n(connectionProperties, outputSettings, ConsumerKey, ConsumerSecret, CallbackUrl);

				outputSettings.aC("access_token_url", AccessTokenUrl);
				outputSettings.aC("authorize_url", AuthorizeUrl);

			}
			else if (AuthenticationType == AuthMode.OAUTH_CLIENT_CREDS)
			{
				iUq.c(connectionProperties, outputSettings, ConsumerKey, ConsumerSecret, CallbackUrl);
				outputSettings.aC("authorize_url", AuthorizeUrl);
				outputSettings.aC("request_token_url", RequestTokenUrl);
				outputSettings.aC("access_token_url", AccessTokenUrl);
				outputSettings.aC("scope", Scope);
			}
		}

		/// <summary>
		/// Populates the SSO properties. </summary>
		public virtual void ReadSsoProperties()
		{
			HasProperty("usesso");
			HasProperty("SSOProvider");
			HasProperty("SSOLoginUrl");
			HasProperty("SSOUser");
			HasProperty("SSOPassword");

			try
			{
				ParameterMap ssoProperties = OperationHelper.A(connectionProperties.ET("SSOProperties"));

				DictionaryCursor @in = ssoProperties.n();
				while (@in.KD())
				{
					string key = (string)@in.gZ();
					string value = (string)ssoProperties.k(key);
					outputSettings.aC(key, value);
				}
			}
			catch (Exception) // invalid SSOProps
			{
			}
		}

		public virtual void OnAuthenticated()
		{
		}

		/// <summary>
		/// Applies the specified property from the connection definition to the connection attributes. </summary>
		/// <param name="propertyName"> The name of the property to apply. </param>
		/// <returns> true if the property was applied, successfully. </returns>
		protected internal bool HasProperty(string propertyName)
		{
			bool status = HasPropertyOr(propertyName, false);

			return status;
		}

		/// <summary>
		/// Applies the specified property while indicating if the property is required or not for successfully connecting. </summary>
		/// <param name="propName"> The name of the property to apply. </param>
		/// <param name="required"> if true then an exception will be thrown if the property has not already
		/// been set with a value or if there is no default value to be set. </param>
		/// <returns> true if the property was applied, successfully. </returns>
		protected internal bool HasPropertyOr(string propName, bool required)
		{
			bool status = HasPropertyValidated(propName, required, null, false);

			return status;
		}

		/// <summary>
		/// Applies the specified property while indicating if the property is required or not for successfully connecting. </summary>
		/// <param name="propName"> The name of the property to apply. </param>
		/// <param name="required"> if true, then an exception will be thrown if the property has not already
		/// been set with a value or if there is no default value to be set. </param>
		/// <param name="enforceAs"> if true, a trailing slash is removed from the value. </param>
		/// <returns> true if the property was applied, successfully. </returns>
		protected internal bool HasPropertyWithMode(string propName, bool required, bool enforceAs)
		{
			bool status = HasPropertyValidated(propName, required, null, enforceAs);

			return status;
		}

		/// <summary>
		/// Applies the specified property while indicating if the property is required or not for successfully connecting. </summary>
		/// <param name="propName"> The name of the property to apply. </param>
		/// <param name="required"> if true, then an exception will be thrown if the property has not already
		/// been set with a value or if there is no default value to be set. </param>
		/// <param name="enforcedPropertyValues"> the values allowed for the property, separated by a comma. </param>
		/// <param name="enforceAs"> if true, a trailing slash is removed from the value. </param>
		/// <returns> true if the property was applied, successfully. </returns>
		protected internal bool HasPropertyValidated(string propName, bool required, string enforcedPropertyValues, bool enforceAs)
		{
			bool status = HasPropertyResolved(propName, required, enforcedPropertyValues, enforceAs, null);

			return status;
		}

		/// <summary>
		/// Applies the specified property while indicating if the property is required or not for successfully connecting. </summary>
		/// <param name="propName"> The name of the property to apply. </param>
		/// <param name="required"> if true, then an exception will be thrown if the property has not already
		/// been set with a value or if there is no default value to be set. </param>
		/// <param name="enforcedPropertyValues"> the values allowed for the property, separated by a comma. </param>
		/// <param name="enforceAs"> if true, a trailing slash is removed from the value. </param>
		/// <param name="defaultValue"> The value to use when the property has no value. </param>
		/// <returns> true if the property was applied, successfully. </returns>
		protected internal bool HasPropertyResolved(string propName, bool required, string enforcedPropertyValues, bool enforceAs, string defaultValue)
		{
			bool status = ResolveProperty(propName, required, enforcedPropertyValues, enforceAs, defaultValue, true);

			return status;
		}

		/// <summary>
		/// Applies the specified property while indicating if the property is required or not for successfully connecting. </summary>
		/// <param name="propName"> The name of the property to apply. </param>
		/// <param name="required"> if true, then an exception will be thrown if the property has not already
		/// been set with a value or if there is no default value to be set. </param>
		/// <param name="enforcedPropertyValues"> the values allowed for the property, separated by a comma. </param>
		/// <param name="enforceAs"> if true, a trailing slash is removed from the value. </param>
		/// <param name="defaultValue"> The value to use when the property has no value. </param>
		/// <param name="enforceProps"> If true, a value already present in the connection attributes is preferred. </param>
		/// <returns> true if the property was applied, successfully. </returns>
		protected internal virtual bool ResolveProperty(string propName, bool required, string enforcedPropertyValues, bool enforceAs, string defaultValue, bool enforceProps)
		{
			bool status = true;

			string propValue, dialogValue;
			if (!Compare.yO(connectionProperties.ET(propName)))
			{
				dialogValue = (enforceProps == true && !Compare.yO(outputSettings.XD(propName))) ? outputSettings.XD(propName) : connectionProperties.ET(propName);
				propValue = NormalizeUrl(dialogValue, enforceAs);

				ValidateAllowedValue(propName, propValue, enforcedPropertyValues);

				outputSettings.aC(MapPropertyName(propName), propValue);
			} // There is no value set in the connection spec for this property
			else if (required && Compare.yO(defaultValue))
			{
				throw ErrorFactory.d("500", "{0} connection property is required.", new string[] { propName });
			}
			else if (!Compare.yO(defaultValue))
			{
				outputSettings.aC(MapPropertyName(propName), defaultValue);
			}
			else
			{

				status = false;
			}

			return status;
		}

		/// <summary>
		/// Removes a trailing slash from the url when requested. </summary>
		/// <param name="url"> The url. </param>
		/// <returns> The Adjusted url. </returns>
		protected internal virtual string NormalizeUrl(string url, bool enforceAs)
		{
			string adjUrl;

			if (true != enforceAs)
			{
				adjUrl = url;
			}
			else if (url.EndsWith("/"))
			{
				adjUrl = StringUtil.r(url, 0, url.Length - 1);
			}
			else
			{
				adjUrl = url;
			}

			return adjUrl;
		}

		/// <summary>
		/// Gets the connection attribute name. </summary>
		/// <param name="propName"> The property name. </param>
		/// <returns> The connection attribute name. </returns>
		protected internal virtual string MapPropertyName(string propName)
		{
			string conAttributeName = propName;

			return conAttributeName;
		}

		/// <summary>
		/// Ensures that the specified property is in the specified range.  If the properties value is out of the range, an
		/// exception is thrown stating that the value is not valid for the property. </summary>
		/// <param name="property"> The property used. </param>
		/// <param name="value"> The value provided. </param>
		/// <param name="enforcedPropertyValues"> List of valid values. Separated by a comma. </param>
		protected internal static void ValidateAllowedValue(string property, string value, string enforcedPropertyValues)
		{
			if (enforcedPropertyValues != null)
			{

				bool valueSet = false;

				foreach (string enforcedPropVal in Compare.wt(enforcedPropertyValues, ","))
				{
					valueSet = valueSet || Compare.sm(enforcedPropVal, value);
				}

				if (!valueSet)
				{
					throw ErrorFactory.d("500", "The specified value: [{0}] is not valid for property: [{1}].", new string[] { value, property });
				}
			}
		}
	}
}
