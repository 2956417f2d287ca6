/*
 * Copies authentication and connection settings from a connection onto a per-operation property
 * item. Initialize runs SetContext, which stores the context, connection and property item and
 * hands the last two to TypeMapper.R. It then runs ApplyAuthProperties, then LoadSsoProperties
 * only in SSO mode, then the OnConfigured hook. Single properties are read through a chain of
 * overloads that all end in ReadPropertyCore. That method prefers a value already on the property
 * item, trims a trailing slash for request URLs, checks the value against an allowed list and
 * passes it on under the key GetPropertyKey returns.
 */
#pragma warning disable 1591

using System;

namespace ConnectionProperties
{

    #region ConnectionService
    internal abstract partial class AuthenticationBase : IAuthenticationBase
    {

        protected internal String AuthorizeUrl;
        protected internal String RequestTokenUrl;
        protected internal String AccessTokenUrl;
        protected internal String Scope;
        protected internal ContextHandle Context;
        protected internal ConnectionInfo Connection;
        protected internal IItem ConnectionProperties;

        public virtual void Initialize(ContextHandle pd, ConnectionInfo conn, IItem ps)
        {
            // SetContext must come first, because ApplyAuthProperties and LoadSsoProperties
            // dereference Connection and ConnectionProperties, which are null until it runs.
            SetContext(pd, conn, ps);
            ApplyAuthProperties();
            

            // With the default AuthMode of _OAUTH2 this branch is skipped.
            if (AuthMode == OAuthMode._SSO)
                LoadSsoProperties();
            OnConfigured();
        }

        public virtual void SetContext(ContextHandle pd, ConnectionInfo conn, IItem ps)
        {
            Context = pd;
            Connection = conn;
            ConnectionProperties = ps;
            TypeMapper.R(ps, conn);
        }


        public  virtual void ApplyAuthProperties()
        {
            // The callback flag is passed for every mode; modes other than _OAUTH2 and _OAUTH1 get
            // nothing more from this method.
            ConnectionProperties.IB("useEvdeFenCallback", PropertyNameValidator.al(UseEvdeFenCallback));

            if (AuthMode == OAuthMode._OAUTH2)
            {
                // The URL fields are passed as they stand when this runs, so values assigned after
                // Initialize are not seen here.
                OAuthSettings.ApplyOAuth2(Connection, ConnectionProperties, ServerUrl, ClientId, Alias);
                ConnectionProperties.IB("access_token_url", AccessTokenUrl);
                ConnectionProperties.IB("authorize_url", AuthorizeUrl);
            }
            else if (AuthMode == OAuthMode._OAUTH1)
            {
                OAuthSettings.ApplyOAuth1(Connection, ConnectionProperties, ServerUrl, ClientId, Alias);
                ConnectionProperties.IB("authorize_url", AuthorizeUrl);
                ConnectionProperties.IB("request_token_url", RequestTokenUrl);
                ConnectionProperties.IB("access_token_url", AccessTokenUrl);
                ConnectionProperties.IB("scope", Scope);
            }
        }

        public virtual void LoadSsoProperties()
        {
            // Each result is discarded. The calls matter for their side effect in
            // ReadPropertyCore, which passes a present value on to ConnectionProperties, and with
            // required false a missing key never throws.
            GetBoolFlag("usesso");
            GetBoolFlag("SSOProvider");
            GetBoolFlag("SSOLoginUrl");
            GetBoolFlag("SSOUser");
            GetBoolFlag("SSOPassword");


            //add remaining IdP specific properties to parameters
            try
            {
                // Any exception in this block is swallowed, so a failure part way leaves the pairs
                // already passed to IB in place and the rest absent.
                PropertyMap config = TypeMapper.F(Connection.ll("SSOProperties"));

                ChildIterator it = config.U();
                while (it.Xm())
                {
                    String name = (String)it.oz();
                    String value = (String)config.a(name);
                    ConnectionProperties.IB(name, value);
                }
            }
            catch (Exception) { }
        }

        public virtual void OnConfigured()
        {

        }

        protected internal bool GetBoolFlag(string key) { 

            bool result = GetBoolFlagWithDefault(key, false);
            return result;
        }

        /// <summary>
        /// The second argument is forwarded as the required flag, with no allowed-value list and no
        /// URL trimming.
        /// </summary>
        protected internal bool GetBoolFlagWithDefault(string key, bool required)
        {
		bool result = ReadProperty(key, required, null, false);
		return result;
	}

