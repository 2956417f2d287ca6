/*
 * Holds OAuth, JWT, proxy and firewall settings for one connection or request, and sets up one SQL
 * driver's registries, shared configuration, dialect and statement writer. OAuthSettings is filled
 * in one pass by FromConnection or FromRequest, which push every raw value through a setter;
 * ApplyCallback has to run after SetParams because it writes into the parameters collection that
 * SetParams replaces. The static constructor of SnowflakeDriverSetup fills static registries and a
 * shared config. SnowflakeArrowProfile copies that base config through ApplyDefaults before adding
 * its own entries, and SnowflakeDialect attaches a SnowflakeSqlWriter to itself and applies the
 * static identifier quoting.
 */
namespace owo230N {
using System;

/// <summary>
/// Has only a private constructor, so no code outside this class can create an instance.
/// </summary>
internal class OAuthConstants
{
	private OAuthConstants() {}
}

/// <summary>
/// Mutable holder for every OAuth-related setting of one session. Most string setters turn null
/// into an empty string, so on a fresh instance those getters never return null. SetCustomValue,
/// SetJwtAssertionName, SetOtherOptions, SetRefreshToken and the logging, certificate, proxy and
/// firewall setters store null unchanged, so callers of their getters must allow for null.
/// Collection setters replace null with a new empty hhN.
/// </summary>
internal class OAuthSettings
{
	/// <summary>
	/// Assigned only through SetConnection, which FromConnection calls last, so an instance built
	/// by FromRequest keeps this null.
	/// </summary>
	private rlK connection;
	private string resultText1;
	private string resultText2;
	private string resultText3;
	private string resultText4;
	private hX helper;
	private hfA session;
// # Start: Methods =========
// #     Set and Look Up
	public string GetResponseUrl() {return responseUrl;}

	public string GetAccessTokenUrl() {return accessTokenUrl;}
	
	public void SetAccessTokenUrl(string value) {if (value==null) value=""; accessTokenUrl=value;}

	public string GetRequestTokenUrl() {return requestTokenUrl;}
	
	public void SetRequestTokenUrl(string value) {if (value==null) value=""; requestTokenUrl=value;}

	public string GetAuthorizeUrl() {return authorizeUrl;}
	
	public void SetAuthorizeUrl(string value) {if (value==null) value=""; authorizeUrl=value;}
	
	public string GetVerifier() {return verifier;}
	
	public void SetVerifier(string value) {if (value==null) value=""; verifier=value;}

	/// <summary>
	/// Picks the name of the verifier parameter. A non-empty verifierParamName wins. Otherwise
	/// version "1.0" gives "oauth_verifier", and any other version, for example "2.0", gives
	/// "code".
	/// </summary>
	public string GetVerifierParamName() {
		if (!verifierParamName.Equals("")) {
			return verifierParamName;
		} else if (version.Equals("1.0")) {
			return "oauth_verifier";
		} else {
			return "code";
		}
	}

	public string GetVersion() {return version;}
	
	/// <summary>
	/// Null becomes "1.0" rather than empty, so an instance with no version set reads as OAuth 1.0
	/// in GetVerifierParamName.
	/// </summary>
	public void SetVersion(string value) {if (value==null) value="1.0"; version=value;}
	
	public void SetUser(string value) {if (value==null) value=""; user=value; }
	
	public string GetUser() {return user;}
	
	public void SetPassword(string value) {if (value==null) value=""; password=value;}
	
	public string GetPassword() {return password;}
	
	public void SetScope(string value) {if (value==null) value=""; scope=value;}
	
	public string GetScope() {return scope;}
	
	public string GetClientId() {return clientId;}
	
	public void SetClientId(string value) {if (value==null) value=""; clientId=value;}
	
	public string GetClientSecret() {return clientSecret;}
	
	public void SetClientSecret(string value) {if (value==null) value=""; clientSecret=value;}
	
	public string GetLaunchBrowserCmd() {return launchBrowserCmd;}
	
	public void SetLaunchBrowserCmd(string value) {if (value==null) value=""; launchBrowserCmd=value;}
	
	public string GetCallbackUrl() {return callbackUrl;}
	
	public void SetCallbackUrl(string value) {if (value==null) value=""; callbackUrl=value;}
	
	/// <summary>
	/// Sets the callback URL and may add a "state" entry to parameters. When OK.Ao matches the
	/// request's EvdeFenApp value against a fixed app name, and url does not match the fixed
	/// callback address, the caller's url is stored as "state" and callbackUrl is forced to that
	/// fixed address. This bypasses SetCallbackUrl. In every other case url goes through
	/// SetCallbackUrl, and state is added only when OK.ip(state) is false. Both factories call this
	/// after SetParams, because a later SetParams would discard the added entry.
	/// </summary>
	public void ApplyCallback(heX request) {
		string url = OK.An(request.kL("callback_url"), "");
		string state = OK.An(request.kL("state"), "");

		if (OK.Ao(request.kL("EvdeFenApp"), "CloudHub") && !OK.Ao(url, "https://oauth.example/oauth/")) {
			parameters.l("state", url);
			callbackUrl = "https://oauth.example/oauth/";
		} else {
			SetCallbackUrl(url);
			if (!OK.ip(state)) {
				parameters.l("state", state);
			}
		}
	}
	
	public string GetToken() {return this.token;}
	
	public void SetToken(string value) {if (value==null) value=""; this.token=value;}

	public string GetTokenSecret() {return this.tokenSecret;}
	
