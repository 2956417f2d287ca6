/*
 * Builds the property set used for Azure authentication. A fresh set is seeded from the request
 * context, and then ApplyConnectionSettings adds the environment, the connection-derived values,
 * the JSON error paths, and the password or OpenID grant settings, in that order. Subclasses
 * override the virtual steps and the null-returning getters to supply endpoint, client, tenant or
 * resource values. CreateJwtAssertion is a separate static helper that turns the JWT certificate
 * settings into an assertion string.
 */
using System;

namespace CosmosDb.Metadata {
	
    internal class AzureAuthenticationBase {
        /// <summary>
        /// Set once by the static constructor. It is passed, with errorCodePaths, to
        /// ConnectionStringUtil.Xj for every property set this class builds.
        /// </summary>
        private static string[] errorDescriptionPaths;
		private static string[] errorCodePaths;
        /// <summary>
        /// Virtual so subclasses can post-process the result, as AccountEndpointAuthenticator does.
        /// ApplyConnectionSettings returns the same object it is given, so the set returned here is
        /// the one seeded from the context.
        /// </summary>
        public virtual ConnectionProperties BuildConnectionProperties(RequestContext _connection) {
			ConnectionProperties _properties = _connection.et();
			ConnectionStringUtil.CX(_connection.eF(), _properties, true);
			
			ConnectionProperties _authprops = this.ApplyConnectionSettings(_connection, _properties);
			return _authprops;
		}
        
		public virtual ConnectionProperties ApplyConnectionSettings(RequestContext _connconstring, ConnectionProperties _props) {
			ConnectionSettings _connection = (ConnectionSettings)_connconstring.rN("connection");
			string _environment = ConnectionStringUtil.ji(_connection.dv("AzureEnvironment"), "GLOBAL");
			_props.UN("AzureEnvironment", _environment);
			
			ConnectionHelper.s(_props, _connection);
			
			ConnectionStringUtil.Xj(_props, errorDescriptionPaths, errorCodePaths);
			// The password-grant step receives the request context and casts the settings itself,
			// while the OpenID step receives the settings already cast here.
			this.ApplyPasswordGrant(_connconstring, _props);
			this.ApplyAzureAdOpenId(_connection, _props);
			return _props;
		}
			
		/// <summary>
		/// The base getters return null, so callers get a value only from a subclass override such
		/// as AccountEndpointAuthenticator's.
		/// </summary>
		public virtual string GetAccountEndpoint () {
			string _OAuthAcceptorURL = null;
			return _OAuthAcceptorURL;
		}
		
		public virtual string GetClientId () {
			string _OAuthAccessTokenURL = null;
			return _OAuthAccessTokenURL;
		}
		
		public virtual string GetTenantId () {
			string _OAuthAuthorizationURL = null;
			return _OAuthAuthorizationURL;
		}
		
		public virtual string GetResourceUri () {
			string _OAuthRefreshTokenURL = null;
			return _OAuthRefreshTokenURL;
		}
		
		
        public void ApplyPasswordGrant(RequestContext _connconstring, ConnectionProperties _props) {
			ConnectionSettings _connection = (ConnectionSettings)_connconstring.rN("connection");
			// When the jA check against AzurePassword passes, a throwaway property set is built
			// from the connection values plus the user. It is handed to SamlTokenClient.g together
			// with a separate fresh set for its output.
			if (ConnectionStringUtil.jA(_connection.dv (""), "AzurePassword")) {
				ConnectionProperties _initAuthProperties = _connconstring.et();
				ConnectionProperties _tempProperties = _connconstring.et();
				ConnectionHelper.s (_tempProperties, _connection);
				_tempProperties.UN("user", _connection.dv("user"));

				// A true result from g selects GrantType saml_1 and merges the produced auth
				// values into _props. A false result falls back to GrantType password.
				if(SamlTokenClient.g (_tempProperties, _initAuthProperties, _connection)) {
					_props.UN ("GrantType", "saml_1");
					ConnectionStringUtil.CX (_initAuthProperties, _props, false);
				} else {
					_props.UN("GrantType", "password");
				}
			}
		}
		public void ApplyAzureAdOpenId(ConnectionSettings _connection, ConnectionProperties _props) {
			string _oauthvalMethod = ConnectionStringUtil.ji (_props.rw(""), _connection.dv (""));
			if (ConnectionStringUtil.jA (_oauthvalMethod, "AzureADOpenID")) {
				// The tenant check comes before any write, so a missing AzureTenant leaves _props
				// untouched and fails with code 300.
				if(ConnectionStringUtil.cI (_connection.dv (AzureAdOAuthSettings.AzureTenantKey))) {
					throw new ConnectorException ("300", "When connecting using the AzureADOpenID Authentication, the AzureTenant must be specified!");
				}
				
				string _scope = _connection.dv ("scope");
				_props.UN ("scope", ConnectionStringUtil.ji (_scope, "openid offline_access"));
				_props.UN ("oauthendpointversion", "2.0");
			}
		}
		
		/// <summary>
		/// Static and independent of instance state. It throws code 300 before creating the token
		/// builder when the certificate string fails the cI check. Otherwise it returns the
		/// builder's E() output after passing it through PH, Fk and Fm, in that order.
		/// </summary>
		public static string CreateJwtAssertion(ConnectionSettings _connection) {
			int _certType = ConnectionStringUtil.Pd (_connection.dv("OAuthJWTCertType"));
			string _certString = _connection.dv("");
			string _certPassword = _connection.dv("OAuthJWTCertPassword");
			string _subject = ConnectionStringUtil.ji (_connection.dv("OAuthJWTSubject"), "*");

			if((ConnectionStringUtil.cI(_certString))) {
				throw new ConnectorException ("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
			}
			
			string _encodedClaims = null;
			JwtTokenBuilder _jwtTokenProvider = new JwtTokenBuilder (null, new object ());
			_jwtTokenProvider.H (2);
			_jwtTokenProvider.T(_certType, _certString, _certPassword, _subject);
			_encodedClaims = _jwtTokenProvider.E();
			string _assertion = ConnectionStringUtil.Fm (ConnectionStringUtil.Fk (ConnectionStringUtil.PH (_encodedClaims)));
			return _assertion;
		}
        /// <summary>
        /// The static constructor fills both path arrays before any member of the class is used, so
        /// ApplyConnectionSettings never sees them unset.
        /// </summary>
        static AzureAuthenticationBase() {
			string[] _temp1 = {
			"/json/error_description"
			};
			errorDescriptionPaths = _temp1;
			
			_temp1 = new String[] {
			"/json/error_codes"
			};
			errorCodePaths = _temp1;
			
		}
    }
	
}