        protected internal bool ReadProperty(string key, bool required, string allowableValueSets, bool isARequestBasedUrl)
        {
		// Ends in ReadPropertyCore with cascadeToParent true, so a value already present on
		// ConnectionProperties wins over the connection's own.
		bool result = ReadPropertyWithDefault(key, required, allowableValueSets, isARequestBasedUrl, null);
		return result;
	}

        protected internal bool ReadPropertyWithDefault(String key, bool required, String allowableValueSets, bool isARequestBasedUrl, String defaultValue)
        {
		bool result = ReadPropertyCore(key, required, allowableValueSets, isARequestBasedUrl, defaultValue, true);
		return result;
	}

        protected internal virtual bool ReadPropertyCore(String key, bool required, String allowableValueSets, bool isARequestBasedUrl, String defaultValue, bool cascadeToParent)
        {
            
		bool result = true;
		String value;
                


		// Returns true when a value was passed on, either from the connection or from the default.
		// It returns false only when the key is absent, not required and has no default.
		if (!PropertyNameValidator.aE(Connection.ll(key))) {
			
			// The property item's value is used only when cascading is on and its aE check fails;
			// otherwise the connection's value from ll is used.
			value = cascadeToParent && !PropertyNameValidator.aE(ConnectionProperties.Sm(key)) ? ConnectionProperties.Sm(key) : Connection.ll(key);
			value = NormalizeUrl(value, isARequestBasedUrl);
			ValidateAllowedValue(key, value, allowableValueSets);
			ConnectionProperties.IB(GetPropertyKey(key), value);
		}
		else {
			// A required key with neither a connection value nor a default throws error 500 naming
			// the key; a default lets a required key pass.
			if (required && PropertyNameValidator.aE(defaultValue)) {
				String errorCode = "500";
				String errorTemplate = "{0} connection property is required.";
				String[] errorArgs = new String[1];
				errorArgs[0] = key;
				throw ErrorFactory.CreateErrorWithArgs(errorCode, errorTemplate, errorArgs);
			}
			

			if (!PropertyNameValidator.aE(defaultValue)) {
				ConnectionProperties.IB(GetPropertyKey(key), defaultValue);
			}
			else {
				result = false;
			}
		}
		
		return result;
	}

        protected internal virtual String NormalizeUrl(String value, bool isARequestBasedUrl)
        {
		String outValue;
		
		// Example with the flag set: "abc/" has length 4, so StringHelper.E gets (value, 0, 3),
		// while "abc" is returned as is. EndsWith is called on value, so it must be non-null when
		// the flag is set.
		if (!isARequestBasedUrl) {
		        outValue = value;
		}
		else if (value.EndsWith("/")) {
			outValue = StringHelper.E(value, 0, value.Length - (1));
		}
		else {
			outValue = value;
		}

		return outValue;
	}

        protected internal virtual String GetPropertyKey(String key) {
	
		// Returns the key unchanged here. An override renames only the stored key, while errors
		// and the allowed-value check still use the original.
		String retVal = key;
                
		return retVal;	
	}

        protected internal static void ValidateAllowedValue(String key, String value, String allowableValues) {
		
		// A null list skips the check. Otherwise each item hU yields from the list and a comma is
		// compared with KR. If none matches, including when hU yields nothing, error 500 names the
		// value and the key.
		if (allowableValues != null) {
			
			bool found = false;

			foreach (String current in PropertyNameValidator.hU(allowableValues, ","))
            {
			    found = found || PropertyNameValidator.KR(current, value);
			}
			
			if (!found) {
				String errorCode = "500";
				String errorTemplate = "The specified value: [{0}] is not valid for property: [{1}].";
				String[] errorArgs = new String[2];
				errorArgs[0] = value;
				errorArgs[1] = key;
				throw ErrorFactory.CreateErrorWithArgs(errorCode, errorTemplate, errorArgs);
			}
		}
	}
        /// <summary>
        /// These are read during Initialize, so a subclass must assign them before that call for
        /// them to take effect.
        /// </summary>
        protected internal OAuthMode AuthMode = OAuthMode._OAUTH2;
        protected internal String ServerUrl = null;
        protected internal String ClientId = null;
        protected internal bool UseEvdeFenCallback = false;
        protected internal String Alias = OAuthSettings.DefaultCallbackUrl;


        protected AuthenticationBase() {
	}

    }

    #endregion ConnectionService
}

#pragma warning restore 1591