	public void SetTokenSecret(string value) {if (value==null) value=""; this.tokenSecret=value;}

	public int GetSignMethod() {return this.signMethod;}
	
	/// <summary>
	/// Maps a method name to a code after uppercasing it: HMAC-SHA1 gives 0, RSA-SHA1 gives 1,
	/// PLAINTEXT gives 2 and HMAC-SHA256 gives 3. For example, "hmac-sha256" stores 3. An unmatched
	/// name, or a value for which OK.ip is true, leaves the previous code in place, which on a new
	/// instance is 0.
	/// </summary>
	public void SetSignMethod(string value) {
		if (value==null) value="";
		if (!OK.ip(value)) {
			value = value.ToUpper();
			if (value.Equals("HMAC-SHA1")) {
				this.signMethod=0;
			} else if (value.Equals("HMAC-SHA256")) {
				this.signMethod=3;
			} else if (value.Equals("RSA-SHA1")) {
				this.signMethod=1;
			} else if (value.Equals("PLAINTEXT")) {
				this.signMethod=2;
			}
		}
	}
	
	public bool GetOptionFlag() {return this.optionFlag;}
	
	public void SetOptionFlag(bool value) {this.optionFlag=value;}
	
	public string GetCustomValue() {return this.customValue;}
	
	public void SetCustomValue(string value) {this.customValue=value;}
	
	public int GetMode() {return this.mode;}

	public string GetGrantType() {return this.grantType;}
	
	public void SetGrantType(string value) {if (value==null) value=""; this.grantType=value;}
	
	public string GetPostData() {return this.postData;}
	
	public void SetPostData(string value) {if (value==null) value=""; this.postData=value;}
	
	public void SetLastRequest(string value) {if (value==null) value=""; lastRequest=value;}
	
	public void SetLastResponse(string value) {if (value==null) value=""; this.lastResponse=value;}
	
	public hhN GetParams() {return this.parameters;}
	
	/// <summary>
	/// Replacing null with a new hhN keeps GetParams and ApplyCallback's parameters.l call from
	/// dereferencing null.
	/// </summary>
	public void SetParams(hhN value) {if (value==null) value=new hhN(); this.parameters=value;}
	
	public hhN GetExtraParams() {return this.extraParams;}
	
	public hhN GetPostDataParams() {return this.postDataParams;}
	
	public void SetPostDataParams(hhN value) {if (value==null) value=new hhN(); this.postDataParams=value;}

	public void SetJwtAssertionName(string value) {this.jwtAssertionName=value;}
	
	public string GetJwtAssertionName() {return this.jwtAssertionName;}
	
	public bool GetSecondaryFlag() {return this.secondaryFlag;}
	
	public void SetIncludeCallbackUrl(bool value) {this.includeCallbackUrl=value;}
	
	public bool GetIncludeCallbackUrl() {return this.includeCallbackUrl;}
	
	public hhN GetUrlParams() {return urlParams;}
	
	public void SetUrlParams(hhN value) {if (value==null) value=new hhN(); urlParams=value;}
	
	public bool GetUseJwt() {return this.useJwt;}
	
	public void SetUseJwt(bool value) {this.useJwt=value;}
	
	public string GetJwtIssuer() {return this.jwtIssuer;}
	
	public void SetJwtIssuer(string value) {if (value==null) value=""; this.jwtIssuer=value;}
	
	public string GetJwtSubject() {return this.jwtSubject;}
	
	public void SetJwtSubject(string value) {if (value==null) value=""; this.jwtSubject=value;}
	
	public hhN GetJwtExtraClaims() {return this.jwtExtraClaims;}
	
	public void SetJwtExtraClaims(hhN value) {if (value==null) value=new hhN(); this.jwtExtraClaims=value;}
	
	public hhN GetJwtExtraHeaders() {return this.jwtExtraHeaders;}
	
	public void SetJwtExtraHeaders(hhN value) {if (value==null) value=new hhN(); this.jwtExtraHeaders=value;}
	
	public bool GetUseJwtCertStore() {return this.useJwtCertStore;}
	
	public void SetUseJwtCertStore(bool value) {this.useJwtCertStore=value;}
	
	public string GetJwtAudience() {return this.jwtAudience;}
	
	public void SetJwtAudience(string value) {if (value==null) value=""; this.jwtAudience=value;}
	
	public string GetJwtScope() {return this.jwtScope;}
	
	public void SetJwtScope(string value) {if (value==null) value=""; this.jwtScope=value;}
	
	public string GetJwtSignatureAlgorithm() {return this.jwtSignatureAlgorithm;}
	
	/// <summary>
	/// Uppercases first and then rewrites the alias RSA-SHA256 to RS256. So "rsa-sha256" is stored
	/// as "RS256", while "hs256" is stored as "HS256".
	/// </summary>
	public void SetJwtSignatureAlgorithm(string value) {if (value==null) value=""; this.jwtSignatureAlgorithm=value.ToUpper(); if (this.jwtSignatureAlgorithm.Equals("RSA-SHA256")) {this.jwtSignatureAlgorithm="RS256";}}
	
	public int GetJwtValidityTime() {return this.jwtValidityTime;}
	
	public void SetJwtValidityTime(int value) {this.jwtValidityTime=value;}
	
	public long GetTokenTimestamp() {return this.tokenTimestamp;}
	
	public string GetJwtCertStore() {return this.jwtCertStore;}
	
	public void SetJwtCertStore(string value) {if (value==null) value=""; this.jwtCertStore=value;}

