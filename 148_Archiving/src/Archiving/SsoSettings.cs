/*
 * Holds one fixed set of SSO settings: plain values such as realm, credentials, provider names and
 * login URL, several arrays of setting keys, and boolean flags. Instances come only from
 * SsoSettingsBuilder.Build, because the constructor is private. The builder collects values
 * through chainable With methods, and the constructor copies them back through the builder's
 * getters. Values never given to the builder stay null for strings and arrays and false for flags.
 */
using Archiving;
namespace Archiving {
	class SsoSettings {
		// Authentication
		public readonly string Realm;
		public readonly string Username;
		public readonly string Password;
		public readonly string ProviderName;
		public readonly string ProviderType;
		public readonly string ServiceName;
		/// <summary>
		/// Array fields are read-only references, not copies: an array passed to the builder is
		/// shared with every SsoSettings built from it, so changing its elements later changes what
		/// these fields show.
		/// </summary>
		public readonly string[] IdpUrlKeys;
		public readonly string[] EndpointKeys;
		public readonly string[] UsernameKeys;
		public readonly string[] PasswordKeys;
		public readonly string[] CertKeys;
		public readonly string[] CertTypeKeys;
		public readonly string[] CertSubjectKeys;
		public readonly string[] CertPasswordKeys;
		public readonly string[] ProviderKeys;
		public readonly string[] IdpKeys;
		public readonly string[] UserKeys;
		public readonly string[] PasswordKeyList;
		public readonly string[] ServiceKeys;
		public readonly string[] ProviderTypeKeys;
		public readonly string[] EndpointKeyList;
		public readonly string[] AuthSchemeKeys;
		public readonly string[] SubjectKeys;
		public readonly string[] IdpUrlKeyList;
		public readonly string[] ClientCertKeys;
		public readonly string[] ProviderSettingKeys;
		public readonly string LoginUrl;
		public readonly string[] ApplicationKeys;
		public readonly string[] PasswordAliases;
		public readonly bool UseSso;
		public readonly bool UseMfa;
		public readonly bool AllowBasicAuth;
		public readonly bool RequireTls;
		public readonly string ClientCertName;
        // Other
		public readonly string ServiceEndpoint;
		/// <summary>
		/// Every value is read from the builder once, here, so later builder calls do not affect
		/// this instance except through shared array contents.
		/// </summary>
		private SsoSettings(SsoSettingsBuilder builder) {
			Realm = builder.GetRealm();
			Username = builder.GetUsername();
			Password = builder.GetPassword();
			ProviderName = builder.GetProviderName();
			ProviderType = builder.GetProviderType();
			ServiceName = builder.GetServiceName();
			IdpUrlKeys = builder.GetIdpUrlKeys();
			EndpointKeys = builder.GetEndpointKeys();
			UsernameKeys = builder.GetUsernameKeys();
			PasswordKeys = builder.GetPasswordKeys();
			CertKeys = builder.GetCertKeys();
			CertTypeKeys = builder.GetCertTypeKeys();
			CertSubjectKeys = builder.GetCertSubjectKeys();
			CertPasswordKeys = builder.GetCertPasswordKeys();
			ProviderKeys = builder.GetProviderKeys();
			IdpKeys = builder.GetIdpKeys();
			UserKeys = builder.GetUserKeys();
			PasswordKeyList = builder.GetPasswordKeyList();
			ServiceKeys = builder.GetServiceKeys();
			ProviderTypeKeys = builder.GetProviderTypeKeys();
			EndpointKeyList = builder.GetEndpointKeyList();
			AuthSchemeKeys = builder.GetAuthSchemeKeys();
			SubjectKeys = builder.GetSubjectKeys();
			IdpUrlKeyList = builder.GetIdpUrlKeyList();
			ClientCertKeys = builder.GetClientCertKeys();
			ProviderSettingKeys = builder.GetProviderSettingKeys();
			LoginUrl = builder.GetLoginUrl();
			ApplicationKeys = builder.GetApplicationKeys();
			PasswordAliases = builder.GetPasswordAliases();
			UseSso = builder.GetUseSso();
			UseMfa = builder.GetUseMfa();
			AllowBasicAuth = builder.GetAllowBasicAuth();
			RequireTls = builder.GetRequireTls();
			ClientCertName = builder.GetClientCertName();
			// Other
			ServiceEndpoint = builder.GetServiceEndpoint();
		}
		/// <summary>
		/// The builder is mutable and reusable. Each Build call makes a new SsoSettings from the
		/// values set so far, so one builder can yield variants by changing a few values between
		/// calls.
		/// </summary>
		public sealed class SsoSettingsBuilder {
			// Authentication
			private string realm;
			/// <summary>
			/// These fields start at their defaults, null or false, until a With method assigns
			/// them.
			/// </summary>
			private string username;
			private string password;
			private string providerName;
			private string providerType;
			private string serviceName;
			private string[] idpUrlKeys;
			private string[] endpointKeys;
			private string[] usernameKeys;
			private string[] passwordKeys;
			private string[] certKeys;
			private string[] certTypeKeys;
			private string[] certSubjectKeys;
			private string[] certPasswordKeys;
			private string[] providerKeys;
			private string[] idpKeys;
			private string[] userKeys;
			private string[] passwordKeyList;
			private string[] serviceKeys;
			private string[] providerTypeKeys;
			private string[] endpointKeyList;
			private string[] authSchemeKeys;
			private string[] subjectKeys;
			private string[] idpUrlKeyList;
			private string[] clientCertKeys;
			private string[] providerSettingKeys;
			private string loginUrl;
			private string[] applicationKeys;
			private string[] passwordAliases;
			private bool useSso;
			private bool useMfa;
			private bool allowBasicAuth;
			private bool requireTls;
			private string clientCertName;
			private string serviceEndpoint;
			/// <summary>
			/// The getters exist so the outer constructor can read every value; each returns the
			/// stored reference without copying.
			/// </summary>
			public string GetRealm() {
				return realm;
			}
			public string GetUsername() {
				return username;
			}
			public string GetPassword() {
				return password;
			}
			public string GetProviderName() {
				return providerName;
			}
			public string GetProviderType() {
				return providerType;
			}
			public string GetServiceName() {
				return serviceName;
			}
			public string[] GetIdpUrlKeys() {
				return idpUrlKeys;
			}
			public string[] GetEndpointKeys() {
				return endpointKeys;
			}
			public string[] GetUsernameKeys() {
				return usernameKeys;
			}
			public string[] GetPasswordKeys() {
				return passwordKeys;
			}
			public string[] GetCertKeys() {
				return certKeys;
			}
			public string[] GetCertTypeKeys() {
				return certTypeKeys;
			}
			public string[] GetCertSubjectKeys() {
				return certSubjectKeys;
			}
			public string[] GetCertPasswordKeys() {
				return certPasswordKeys;
			}
			public string[] GetProviderKeys() {
				return providerKeys;
			}
			public string[] GetIdpKeys() {
				return idpKeys;
			}
			public string[] GetUserKeys() {
				return userKeys;
			}
			public string[] GetPasswordKeyList() {
				return passwordKeyList;
			}
			public string[] GetServiceKeys() {
				return serviceKeys;
			}
			public string[] GetProviderTypeKeys() {
				return providerTypeKeys;
			}
			public string[] GetEndpointKeyList() {
				return endpointKeyList;
			}
			public string[] GetAuthSchemeKeys() {
				return authSchemeKeys;
			}
			public string[] GetSubjectKeys() {
				return subjectKeys;
			}
			public string[] GetIdpUrlKeyList() {
				return idpUrlKeyList;
			}
			public string[] GetClientCertKeys() {
				return clientCertKeys;
			}
			public string[] GetProviderSettingKeys() {
				return providerSettingKeys;
			}
			public string GetLoginUrl() {
				return loginUrl;
			}
			public string[] GetApplicationKeys() {
				return applicationKeys;
			}
			public string[] GetPasswordAliases() {
				return passwordAliases;
			}
			public bool GetUseSso() {
				return useSso;
			}
			public bool GetUseMfa() {
				return useMfa;
			}
			public bool GetAllowBasicAuth() {
				return allowBasicAuth;
			}
			public bool GetRequireTls() {
				return requireTls;
			}
			public string GetClientCertName() {
				return clientCertName;
			}
			public string GetServiceEndpoint() {
				return serviceEndpoint;
			}
			/// <summary>
			/// Each With method stores its argument and returns this same builder so calls chain;
			/// repeating a call keeps the last value.
			/// </summary>
			public SsoSettingsBuilder WithRealm(string value) {
				realm = value;
				return this;
			}
			public SsoSettingsBuilder WithUsername(string value) {
				username = value;
				return this;
			}
			public SsoSettingsBuilder WithPassword(string value) {
				password = value;
				return this;
			}
			public SsoSettingsBuilder WithProviderName(string value) {
				providerName = value;
				return this;
			}
			public SsoSettingsBuilder WithProviderType(string value) {
				providerType = value;
				return this;
			}
			public SsoSettingsBuilder WithServiceName(string value) {
				serviceName = value;
				return this;
			}
			/// <summary>
			/// Key arrays are stored exactly as given, and null is accepted and later read back as
			/// null.
			/// </summary>
			public SsoSettingsBuilder WithIdpUrlKeys(string[] value) {
				idpUrlKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithEndpointKeys(string[] value) {
				endpointKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithUsernameKeys(string[] value) {
				usernameKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithPasswordKeys(string[] value) {
				passwordKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithCertKeys(string[] value) {
				certKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithCertTypeKeys(string[] value) {
				certTypeKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithCertSubjectKeys(string[] value) {
				certSubjectKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithCertPasswordKeys(string[] value) {
				certPasswordKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithProviderKeys(string[] value) {
				providerKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithIdpKeys(string[] value) {
				idpKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithUserKeys(string[] value) {
				userKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithPasswordKeyList(string[] value) {
				passwordKeyList = value;
				return this;
			}
			public SsoSettingsBuilder WithServiceKeys(string[] value) {
				serviceKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithProviderTypeKeys(string[] value) {
				providerTypeKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithEndpointKeyList(string[] value) {
				endpointKeyList = value;
				return this;
			}
			public SsoSettingsBuilder WithAuthSchemeKeys(string[] value) {
				authSchemeKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithSubjectKeys(string[] value) {
				subjectKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithIdpUrlKeyList(string[] value) {
				idpUrlKeyList = value;
				return this;
			}
			public SsoSettingsBuilder WithClientCertKeys(string[] value) {
				clientCertKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithProviderSettingKeys(string[] value) {
				providerSettingKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithLoginUrl(string value) {
				loginUrl = value;
				return this;
			}
			public SsoSettingsBuilder WithApplicationKeys(string[] value) {
				applicationKeys = value;
				return this;
			}
			public SsoSettingsBuilder WithPasswordAliases(string[] value) {
				passwordAliases = value;
				return this;
			}
			public SsoSettingsBuilder WithUseSso(bool value) {
				useMfa = value;
				return this;
			}
			public SsoSettingsBuilder WithUseMfa(bool value) {
				allowBasicAuth = value;
				return this;
			}
			public SsoSettingsBuilder WithAllowBasicAuth(bool value) {
				requireTls = value;
				return this;
			}
			public SsoSettingsBuilder WithClientCertName(string value) {
				clientCertName = value;
				return this;
			}
			public SsoSettingsBuilder WithServiceEndpoint(string value) {
				serviceEndpoint = value;
				return this;
			}
			/// <summary>
			/// Build does no validation: a fresh builder with nothing set gives settings whose
			/// strings and arrays are null and whose flags are false.
			/// </summary>
			public SsoSettings Build() {
				return new SsoSettings(this);
			}
		}
	}
}