	public int GetJwtCertStoreType() {return this.jwtCertStoreType;}
	
	public void SetJwtCertStoreType(int value) {this.jwtCertStoreType=value;}

	/// <summary>
	/// Sets the certificate store type from text. A null value returns without changing the current
	/// type. A result of -1 from OK.MC throws the object that hfp.i returns, with a message quoting
	/// the rejected value. Any other result is stored through SetJwtCertStoreType.
	/// </summary>
	public void ParseJwtCertStoreType(string value) {
		int type;
		type = OK.MC(value);
		if (value==null) return;
		if (type==-1) {
			throw hfp.i("OAuthContextException", "The OAuthJWTCertType value '" + value + "' is invalid.", new object[0]);
		}
		this.SetJwtCertStoreType(type);
	}
	
	public string GetJwtCertStorePassword() {return jwtCertStorePassword;}
	
	public void SetJwtCertStorePassword(string value) {if (value==null) value=""; jwtCertStorePassword=value;}

	public string GetJwtCertSubject() {return jwtCertSubject;}

	public void SetJwtCertSubject(string value) {if (value==null) value=""; jwtCertSubject=value;}

	public string GetSuccessMessage() {return successMessage;}
	
	public string GetFailureMessage() {return this.failureMessage;}
	
	public string GetOtherOptions() {return otherOptions;}
	
	public void SetOtherOptions(string value) {otherOptions=value;}

	public string GetRefreshToken() {return this.refreshToken;}
	
	public void SetRefreshToken(string value) {this.refreshToken=value;}

	public int GetServerPort() {return this.serverPort;}
	
	public void SetServerPort(int value) {this.serverPort=value;}

	public string GetLogFile() {return this.logFile;}
	
	public void SetLogFile(string value) {this.logFile=value;}
	
	public string GetVerbosity() {return this.verbosity;}
	
	public void SetVerbosity(string value) {this.verbosity=value;}
	
	public bool GetHideRequestFromLogFile() {return this.hideRequestFromLogFile;}
	
	public void SetHideRequestFromLogFile(bool value) {this.hideRequestFromLogFile=value;}

	public int GetWebServerTimeout() {return this.webServerTimeout;}
	
	public void SetWebServerTimeout(int value) {this.webServerTimeout=value;}
	
	public string GetSslCert() {return this.sslCert;}
	
	public void SetSslCert(string value) {this.sslCert=value;}
	
	public string GetFirewallServer() {return this.firewallServer;}
	
	public void SetFirewallServer(string value) {this.firewallServer=value;}
	
	public string GetFirewallType() {return this.firewallType;}
	
	public void SetFirewallType(string value) {this.firewallType=value;}
	
	public string GetFirewallUser() {return this.firewallUser;}
	
	public void SetFirewallUser(string value) {this.firewallUser=value;}
	
	public string GetFirewallPassword() {return this.firewallPassword;}
	
	public void SetFirewallPassword(string value) {this.firewallPassword=value;}
	
	public string GetFirewallPort() {return this.firewallPort;}
	
	public void SetFirewallPort(string value) {this.firewallPort=value;}
	
	public string GetProxyAuto() {return this.proxyAuto;}
	
	public void SetProxyAuto(string value) {this.proxyAuto=value;}
	
	public string GetProxyAuthScheme() {return proxyAuthScheme;}
	
	public void SetProxyAuthScheme(string value) {proxyAuthScheme=value;}
	
	public string GetProxySslType() {return this.proxySslType;}
	
	public void SetProxySslType(string value) {this.proxySslType=value;}
	
	public string GetProxyServer() {return this.proxyServer;}
	
	public void SetProxyServer(string value) {this.proxyServer=value;}

	public string GetProxyUser() {return this.proxyUser;}
	
	public void SetProxyUser(string value) {this.proxyUser=value;}
	
	public string GetProxyPassword() {return this.proxyPassword;}
	
	public void SetProxyPassword(string value) {this.proxyPassword=value;}
	
	public string GetProxyPort() {return this.proxyPort;}
	
	public void SetProxyPort(string value) {this.proxyPort=value;}
	
	public string GetRecordToFile() {return this.recordToFile;}
	
	public void SetRecordToFile(string value) {this.recordToFile=value;}
	
	public hX GetHelper() {return this.helper;}
	
	public bool GetAllowBrowser() {return this.allowBrowser;}
	
	/// <summary>
	/// Builds settings from a connection by reading each key through connection.sk and passing the
	/// result to the matching setter. Boolean keys go through OK.At and numbers through OK.Ax, each
	/// with a second argument equal to the field's initial value. Unlike FromRequest, it sets no
	/// JWT assertion name, extra headers or extra claims, and it stores the connection itself last.
	/// An invalid jwt_cert_store_type makes ParseJwtCertStoreType throw, so no instance is
	/// returned.
	/// </summary>
	public static OAuthSettings FromConnection(rlK connection) {
		OAuthSettings settings = new OAuthSettings();
		settings.SetAccessTokenUrl(connection.sk("access_token_url"));	
		settings.SetVerifier(connection.sk("verifier"));	
		settings.SetVersion(connection.sk("version"));
		settings.SetUser(connection.sk("user"));
		settings.SetPassword(connection.sk("password"));
		settings.SetScope(connection.sk("scope"));
		settings.SetClientId(connection.sk("client_id"));
		settings.SetClientSecret(connection.sk("client_secret"));
		settings.SetLaunchBrowserCmd(connection.sk("launch_browser_cmd"));
		settings.SetIncludeCallbackUrl(OK.At(connection.sk("include_callback_url"), true));
		settings.SetToken(connection.sk("token"));
		settings.SetTokenSecret(connection.sk("token_secret"));
		settings.SetSignMethod(connection.sk("sign_method"));
		settings.SetGrantType(connection.sk("grant_type"));
		settings.SetPostData(connection.sk("post_data"));
		// The three collections come from OK.pn with the key patterns param:*, postdataparam:* and
		// urlparam:*, applied to what connection.gM() returns. ApplyCallback also accepts that
		// same object as an heX.
		settings.SetParams(OK.pn(connection.gM(), "param:*"));
		settings.SetPostDataParams(OK.pn(connection.gM(), "postdataparam:*"));
		settings.SetUrlParams(OK.pn(connection.gM(), "urlparam:*"));
		// Must follow SetParams; if it ran earlier, any "state" entry it adds would be lost when
		// SetParams replaced the collection.
		settings.ApplyCallback(connection.gM());
		settings.SetAuthorizeUrl(connection.sk("authorize_url"));
		settings.SetRequestTokenUrl(connection.sk("request_token_url"));
		settings.SetOtherOptions(connection.sk("other_options"));
		settings.SetRefreshToken(connection.sk("refresh_token"));
		settings.SetLogFile(connection.sk("logfile"));
		settings.SetVerbosity(connection.sk("verbosity"));
		settings.SetHideRequestFromLogFile(OK.At(connection.sk("hiderequestfromlogfile"), false));
		settings.SetUseJwt(OK.At(connection.sk("oauth_use_jwt"), false));
		settings.SetJwtIssuer(connection.sk("jwt_issuer"));
		settings.SetJwtSubject(connection.sk("jwt_subject"));
		settings.SetJwtAudience(connection.sk("jwt_audience"));
		settings.SetJwtScope(connection.sk("jwt_scope"));
		settings.SetJwtSignatureAlgorithm(connection.sk("jwt_signature_algorithm"));
		// The cert store type string always goes through ParseJwtCertStoreType here, whereas
		// FromRequest first tests it with OK.Ao.
		settings.ParseJwtCertStoreType(connection.sk("jwt_cert_store_type"));	
		settings.SetJwtCertStore(connection.sk("jwt_cert_store"));
		settings.SetUseJwtCertStore(OK.At(connection.sk("oauth_use_jwt_cert_store"), false));
		settings.SetJwtCertStorePassword(connection.sk("jwt_cert_store_password"));
		settings.SetJwtCertSubject(connection.sk("jwt_cert_subject"));
		settings.SetJwtValidityTime(OK.Ax(connection.sk("jwt_validity_time"), 3600));
		settings.SetWebServerTimeout(OK.Ax(connection.sk("webservertimeout"), 120));
		settings.SetSslCert(connection.sk("SSLCert"));
		settings.SetFirewallServer(connection.sk("firewall_server"));
		settings.SetFirewallType(connection.sk("firewall_type"));
		settings.SetFirewallUser(connection.sk("firewall_user"));
		settings.SetFirewallPassword(connection.sk("firewall_password"));
		settings.SetFirewallPort(connection.sk("firewall_port"));
		settings.SetProxyAuto(connection.sk("proxy_auto"));
		settings.SetProxyAuthScheme(connection.sk(""));
		settings.SetProxySslType(connection.sk("proxy_ssltype"));
		settings.SetProxyServer(connection.sk("proxy_server"));
		settings.SetProxyUser(connection.sk("proxy_user"));
		settings.SetProxyPassword(connection.sk("proxy_password"));
		settings.SetProxyPort(connection.sk("proxy_port"));
		settings.SetRecordToFile(connection.sk("recordtofile"));
		settings.SetIsVendorApp(OK.At(connection.sk("iscdataapp"), false));
		// Stored last, so GetConnection returns this connection only on instances built here.
		settings.SetConnection(connection);
		return settings;
	}

	/// <summary>
	/// Builds settings from request values read through request.kL, in the same order as
	/// FromConnection, including ApplyCallback after SetParams. It adds the assertion name, extra
	/// JWT headers and claims, and a two-way treatment of the cert store type, and it leaves the
	/// connection null.
	/// </summary>
	public static OAuthSettings FromRequest(heX request) {
		OAuthSettings settings = new OAuthSettings();
		settings.SetAccessTokenUrl(request.kL("access_token_url"));	
		settings.SetVerifier(request.kL("verifier"));	
		settings.SetVersion(request.kL("version"));
		settings.SetUser(request.kL("user"));
		settings.SetPassword(request.kL("password"));
		settings.SetScope(request.kL("scope"));
		settings.SetClientId(request.kL("client_id"));
		settings.SetClientSecret(request.kL("client_secret"));
		settings.SetLaunchBrowserCmd(request.kL("launch_browser_cmd"));
		settings.SetIncludeCallbackUrl(OK.At(request.kL("include_callback_url"), true));
		settings.SetToken(request.kL("token"));
		settings.SetTokenSecret(request.kL("token_secret"));
		settings.SetSignMethod(request.kL("sign_method"));
		settings.SetGrantType(request.kL("grant_type"));
		settings.SetPostData(request.kL("post_data"));
		settings.SetParams(OK.pn(request, "param:*"));
		settings.SetPostDataParams(OK.pn(request, "postdataparam:*"));
		settings.SetUrlParams(OK.pn(request, "urlparam:*"));
		settings.ApplyCallback(request);
		settings.SetAuthorizeUrl(request.kL("authorize_url"));
		settings.SetRequestTokenUrl(request.kL("request_token_url"));
		settings.SetOtherOptions(request.kL("other_options"));
		settings.SetRefreshToken(request.kL("refresh_token"));
		settings.SetLogFile(request.kL("logfile"));
		settings.SetVerbosity(request.kL("verbosity"));
		settings.SetHideRequestFromLogFile(OK.At(request.kL("hiderequestfromlogfile"), false));
		settings.SetUseJwt(OK.At(request.kL("oauth_use_jwt"), false));
		settings.SetJwtIssuer(request.kL("jwt_issuer"));
		settings.SetJwtSubject(request.kL("jwt_subject"));
		settings.SetJwtAudience(request.kL("jwt_audience"));
		settings.SetJwtScope(request.kL("jwt_scope"));
		settings.SetJwtSignatureAlgorithm(request.kL("jwt_signature_algorithm"));
		// When OK.ip is true for the value, the field keeps its initial value "assertion".
		if (!OK.ip(request.kL("jwt_assertion_name"))) {
			settings.SetJwtAssertionName(request.kL("jwt_assertion_name"));
		}
		hhN headers = new hhN();
		// Pairs two parallel lists by position: the name at index i of jwt_extraHeaderParams is
		// paired with the value at index i of jwt_extraHeaderParamsValue. The count comes only
		// from the names list, as returned by request.kX.
		for (int index = 0; (index < request.kX("jwt_extraHeaderParams")); index += 1) {
			string name = request.qq("jwt_extraHeaderParams", index);
			string value = request.qq("jwt_extraHeaderParamsValue", index);
			headers.l(name, value);
		}
		settings.SetJwtExtraHeaders(headers);
		hhN claims = new hhN();
		// Uses the same positional pairing as the header loop, here over jwt_extraClaimParams and
		// jwt_extraClaimParamsValue.
		for (int index = 0; (index < request.kX("jwt_extraClaimParams")); index += 1) {
			string name = request.qq("jwt_extraClaimParams", index);
			string value = request.qq("jwt_extraClaimParamsValue", index);
			claims.l(name, value);
		}
		settings.SetJwtExtraClaims(claims);
		// certType is OK.An of the request value with "0" as its second argument. When
		// OK.Ao(certType) is true, the type is stored through OK.Ax with 0 as the second argument.
		// Otherwise the text goes to ParseJwtCertStoreType, which can throw.
		string certType = OK.An(request.kL("jwt_cert_store_type"), "0");
		if (OK.Ao(certType)) {
			settings.SetJwtCertStoreType(OK.Ax(certType, 0));
		} else {
			settings.ParseJwtCertStoreType(certType);
		}
		settings.SetJwtCertStore(request.kL("jwt_cert_store"));
		settings.SetUseJwtCertStore(OK.At(request.kL("oauth_use_jwt_cert_store"), false));
		settings.SetJwtCertStorePassword(request.kL("jwt_cert_store_password"));
		settings.SetJwtCertSubject(request.kL("jwt_cert_subject"));
		settings.SetJwtValidityTime(OK.Ax(request.kL("jwt_validity_time"), 3600));
		settings.SetWebServerTimeout(OK.Ax(request.kL("webservertimeout"), 120));
		settings.SetSslCert(request.kL("SSLCert"));
		settings.SetFirewallServer(request.kL("firewall_server"));
		settings.SetFirewallType(request.kL("firewall_type"));
		settings.SetFirewallUser(request.kL("firewall_user"));
		settings.SetFirewallPassword(request.kL("firewall_password"));
		settings.SetFirewallPort(request.kL("firewall_port"));
		settings.SetProxyAuto(request.kL("proxy_auto"));
		settings.SetProxyAuthScheme(request.kL(""));
		settings.SetProxySslType(request.kL("proxy_ssltype"));
		settings.SetProxyServer(request.kL("proxy_server"));
		settings.SetProxyUser(request.kL("proxy_user"));
		settings.SetProxyPassword(request.kL("proxy_password"));
		settings.SetProxyPort(request.kL("proxy_port"));
		settings.SetRecordToFile(request.kL("recordtofile"));
		settings.SetIsVendorApp(OK.At(request.kL("iscdataapp"), false));
		return settings;
	}

	public string GetResultText1() {return resultText1;}

	public string GetResultText2() {return resultText2;}

	public string GetResultText3() {return resultText3;}

	public string GetResultText4() {return resultText4;}

	public rlK GetConnection() {return connection;}
	
	public void SetConnection(rlK value) {connection=value;}
	
	public bool GetIsActive() {return this.isActive;}
	
	public hfA GetSession() {return this.session;}
	
	public bool GetIsVendorApp() {return this.isVendorApp;}
	
	public void SetIsVendorApp(bool value) {this.isVendorApp=value;}
	
	public void SetAdditionalValue1(string value) {if (value==null) value=""; this.additionalValue1=value;}
	
	public string GetAdditionalValue1() {return this.additionalValue1;}

	public void SetAdditionalValue2(string value) {if (value==null) value=""; this.additionalValue2=value;}
	
	public string GetAdditionalValue2() {return this.additionalValue2;}
	
	public void SetAdditionalValue3(string value) {if (value==null) value=""; this.additionalValue3=value;}
	
	public string GetAdditionalValue3() {return this.additionalValue3;}
// # End: Methods =========

	private string accessTokenUrl = "";
	private string requestTokenUrl = "";
	private string authorizeUrl = "";
	private string verifier = "";
	private string verifierParamName = "";
	private string version = "1.0";
	private string user = "";
	private string password = "";
	private string scope = "";
	private string clientId = "";
	private string clientSecret = "";
	private string callbackUrl = "";
	private string token = "";
	private string tokenSecret = "";
	private bool useJwt = false;
	private bool useJwtCertStore = false;
	private bool isActive = true;
	private bool isVendorApp = false;
	private string jwtIssuer = "";
	private string jwtSubject = "";
	private string jwtAudience = "";
	private string jwtScope = "";
	private int jwtCertStoreType = 0;
	private string jwtCertStore = "";
	private string jwtCertStorePassword = "";
	private string jwtCertSubject = "";
	private string jwtSignatureAlgorithm = "";
	private int jwtValidityTime = 3600;
	private long tokenTimestamp = 0L;
	private int signMethod = 0;
	private string customValue = "";
	private int mode = 1;
	private bool optionFlag = false;
	private string grantType = "";
	private string postData = "";
	private hhN parameters = new hhN();
	private hhN extraParams = new hhN();
	private hhN postDataParams = new hhN();
	private hhN jwtExtraClaims = new hhN();
	private hhN jwtExtraHeaders = new hhN();
	private hhN urlParams = new hhN();
	private string note = "";
	private string successMessage = "OAuth Authorization Successful!";
	private string failureMessage = "OAuth Authorization Failed!";
	private string otherOptions = "";
	private string refreshToken = "";
	private string logFile = "";
	private string verbosity = "";
	private int serverPort = -1;
	private string launchBrowserCmd = "";
	private bool hideRequestFromLogFile = false;
	private string responseUrl = "";
	private string lastRequest = "";
	private string lastResponse = "";
	private int webServerTimeout = 120;
	private bool allowBrowser = true;
	private string sslCert = "";
	private string firewallServer = "";
	private string firewallType = "";
	private string firewallUser = "";
	private string firewallPassword = "";
	private string firewallPort = "";
	private string proxyAuto = "";
	private string proxyAuthScheme = "";
	private string proxySslType = "";
	private string proxyServer = "";
	private string proxyUser = "";
	private string proxyPassword = "";
	private string proxyPort = "";
	private string recordToFile = "";
	private bool secondaryFlag = false;
	private bool includeCallbackUrl = true;
	private string jwtAssertionName = "assertion";
	private string additionalValue1 = "";
	private string additionalValue2 = "";
	private string additionalValue3 = "";

	public OAuthSettings() {}
}


/// <summary>
/// Name and value pair with an enabled flag. Only the value can change after construction, through
/// SetValue.
/// </summary>
internal class NameValueItem
{
	private string name;
	
	private string value;

	private bool enabled;
// # Start: Methods =========
// #     Set and Look Up
	public NameValueItem() : this("", "", true) {
	}
	/// <summary>
	/// Delegates to the three-argument constructor with enabled set to true; the parameterless
	/// constructor does the same with two empty strings.
	/// </summary>
	public NameValueItem(string name, string val) : this(name, val, true) {
	}
	public NameValueItem(string name, string val, bool enabled) {
		this.name = name;
		this.value = val;
		this.enabled = enabled;
	}

	public string GetName() {
		return this.name;
	}
	
	public string GetValue() {
		return this.value;
	}

	public bool IsEnabled() {
		return this.enabled;
	}
	
	public void SetValue(string str) {
		this.value = str;
	}
// # End: Methods =========
}

/// <summary>
/// Describes one named item through a description, a gAX value and a gSm kind, each assigned
/// separately through its setter.
/// </summary>
internal class DescriptorInfo
{
	private string name;
	private string description;
	private gAX value;
	private gSm kind;
	private gCg<string> options = null;

	public DescriptorInfo() {}

	public string GetName() {return name;}

	public void SetName(string value) {name=value;}

	public void SetKind(gSm value) {kind=value;}

	public void SetDescription(string value) {description=value;}

	public gAX GetValue() {return this.value;}

	public void SetValue(gAX value) {this.value=value;}
}

internal class SnowflakeTag
{
	public SnowflakeTag() {}
}

/// <summary>
/// Static registries and defaults for the driver, all created in the static constructor. The C#
/// runtime runs that constructor once, before the first use of any static member, such as
/// SnowflakeDialect's read of identifierQuoting.
/// </summary>
internal class SnowflakeDriverSetup
{
	/// <summary>
	/// Maps each operation name to a System.Type rather than an instance; the static constructor
	/// adds 14 entries through nk.
	/// </summary>
	public static rVp<string, System.Type> operations;
	public static rVp<string, System.Type> extraOperations;
	/// <summary>
	/// Its first argument "\"{0}\"" wraps an identifier in double quotes, so orders becomes
	/// "orders". SnowflakeDialect passes this object to KO.
	/// </summary>
	public static gYd identifierQuoting;
	/// <summary>
	/// Set to true in the static constructor and passed to settings.hw as the second argument when
	/// SnowflakeArrowProfile.Md reads "enablearrow".
	/// </summary>
	public static bool enableArrowByDefault;
	public static gZX sharedConfig;

	/// <summary>
	/// Builds a chain of KN links in which each constructor receives the provider and the previous
	/// link, starting from gVK with null. When mode is the same object as gZb.X, the chain has five
	/// links ending in rYw; otherwise it has four links ending in gql. The last link, together with
	/// a new hbd, goes into hpS, which ggN wraps and returns.
	/// </summary>
	public static KN BuildPipeline(Sw provider, gZb mode) {
		KN first, second, third, fourth, fifth;
		ZU handler;
		KN result;
		// ReferenceEquals compares identity, so a different gZb instance that merely equals gZb.X
		// takes the four-link branch.
		if (object.ReferenceEquals(mode, gZb.X)) {
			first = new gVK(provider, null);
			second = new gVI(provider, first);
			third = new hpY(provider, second);
			fourth = new gql(provider, third);
			fifth = new rYw(provider, fourth);
			// The double cast through object compiles for any provider; at run time it throws
			// InvalidCastException when the provider is not an SO.
			handler = new hpS((SO)(object)provider, fifth, new hbd());
			result = new ggN(provider, handler);
		} else {
			first = new gVK(provider, null);
			second = new gVI(provider, first);
			third = new hpY(provider, second);
			fourth = new gql(provider, third);
			handler = new hpS((SO)(object)provider, fourth, new hbd());
			result = new ggN(provider, handler);
		}
		return result;
	}

	/// <summary>
	/// Creates every static member and then fills them. Clearing gXm.d first means the list holds
	/// exactly the 16 entries added below once this finishes, and anything placed there earlier is
	/// dropped. The shared config receives the SnowflakeArrowProfile type under key 93 and then the
	/// common defaults.
	/// </summary>
	static SnowflakeDriverSetup() {
		operations = new rVp<string, System.Type>();
		extraOperations = new rVp<string, System.Type>();
		identifierQuoting = new gYd("\"{0}\"", "?", true, false, true, false, false);
		enableArrowByDefault = true;
		sharedConfig = new gZX();
		gXm.d.Clear();
		gXm.d.Add(new hbl());
		gXm.d.Add(new hbp());
		gXm.d.Add(new hbZ());
		gXm.d.Add(new hAe());
		gXm.d.Add(new hAg());
		gXm.d.Add(new hAh());
		gXm.d.Add(new hAr());
		gXm.d.Add(new hAw());
		gXm.d.Add(new hAN());
		gXm.d.Add(new hAJ());
		gXm.d.Add(new hAI());
		gXm.d.Add(new hAT());
		gXm.d.Add(new hAO());
		gXm.d.Add(new hAd());
		gXm.d.Add(new hAq());
		gXm.d.Add(new hAV());
		sharedConfig.O((gZU)93, typeof(SnowflakeArrowProfile));
		ApplyDefaults(sharedConfig);
		// Keys are fixed uppercase dotted names; each maps to the type that handles that
		// operation.
		operations.nk("COREOPS.LOGINIMPL", typeof(hpg));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.LISTCATALOG", typeof(hmr));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.LISTSCHEMA", typeof(hmJ));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.LISTTABLES", typeof(hmI));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.LISTVIEWS", typeof(hmT));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.LISTCOLUMNS", typeof(hmh));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.EXECUTESELECT", typeof(hAX));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.EXECUTEDELETE", typeof(hAb));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.EXECUTEPOST", typeof(hAm));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.EXECUTEUPDATE", typeof(hme));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.LISTPROCEDURES", typeof(hmN));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.LISTPROCEDUREPARAMETERS", typeof(hmw));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.EXECUTECALL", typeof(hAY));
		operations.nk("MELMETRO.SNOWFLAKEADOOPS.EXECUTEOPERATION", typeof(hAA));
	}

	/// <summary>
	/// Writes the common set of entries into the given config through O. Both the static shared
	/// config and each config built by SnowflakeArrowProfile.rb call it, so they start from the
	/// same base. The arrow profile's extra keys (13, 158, 80, 37) do not overlap with any key set
	/// here.
	/// </summary>
	public static void ApplyDefaults(gZX config) {
		config.O((gZU)144, false);
		config.O((gZU)154, true);
		config.O((gZU)155, true);
		config.O((gZU)89, new string[] { "TICKS", "TIMETICKS" });
		config.O((gZU)132, true);
		config.O((gZU)5, true);
		config.O((gZU)76, new string[] { "FunctionSubstitute", "FormulaAlias", "ResolveTableAlias", "WrapSubExpr" });
		config.O((gZU)135, "FullFunction");
		config.O((gZU)63, "\"");
		config.O((gZU)62, "\"");
		// Each call creates a new hbS here, and a new hbm at key 139, so separate configs never
		// share these objects.
		config.O((gZU)49, new hbS());
		config.O((gZU)24, "Database");
		config.O((gZU)118, false);
		config.O((gZU)173, true);
		config.O((gZU)70, new string[] { "Url", "User", "Account", "Warehouse", "Database", "Schema" });
		config.O((gZU)23, true);
		config.O((gZU)99, typeof(hmY));
		config.O((gZU)59, typeof(hmV));
		config.O((gZU)137, "NoFormula");
		config.O((gZU)14, "HEXTEXT");
		config.O((gZU)188, 5242880);
		// Holds two comma-separated name=value pairs in one string.
		config.O((gZU)88, "BatchSize=100000,CommandTimeout=3000");
		config.O((gZU)52, true);
		config.O((gZU)175, "*");
		config.O((gZU)31, new string[] { "InternalType=sf_internaltype" });
		config.O((gZU)167, true);
		config.O((gZU)72, 8);
		config.O((gZU)56, false);
		config.O((gZU)18, false);
		config.O((gZU)19, false);
		config.O((gZU)22, false);
		config.O((gZU)21, false);
		config.O((gZU)20, false);
		config.O((gZU)17, false);
		config.O((gZU)151, true);
		config.O((gZU)139, new hbm());
		config.O((gZU)14, "HEXTEXT");
		config.O((gZU)146, true);
		config.O((gZU)46, typeof(hpA));
	}

	public SnowflakeDriverSetup() {}
}

/// <summary>
/// Profile registered under key 93 of the shared config. rb builds its own config from the common
/// defaults plus four entries and registers it under the name "sf_arrow". Md returns that same name
/// to select it.
/// </summary>
internal sealed class SnowflakeArrowProfile : gKZ
{
	/// <summary>
	/// Starts from a new gZX rather than sharedConfig, so the four added entries stay in this
	/// profile's config only.
	/// </summary>
	public override void rb() {
		gZX config = new gZX();
		SnowflakeDriverSetup.ApplyDefaults(config);
		config.O((gZU)13, "General");
		config.O((gZU)158, true);
		config.O((gZU)80, new string[] { "PreBuildBatchParameters" });
		config.O((gZU)37, typeof(hbq));
		A("sf_arrow", config);
	}

	/// <summary>
	/// Returns "sf_arrow" when settings.hw for "enablearrow", with enableArrowByDefault as its
	/// second argument, is true; otherwise returns null.
	/// </summary>
	protected internal override string Md() {
		Af settings = (Af)(object)rz();
		if (settings.hw("enablearrow", SnowflakeDriverSetup.enableArrowByDefault)) {
			return "sf_arrow";
		}
		return null;
	}

	public SnowflakeArrowProfile() {}
}

/// <summary>
/// Dialect that owns one SnowflakeSqlWriter. The constructor passes a new hbS to the base class,
/// creates the writer with this dialect, registers it through B, and then applies the static
/// identifier quoting through KO.
/// </summary>
internal class SnowflakeDialect : gYX
{
	private SnowflakeSqlWriter writer;

	public SnowflakeDialect() : base(new hbS()) {
		writer = new SnowflakeSqlWriter(this);
		B(writer);
		this.KO(SnowflakeDriverSetup.identifierQuoting);
	}

	public virtual string GetProductName() {return "Snowflake";}

	/// <summary>
	/// Returns a new dialect on each call, so every copy gets its own writer instead of sharing
	/// this one.
	/// </summary>
	public override gYX Id() {return new SnowflakeDialect();}
}

internal sealed class SnowflakeSqlWriter : gXr
{
	public SnowflakeSqlWriter(gYX dialect) : base(dialect) {}

	/// <summary>
	/// Renders a trim call. The first argument's text (via i() on a gmO) picks the function:
	/// LEADING gives LTRIM(, TRAILING gives RTRIM(, and anything else gives TRIM(. With three
	/// arguments the source is argument 2 and the characters, argument 1, follow after ", " when
	/// present. With fewer arguments, argument 1 alone is rendered. For example, arguments
	/// (LEADING, 'x', col) produce LTRIM( + Mt(col) + ", " + Mt('x') + ).
	/// </summary>
	protected internal override string rt(gbh call) {
		hhb sql = new hhb();
		string spec = ((gmO)(object)call.II().D(0)).i();
		if (hhC.R(spec, "LEADING")) {
			sql.kE("LTRIM(");
		} else if (hhC.R(spec, "TRAILING")) {
			sql.kE("RTRIM(");
		} else {
			sql.kE("TRIM(");
		}
		// In the three-argument form, argument 2 is written before argument 1, so the source comes
		// first inside the parentheses.
		if (call.II().m() == 3) {
			sql.kE(Mt(call.II().D(2)));
			gfN characters = call.II().D(1);
			if (characters != null) {
				sql.kE(", ");
				sql.kE(Mt(call.II().D(1)));
			}
		} else {
			sql.kE(Mt(call.II().D(1)));
		}
		sql.kE(")");
		return sql.ToString();
	}

	/// <summary>
	/// Renders "CALL " and cdl, then a parenthesised argument list. Only items whose IX() is a gmO
	/// add text: one where H() is true adds "?", and otherwise one where Ih() is true adds
	/// Mo(literal). After each gmO item except the one at the last index, ", " is appended. For
	/// example, a procedure proc with items p1 (H true) and p2 (Ih true) gives "CALL proc(?, " +
	/// Mo(p2) + ")".
	/// </summary>
	public override string Ig() {
		hhb sql = new hhb();
		sql.kE("CALL ").kE(cdl.ToString());
		hhb arguments = new hhb();
		gfg<gfJ> items = cdk.ME();
		for (int index = 0; index < items.m(); index++) {
			gfN expression = items.D(index).IX();
			if (expression != null && (object)expression is gmO) {
				gmO literal = (gmO)(object)expression;
				if (literal.H()) {
					arguments.kE("?");
				} else if (literal.Ih()) {
					arguments.kE(Mo(literal));
				}
				if (index + 1 < items.m()) {
					arguments.kE(", ");
				}
			}
		}
		sql.kE("(").kE(arguments.ToString()).kE(")");
		return sql.ToString();
	}

	/// <summary>
	/// Returns the base class text unchanged, except that "()" is appended when cdk.K() has zero
	/// entries. For example, a base result "CALL p" becomes "CALL p()".
	/// </summary>
	public override string Ik() {
		gfg<gmO> parameters = cdk.K();
		hhb sql = new hhb();
		sql.kE(base.Ik());
		if (parameters.m() == 0) {
			sql.kE("()");
		}
		return sql.ToString();
	}
}
}
