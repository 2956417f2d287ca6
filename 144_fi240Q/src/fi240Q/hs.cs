/*
 * Collects the settings for one HTTP request: URL and method, headers and cookies, credentials and
 * Kerberos values, SSL client certificate, proxy and firewall, logging, and retry and error-path
 * rules. D fills the fields from an hIA by reading keys through OU, Of and Ua. It passes most
 * values through setters, in a fixed order of Load helpers, and rethrows any exception as a new
 * GK. Callers then read the fields through getters. IG builds outgoing headers on a clone of the
 * custom headers, Dl sorts content types into text or binary, and F and DR search the
 * internalConfig list of Name=value strings.
 */
namespace fi240Q {
internal class hs {
 private tj owner;

 private CF trustStore;

 private System.Collections.Generic.IList<string> internalConfig = new OGI<string>();

 private OGI<string> sensitiveUrlParams = new OGI<string>();

 private OGI<string> sensitiveResponseAttributes = new OGI<string>();

 private OGI<string> additionalList1 = new OGI<string>();

 private OGI<string> additionalList2 = new OGI<string>();

 private OGI<string> additionalList3 = new OGI<string>();

 private hFP attachment = null;

 private hFP auxiliaryFile = null;

 private hdF headers = new hdF();

 private FMP<string, string> cookies = new FMP<string, string>();

 private FMP<string, string> contentTypeModes = new FMP<string, string>();

 private string accept = null;

 private string authorization = null;

 private string authScheme = null;

 private string charset = "utf-8";

 private string contentEncoding = null;

 private string connectionPoolKey = null;

 private string connectionId = null;

 private string userQueryId = null;

 private string contentType = "application/x-www-form-urlencoded";

 private string httpVersion = null;

 private string ifModifiedSince = null;

 private string kerberosSpn = null;

 private string kerberosRealm = null;

 private string kerberosKdc = null;

 private string kerberosServiceRealm = null;

 private string kerberosServiceKdc = null;

 private string kerberosToken = null;

 private string kerberosTicketCache = null;

 private string kerberosKeytabFile = null;

 private string kerberosEncryptionTypes = null;

 private bool kerberosUseTcp = true;

 private bool extraFlag = false;

 private string localHost = null;

 private string localFile = null;

 private string password = null;

 private string referer = null;

 private string sslCert = null;

 private string sslClientCert = null;

 private string sslClientCertPassword = null;

 private string sslClientCertSubject = null;

 private string sslClientCertType = null;

 private int extraValue = -1;

 /// <summary>
 /// Holds the URL, set through jY and read through jx. D reads the url setting only while this is
 /// still null, so a value stored before D runs is kept.
 /// </summary>
 protected internal string tn = null;

 /// <summary>
 /// Only DD assigns this, and only to true. No member resets it, so it stays true once an
 /// attachment has been given.
 /// </summary>
 private bool hasAttachment = false;

 private string method = "POST";

 private string user = null;

 private string userAgent = null;

 /// <summary>
 /// Redirect setting as an integer. ParseFollowRedirects maps True to 1 and False to 0, so the
 /// default of 1 matches True.
 /// </summary>
 private int followRedirects = 1;

 private bool optionEnabled = true;

 private bool defaultFlag = true;

 /// <summary>
 /// Timeout value. It stays at 60 until D stores the timeout setting through jK(int).
 /// </summary>
 private int timeout = 60;

 private int reservedLimit = -1;

 /// <summary>
 /// Transfer data limit, 1024 * 100 = 102400. jq passes this value as the second argument to jF.oX.
 /// </summary>
 private int transferDataLimit = 1024 * 100;

 /// <summary>
 /// Input buffer size, 1024 * 256 = 262144. The HttpInBufferSize read in LoadSslAndContent passes
 /// it as the second argument to jF.oX in the same way.
 /// </summary>
 private int inBufferSize = 1024 * 256;

 private bool encodePostData = false;

 private bool encodeAttributes = false;

 private bool hideRequest = false;

 private bool hideResponse = false;

 private bool optionFlag = false;

 private bool allowGetWithPostData = false;

 private string logFile = null;

 private int verbosity = -1;

 private string testFile = null;

 private bool testFileIsByteData = false;

 private hL extraConfig = null;

 private string errorMessageEncoding = null;

 private htN<string> errorCodePaths = new htN<string>();

 private htN<string> errorMessagePaths = new htN<string>();

 private htN<Gj> errorRetryRules = new htN<Gj>();

 private string[] platformErrors = new string[0];

 private bool retryOnCommonError = true;

 /// <summary>
 /// Starts as an empty array. Do replaces it only when jF.oI returns false for the retrystatuscodes
 /// setting; keyNotFoundStatusCodes below follows the same rule.
 /// </summary>
 private int[] retryStatusCodes = new int[0];

 private int[] keyNotFoundStatusCodes = new int[0];

 private string proxyServer = null;

 private string proxyAuto = "false";

 private int proxyPort = -1;

 private string proxyUser = null;

 private string proxyPassword = null;

 private string proxyOption = null;

 private string proxyAuthToken = null;

 private string proxySslType = "auto";

 private string proxyExceptions = null;

 private string firewallPassword = null;

 private int firewallPort = 0;

 private string firewallServer = null;

 private string firewallType = null;

 private string firewallUser = null;

 /// <summary>
 /// Configures the instance at once by calling D with the given settings and owner component.
 /// </summary>
 public hs(hIA settings, tj component) {
		this.D(settings, component);
}

 /// <summary>
 /// Leaves every field at its initializer; D can be called later to load settings.
 /// </summary>
 public hs() {
}

 /// <summary>
 /// Reads all request settings in a fixed order of helpers and stores component as the owner. Any
 /// exception thrown inside, including GK from the helpers and setters, is caught, and a new GK
 /// built from jF.na(ex) is thrown instead.
 /// </summary>
 public void D(hIA settings, tj component) {
try {
		this.optionEnabled = fi240Q.jF.oc(settings.OU(""), true);
		string url = null;
		// GetUrl reads and checks the url setting only when no URL is stored yet. A null or
		// zero-length result leaves tn unchanged.
		if (this.tn == null) {
			url = this.GetUrl(settings);
			if (url != null && url.Length > 0) {
				this.jY(url);
			 }
		 }
		this.connectionPoolKey = settings.OU("connectionpoolkey");
		this.jZ(settings.OU("useragent"));
		this.LoadHeadersAndCookies(settings);
		this.LoadSslAndContent(settings);
		// Must run before LoadLogging. LoadLogging reads authScheme, which is set here through DI,
		// to decide whether Authorization joins the sensitive URL parameters.
		this.LoadAuthentication(settings);
		// Calls the IN(tj) overload, which stores the owner, not the bool getter IN().
		this.IN(component);
		this.LoadLogging(settings);
		this.LoadOptions(settings);
		// jK(int) stores the timeout. The current value, 60 unless changed before D, is the second
		// argument of jF.oX.
		this.jK(fi240Q.jF.oX(settings.OU("timeout"), this.timeout));
		this.LoadProxy(settings);
		this.LoadFirewall(settings);
		this.LoadInternalConfig(settings);
	 } catch (System.Exception ex) {
		throw new GK(fi240Q.jF.na(ex));
	}
}

 /// <summary>
 /// Adds custom headers pairwise by index, using only as many pairs as the shorter of the name and
 /// value lists. With 3 header:name and 2 header:value entries, headerCount is 2 and the third name
 /// is ignored. Each pair goes through j, which sets it in the headers map.
 /// </summary>
 private void LoadHeadersAndCookies(hIA settings) { int nameCount, valueCount, headerCount, index, cookieCount; if (settings.Of("header:name") > 0) { nameCount = settings.Of("header:name");

valueCount = settings.Of("header:value"); headerCount = System.Math.Min(nameCount, valueCount); for (index = 0; index < headerCount; index++) {
			this.j(settings.Ua("header:name", index), settings.Ua("header:value", index));
		 } }
		// Cookie pairs use the larger of the two counts. With 2 cookiename and 3 cookievalue
		// entries, the loop runs for indexes 0, 1 and 2 and passes each pair to I, which stores it
		// in cookies.
		cookieCount = settings.Of("cookiename"); cookieCount = System.Math.Max(cookieCount, settings.Of("cookievalue")); for (index = 0; index < cookieCount; index++) {
			this.I(settings.Ua("cookiename", index), settings.Ua("cookievalue", index));
		 }
}

 /// <summary>
 /// Loads the SSL client certificate fields, trust store, content type, HTTP version, transfer
 /// limits, redirect policy and simple header values. It then registers the binary content types
 /// that Dl consults.
 /// </summary>
 private void LoadSslAndContent(hIA settings) {
		this.jh(settings.OU("sslcert"));
		this.IG(settings.OU("localhost"));
		this.js(settings.OU("SSLClientCert"));
		this.jo(settings.OU("SSLClientCertPassword"));
		// When jF.oI returns true for the subject setting, "*" is stored as the client certificate
		// subject instead.
		this.jt(fi240Q.jF.oI(settings.OU("SSLClientCertSubject")) ? "*" : settings.OU("SSLClientCertSubject"));
		this.jv(settings.OU("SSLClientCertType"));
// A failure while Cd.L builds the trust store is reported as GK with a fixed prefix. D's catch
// then wraps that GK in a new one.
try {
			this.IK(Cd.L(settings));
		 } catch (System.Exception ex) {
			throw new GK("Could not initialize platform trust store. Error: " + fi240Q.jF.na(ex));
		} if (!fi240Q.jF.oI(settings.OU("contenttype"))) {
			// Replaces the application/x-www-form-urlencoded default only when jF.oI returns false
			// for the contenttype setting.
			this.DP(settings.OU("contenttype"));
		} this.Ij(settings.OU(""));
		this.jq(settings.OU("TransferDataLimit"));
		this.IF(settings.OU("ifmodifiedsince"));
		// The followredirects text goes through ParseFollowRedirects before DM stores the integer.
		this.DM(this.ParseFollowRedirects(settings.OU("followredirects")));
		this.v(settings.OU("accept"));
		this.jR(settings.OU("referer"));
		this.Iq(settings.OU("localfile"));
		this.DA(settings.OU("contentencoding"));
		// The jN(int) overload stores the input buffer size; the int getter jN() is a separate
		// overload.
		this.jN(fi240Q.jF.oX(settings.OU("HttpInBufferSize"), this.inBufferSize));
		this.Il(fi240Q.jF.oc(settings.OU("AllowGETwithPostData"), this.allowGetWithPostData));
		// These eleven types are registered as binary through Dc, so Dl returns false for each of
		// them. Any type not registered through Dc counts as text in Dl.
		string[] binaryTypes = new string[]{ "application/x-protobuf", "application/grpc", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "application/vnd.openxmlformats-officedocument.spreadsheetml.document", "application/vnd.openxmlformats-officedocument.presentationml.document", "application/octet-stream", "application/x-thrift", "application/zip", "application/x-zip-compressed", "application/x-gzip", "application/x-tar"};

foreach (string binaryType in binaryTypes) {
			this.Dc(binaryType);
		 }
}

 private void LoadAuthentication(hIA settings) { this.jM(settings.OU("user")); this.IZ(settings.OU("password"));

this.DI(settings.OU("")); this.Ic(fi240Q.jF.oc(settings.OU(""), false));

if (!fi240Q.jF.oI(settings.OU(""))) { this.Dj("Basic " + fi240Q.jF.od(settings.OU("user") + ":" + settings.OU("password"))); } else { this.Dj(settings.OU("authentication")); }

// Kerberos settings are stored as read, each through its own setter, and those setters only assign
// the field.
this.IU(settings.OU("kerberosspn")); this.IR(settings.OU("kerberosrealm")); this.IE(settings.OU("kerberoskdc")); this.Ib(settings.OU("kerberosservicerealm")); this.IX(settings.OU("kerberosservicekdc")); this.IA(settings.OU("kerberostoken")); this.IP(settings.OU("kerberosTicketCache")); this.Ih(settings.OU("kerberosKeytabFile"));

this.Is(settings.OU("kerberosEncryptionTypes")); this.Io(fi240Q.jF.oW(settings.OU("kerberosUseTCP"), true)); }

 /// <summary>
 /// Every logging-related field is loaded only when jF.oI returns false for the verbosity setting;
 /// otherwise they all keep their defaults. This covers the log file, the hiding flags, the
 /// connection and query ids and the sensitive-value lists.
 /// </summary>
 private void LoadLogging(hIA settings) { if (!fi240Q.jF.oI(settings.OU("verbosity"))) { this.IY(settings.OU("logfile"));

this.FD(settings.OU("verbosity")); DZ(fi240Q.jF.oc(settings.OU("hidingrequest"), false)); this.IW(fi240Q.jF.oc(settings.OU("hidingresponse"), false)); this.DE(settings.OU("connectionid")); this.Db(settings.OU("userqueryid"));

// jA replaces sensitiveUrlParams with a new value, so Authorization has to be added after it. That
// addition depends on authScheme, which LoadAuthentication has already set.
System.String urlParams = settings.OU("sensitiveurlparams"); if (!fi240Q.jF.oI(urlParams)) { this.jA(urlParams); if (authScheme != null && fi240Q.jF.on(authScheme, "basic")) { this.sensitiveUrlParams.Add("Authorization"); } }

System.String responseAttributes = settings.OU("sensitiveresponseattributes"); if (!fi240Q.jF.oI(responseAttributes)) { this.jP(responseAttributes); } } }

 /// <summary>
 /// Each optional setting here replaces its default only when jF.oI returns false for it.
 /// </summary>
 private void LoadOptions(hIA settings) { if (!fi240Q.jF.oI(settings.OU("attachfile"))) { this.DW(settings.OU("attachfile")); } if (!fi240Q.jF.oI(settings.OU("charset"))) { this.DF(settings.OU("charset")); } if (!fi240Q.jF.oI(settings.OU("retryoncommonerror"))) { this.jE(fi240Q.jF.oc(settings.OU("retryoncommonerror"), true)); }

// The platformerrors text is split by jF.Vc, and the parts are copied one by one into a new array
// of the same length, which replaces the empty default.
if (!fi240Q.jF.oI(settings.OU("platformerrors"))) { string[] errors = fi240Q.jF.Vc(settings.OU("platformerrors"), true); this.platformErrors = new string[errors.Length];

for (int index = 0; index < this.platformErrors.Length; index++) { this.platformErrors[index] = errors[index]; } }

// Do loads retry status codes, key-not-found codes, error message encoding, error paths and retry
// rules from the same settings.
this.Do(settings);

if (!fi240Q.jF.oI(settings.OU("encodingsensitiveattributes"))) { this.Ds(fi240Q.jF.oc(settings.OU("encodingsensitiveattributes"), false)); } if (!fi240Q.jF.oI(settings.OU("encodingsensitivepostdata"))) { this.Dh(fi240Q.jF.oc(settings.OU("encodingsensitivepostdata"), false)); }

this.testFile = settings.OU(""); this.testFileIsByteData = fi240Q.jF.oc(settings.OU("__httpTestFileIsByteData"), this.testFileIsByteData);

System.String primarySetting = settings.OU(""); System.String secondarySetting = settings.OU(""); System.String tertiarySetting = settings.OU("");

if (!fi240Q.jF.oI(primarySetting)) { this.extraConfig = hL.r(primarySetting, tertiarySetting, secondarySetting); } }

 /// <summary>
 /// Proxy values are mostly stored as read. Only the server goes through jc, which rejects some
 /// formats.
 /// </summary>
 private void LoadProxy(hIA settings) { this.jc(settings.OU("proxy_server")); this.proxyAuto = settings.OU("proxy_auto");

// The port is always overwritten by the jF.oX result, with 0 as its second argument, rather than
// keeping the -1 initializer.
this.proxyPort = fi240Q.jF.oX(settings.OU("proxy_port"), 0); this.proxyUser = settings.OU("proxy_user"); this.proxyPassword = settings.OU("proxy_password");

// proxySslType keeps its "auto" default when the proxy_ssltype read is null.
System.String sslType = settings.OU("proxy_ssltype"); if (sslType != null) { this.proxySslType = settings.OU("proxy_ssltype"); }

this.proxyAuthToken = settings.OU("proxy_authtoken"); this.proxyOption = settings.OU(""); this.proxyExceptions = settings.OU("proxy_exceptions"); }

 /// <summary>
 /// Firewall values are assigned straight to the fields, without the setters. firewall_port uses 0
 /// as the second argument of jF.oX.
 /// </summary>
 private void LoadFirewall(hIA settings) { this.firewallServer = settings.OU("firewall_server");

this.firewallPort = fi240Q.jF.oX(settings.OU("firewall_port"), 0); this.firewallUser = settings.OU("firewall_user"); this.firewallPassword = settings.OU("firewall_password"); this.firewallType = fi240Q.jF.oG(settings.OU("firewall_type"), ""); }

 /// <summary>
 /// Builds internalConfig as Name=value strings: raw internalconfig entries come first, then
 /// entries derived from individual settings.
 /// </summary>
 private void LoadInternalConfig(hIA settings) { if (settings.Of("internalconfig") > 0) { int count = settings.Of("internalconfig");

for (int index = 0; index < count; index++) { this.DU(settings.Ua("internalconfig", index)); } }

// The record file path is wrapped in double quotes, e.g. RecordToFile="out.txt".
string recordFile = settings.OU("recordtofile"); if (!fi240Q.jF.oI(recordFile)) { this.DU("RecordToFile=\"" + recordFile + "\""); }

// At most one security API entry is added. UseInternalSecurityAPI wins when jF.oc returns true for
// both settings.
if (fi240Q.jF.oc(settings.OU("UseInternalSecurityAPI"), false)) { this.DU("UseInternalSecurityAPI=true"); } else if (fi240Q.jF.oc(settings.OU("UseManagedSecurityAPI"), false)) { this.DU("UseManagedSecurityAPI=true"); }

if (fi240Q.jF.oc(settings.OU("UsePlatformHTTP"), false)) { this.DU("UsePlatformHTTPClient=true"); } if (!fi240Q.jF.oI(settings.OU("SSLEnabledProtocols"))) { this.DU("SSLEnabledProtocols=" + settings.OU("SSLEnabledProtocols")); } if (fi240Q.jF.oc(settings.OU("PreAuthenticate"), false)) { this.DU("PreAuthenticate=true"); }

// The bool is concatenated in its .NET text form, so the entry reads PostDataAfterNegotiate=True
// or PostDataAfterNegotiate=False.
if (!fi240Q.jF.oI(settings.OU("PostDataAfterNegotiate"))) { this.DU("PostDataAfterNegotiate=" + fi240Q.jF.oc(settings.OU("PostDataAfterNegotiate"), true)); }

// This entry is added unconditionally, so internalConfig holds at least one entry once D
// completes, for example AlwaysFireStartTransfer=True.
this.DU("AlwaysFireStartTransfer=" + fi240Q.jF.oc(settings.OU("AlwaysFireStartTransfer"), true)); }

 public string I() { string result = this.accept;

return result; }

 public void v(string value) { this.accept = value; }

 public hFP r() { hFP result = this.attachment;

return result; }

 /// <summary>
 /// Opens path as an hde and stores it as the attachment. Any exception from opening or storing is
 /// replaced by GK with a fixed message, and the original exception is not included.
 /// </summary>
 public void DW(string path) { try { this.DD(new hde(path)); } catch (System.Exception) { throw new GK("Unable to open the file."); }

 }

 /// <summary>
 /// DD ignores a null file, leaving attachment and hasAttachment unchanged; otherwise it sets both.
 /// </summary>
 public void DD(hFP file) { if (file != null) { this.attachment = file; this.hasAttachment = true; } } public string j() {

string result = this.authScheme;

return result; }

 public void DI(string value) { this.authScheme = value; }

 public string C() { string result = this.authorization;

return result; }

 public void Dj(string value) { this.authorization = value; }

 public string y() { string result = this.charset;

return result; }

 public void DF(string value) { this.charset = value; }

 public FMP<string, string> e() { FMP<string, string> result = this.cookies;

return result; }

 public void I(string name, string value) { this.cookies.T(name, value); }

 /// <summary>
 /// Lowercases the type before storing it with mode "binary", matching the lowercasing in Dl.
 /// </summary>
 public void Dc(string type) { this.contentTypeModes.T(type.ToLower(), "binary"); }

 /// <summary>
 /// Returns true when the type counts as text; input for which jF.oI returns true counts as text.
 /// Otherwise the lowercased type goes to jF.bF with ";", and the first element is looked up. A
 /// registered type is text only when its mode is "text", and an unregistered type is text. Since
 /// Dc stores only "binary", application/zip gives false and text/html gives true.
 /// </summary>
 public bool Dl(string type) { if (fi240Q.jF.oI(type)) { return true; }

type = fi240Q.jF.bF(type.ToLower(), true, ";")[0];

if (this.contentTypeModes.ContainsKey(type)) { return this.contentTypeModes.u(type).Equals("text"); } return true; }

 public System.Collections.Generic.IList<string> N() { System.Collections.Generic.IList<string> result = this.internalConfig;

return result; }

 public void DU(string entry) { this.internalConfig.Add(entry); }

 /// <summary>
 /// Reports whether any internalConfig entry matches, by jF.on, either of the security API entries
 /// that LoadInternalConfig can add.
 /// </summary>
 public bool F() { foreach (string entry in this.internalConfig) { if (fi240Q.jF.on(entry, "UseInternalSecurityAPI=true")) { return true; } if (fi240Q.jF.on(entry, "UseManagedSecurityAPI=true")) { return true; } }

return false; }

 /// <summary>
 /// Performs the same search as F for an arbitrary value; it returns false when internalConfig is
 /// empty.
 /// </summary>
 public bool DR(string value) { foreach (string entry in this.internalConfig) { if (fi240Q.jF.on(entry, value)) { return true; } } return false; } public string x() {

string result = this.connectionId;

return result; }

 public void DE(string value) { this.connectionId = value; }

 public string u() { string result = this.userQueryId;

return result; }

 public void Db(string value) { this.userQueryId = value; }

 public string o() { string result = this.connectionPoolKey;

return result; }

 public void DX(string value) { this.connectionPoolKey = value; }

 public string Q() { string result = this.contentEncoding;

return result; }

 public void DA(string value) { this.contentEncoding = value; }

 public string L() { string result = this.contentType;

return result; }

 public void DP(string value) { this.contentType = value; }

 public string D() { string result = this.method;

return result; }

 public bool a() { bool result = this.encodePostData;

return result; }

 public void Dh(bool value) { this.encodePostData = value; }

 public void Ds(bool value) { this.encodeAttributes = value; }

 public bool Z() { bool result = this.encodeAttributes;

return result; }

 /// <summary>
 /// Loads retry and error-parsing rules. Status code lists are split by jF.Vc, and each part is
 /// converted by jF.tB. Error code and message paths are added to the existing lists, which are not
 /// cleared first, so a second call keeps the earlier entries.
 /// </summary>
 public void Do(hIA settings) { if (!fi240Q.jF.oI(settings.OU("retrystatuscodes"))) { string[] codes = fi240Q.jF.Vc(settings.OU("retrystatuscodes"), true); this.retryStatusCodes = new int[codes.Length]; for (int index = 0; index < this.retryStatusCodes.Length; index++) { this.retryStatusCodes[index] = fi240Q.jF.tB(codes[index]); } }

if (!fi240Q.jF.oI(settings.OU("keynotfoundstatuscodes"))) { string[] codes = fi240Q.jF.Vc(settings.OU("keynotfoundstatuscodes"), true); this.keyNotFoundStatusCodes = new int[codes.Length]; for (int index = 0; index < this.keyNotFoundStatusCodes.Length; index++) { this.keyNotFoundStatusCodes[index] = fi240Q.jF.tB(codes[index]); } }

if (!fi240Q.jF.oI(settings.OU("errormessageencoding"))) { this.Dt(settings.OU("errormessageencoding")); }

int count = settings.Of("errorcodepath"); if (count > 0) { for (int index = 0; index < count; index++) { this.errorCodePaths.Add(settings.Ua("errorcodepath", index)); } }

count = settings.Of("errormessagepath"); if (count > 0) { for (int index = 0; index < count; index++) { this.errorMessagePaths.Add(settings.Ua("errormessagepath", index)); } }

// The match mode is EQUALS unless retrymatch matches CONTAINS by jF.on. The same mode applies to
// every rule built below.
count = settings.Of("errorretrypath"); if (count > 0) { string matchMode = "EQUALS";

if (!fi240Q.jF.oI(settings.OU("retrymatch")) && fi240Q.jF.on(settings.OU("retrymatch"), "CONTAINS")) { matchMode = "CONTAINS"; }

// Builds one Gj rule per errorretrypath index, taking errorretryvalue at the same index.
for (int index = 0; index < count; index++) { Gj rule = new Gj("");

rule.C(settings.Ua("errorretrypath", index)); rule.j(settings.Ua("errorretryvalue", index));

if (settings.Of("errormaxreqretries") > index) { rule.I(fi240Q.jF.oX(settings.OU("errormaxreqretries"), -1)); }

if (settings.Of("errorretrywaittime") > index) { rule.r(fi240Q.jF.oX(settings.OU("errorretrywaittime"), -1)); }

rule.y(matchMode);

this.errorRetryRules.Add(rule); } } }

 public htN<string> IP() { htN<string> result = this.errorCodePaths;

return result; }

 public string II() { string result = this.errorMessageEncoding;

return result; }

 public void Dt(string value) { this.errorMessageEncoding = value; }

 public htN<string> Ir() { htN<string> result = this.errorMessagePaths;

return result; } public string Ij() {

string result = this.firewallPassword;

return result; }

 public void Dv(string value) { this.firewallPassword = value; }

 public int IC() { int result = this.firewallPort;

return result; }

 public void Dq(int value) { this.firewallPort = value; }

 public string It() { string result = this.firewallServer;

return result; }

 public void DG(string value) { this.firewallServer = value; }

 public string IK() { string result = this.firewallType;

return result; }

 public void DN(string value) { this.firewallType = value; }

 public string Iy() { string result = this.firewallUser;

return result; }

 public void DK(string value) { this.firewallUser = value; }

 public hdF IV() { hdF result = this.headers;

return result; }

 /// <summary>
 /// Builds the header set for a request, starting from headers.Clone(). It sets Authorization,
 /// User-Agent, Accept, Accept-Encoding, Content-Type, If-Modified-Since and Referer from fields,
 /// each only when jF.oI returns false for it. These are applied after the custom headers.
 /// </summary>
 public hdF IG() { hdF result = (hdF)this.headers.Clone();

if (!fi240Q.jF.oI(this.C())) { result.L("Authorization", this.C()); }

if (!fi240Q.jF.oI(this.jo())) { result.L("User-Agent", this.jo()); }

if (!fi240Q.jF.oI(this.I())) { result.L("Accept", this.I()); }

// Accept-Encoding takes its value from the contentEncoding field through Q().
if (!fi240Q.jF.oI(this.Q())) { result.L("Accept-Encoding", this.Q()); }

if (!fi240Q.jF.oI(this.L())) { result.L("Content-Type", this.L()); }

if (!fi240Q.jF.oI(this.Iu())) { result.L("If-Modified-Since", this.Iu()); }

if (!fi240Q.jF.oI(this.rW())) { result.L("Referer", this.rW()); }

return result; }

 /// <summary>
 /// Returns the custom header stored under name, cast to string, or null when the map has no such
 /// key.
 /// </summary>
 public string DY(string name) { if (this.headers.ContainsKey(name)) { return (string)this.headers.y(name); } return null; }

 public void j(string name, string value) { this.headers.L(name, value); }

 public int Ie() { int result = this.followRedirects;

return result; }

 public void DM(int value) { this.followRedirects = value; }

 public bool Ib() { bool result = this.hideRequest;

return result; }

 public void DZ(bool value) { this.hideRequest = value; }

 public bool IN() { bool result = this.hideResponse;

return result; }

 public void IW(bool value) { this.hideResponse = value; }

 public string IF() { string result = this.testFile;

return result; }

 public void ID(string value) { this.testFile = value; }

 public bool IH() { bool result = this.testFileIsByteData;

return result; }

 public void II(bool value) { this.testFileIsByteData = value; }

 public string Ix() { string result = this.httpVersion;

return result; }

 /// <summary>
 /// Sets httpVersion from text. "1" or "1.0" gives 1.0, "1.1" and "2.0" are kept, and a value for
 /// which jF.oI returns true gives 1.1. Anything else, such as "2", throws GK naming the value.
 /// </summary>
 public void Ij(string value) { if (!fi240Q.jF.oI(value)) { string version = value;

if (version.Equals("1.0") || version.Equals("1")) { this.httpVersion = "1.0"; } else if (version.Equals("1.1")) { this.httpVersion = "1.1"; } else if (version.Equals("2.0")) { this.httpVersion = "2.0"; } else { throw new GK("Unknown HTTP Protocol version: " + version); } } else { this.httpVersion = "1.1"; } }

 public string Iu() { string result = this.ifModifiedSince;

return result; }

 public void IF(string value) { this.ifModifiedSince = value; }

 public bool IM() { bool result = this.optionFlag;

return result; }

 public void Ic(bool value) { this.optionFlag = value; }

 public bool Io() { bool result = this.allowGetWithPostData;

return result; }

 public void Il(bool value) { this.allowGetWithPostData = value; }

 public string IQ() { string result = this.kerberosSpn;

return result; }

 public void IU(string value) { this.kerberosSpn = value; }

 public string IS() { string result = this.kerberosRealm;

return result; }

 public void IR(string value) { this.kerberosRealm = value; }

 public string IW() { string result = this.kerberosKdc;

return result; }

 public void IE(string value) { this.kerberosKdc = value; }

 public string IL() { string result = this.kerberosServiceRealm;

return result; }

 public void Ib(string value) { this.kerberosServiceRealm = value; }

 public string ID() { string result = this.kerberosServiceKdc;

return result; }

 public void IX(string value) { this.kerberosServiceKdc = value; }

 public string Ia() { string result = this.kerberosToken;

return result; }

 public void IA(string value) { this.kerberosToken = value; }

 public string IZ() { string result = this.kerberosTicketCache;

return result; }

 public void IP(string value) { this.kerberosTicketCache = value; }

 public string rP() { string result = this.kerberosKeytabFile;

return result; }

 public void Ih(string value) { this.kerberosKeytabFile = value; }

 public string rI() { string result = this.kerberosEncryptionTypes;

return result; }

 public void Is(string value) { this.kerberosEncryptionTypes = value; }

 public bool rr() { bool result = this.kerberosUseTcp;

return result; }

 public void Io(bool value) { this.kerberosUseTcp = value; }

 public bool rj() { bool result = this.extraFlag;

return result; }

 public void It(bool value) { this.extraFlag = value; }

 public int[] rC() { int[] result = this.keyNotFoundStatusCodes;

return result; }

 public void Iv(int[] value) { this.keyNotFoundStatusCodes = value; }

 public string rt() { string result = this.localFile;

return result; }

 public void Iq(string value) { this.localFile = value; }

 public hFP rK() { hFP result = this.auxiliaryFile;

return result; }

 public string ry() { string result = this.localHost;

return result; }

 public void IG(string value) { this.localHost = value; }

 public tj rV() { tj result = this.owner;

return result; }

 public void IN(tj value) { this.owner = value; }

 public CF rG() { CF result = this.trustStore;

return result; }

 /// <summary>
 /// A null trust store is replaced by Ch.Y before being stored.
 /// </summary>
 public void IK(CF value) { if (value == null) { value = Ch.Y; }

this.trustStore = value; }

 public void IY(string value) { this.logFile = value; } public hL re() {

hL result = this.extraConfig;

return result; }

 public void IM(hL value) { this.extraConfig = value; }

 public string rb() { string result = this.password;

return result; }

 public void IZ(string value) { this.password = value; }

 public string rN() { string result = this.proxyAuto;

return result; }

 public void jW(string value) { this.proxyAuto = value; }

 public string rF() { string result = this.proxyOption;

return result; }

 public void jD(string value) { this.proxyOption = value; }

 public string rH() { string result = this.proxyAuthToken;

return result; }

 public string rx() { string result = this.proxyExceptions;

return result; }

 public void jI(string value) { this.proxyExceptions = value; }

 public string ru() { string result = this.proxyPassword;

return result; }

 public void jj(string value) { this.proxyPassword = value; }

 public int rM() { int result = this.proxyPort;

return result; }

 public void jF(int value) { this.proxyPort = value; }

 public string ro() { string result = this.proxyServer;

return result; }

 public void jc(string server) { if (!fi240Q.jF.oI(server)) { if (fi240Q.jF.bb(server, "http://", true)) { throw hI.D("HttpException", "The ProxyServer property is invalid. Please remove http:// from the value."); }

if (fi240Q.jF.bb(server, "https://", true)) { throw hI.D("HttpException", "The ProxyServer property is invalid. Please remove https:// from the value."); }

// A value containing a colon throws when the text after the last colon passes jF.nX; the message
// asks for the port to be removed.
if (fi240Q.jF.bJ(server, ":", true) && fi240Q.jF.nX(hdP.h(server, server.LastIndexOf(":") + 1))) { throw hI.D("HttpException", "The ProxyServer property is invalid. Please remove the port from the value."); } } this.proxyServer = server; }

 public string rQ() { string result = this.proxySslType;

return result; }

 public void jl(string value) { this.proxySslType = value; }

 public string rS() { string result = this.proxyUser;

return result; }

 public void jU(string value) { this.proxyUser = value; }

 public string rW() { string result = this.referer;

return result; }

 public void jR(string value) { this.referer = value; }

 public bool rL() { bool result = this.retryOnCommonError;

return result; }

 public void jE(bool value) { this.retryOnCommonError = value; }

 public htN<Gj> rD() { htN<Gj> result = this.errorRetryRules;

return result; }

 public string[] ra() { string[] result = this.platformErrors;

return result; }

 public void jb(string[] value) { this.platformErrors = value; }

 public int[] rZ() { int[] result = this.retryStatusCodes;

return result; }

 public void jX(int[] value) { this.retryStatusCodes = value; }

 /// <summary>
 /// Replaces sensitiveUrlParams with the result of jF.nM over jF.Vc(value, true), discarding
 /// earlier entries.
 /// </summary>
 public void jA(string value) { this.sensitiveUrlParams = fi240Q.jF.nM(fi240Q.jF.Vc(value, true)); }

 public OGI<string> jP() { OGI<string> result = this.sensitiveUrlParams;

return result; }

 public void jP(string value) { this.sensitiveResponseAttributes = fi240Q.jF.nM(fi240Q.jF.Vc(value, true)); }

 public OGI<string> jI() { OGI<string> result = this.sensitiveResponseAttributes;

return result; }

 public OGI<string> jr() { OGI<string> result = this.additionalList1;

return result; }

 public OGI<string> jj() { OGI<string> result = this.additionalList2;

return result; }

 public OGI<string> jC() { OGI<string> result = this.additionalList3;

return result; }

 public string jt() { string result = this.sslCert;

return result; }

 public void jh(string value) { this.sslCert = value; }

 public string jK() { string result = this.sslClientCert;

return result; }

 public void js(string value) { this.sslClientCert = value; }

 public string jy() { string result = this.sslClientCertPassword;

return result; }

 public void jo(string value) { this.sslClientCertPassword = value; }

 public string jV() { string result = this.sslClientCertSubject;

return result; }

 public void jt(string value) { this.sslClientCertSubject = value; }

 public string jG() { string result = this.sslClientCertType;

return result; }

 public int je() { int result = this.extraValue;

return result; }

 public void jv(string value) { this.sslClientCertType = value; }

 public int jb() { int result = this.transferDataLimit;

return result; }

 /// <summary>
 /// Passes value through jF.oX with the current limit as the second argument, and stores the result
 /// through jG(int).
 /// </summary>
 public void jq(string value) { this.jG(fi240Q.jF.oX(value, this.transferDataLimit)); }

 public void jG(int value) { this.transferDataLimit = value; }

 public int jN() { int result = this.inBufferSize;

return result; }

 public void jN(int value) { this.inBufferSize = value; }

 public int jF() { int result = this.timeout;

return result; }

 public void jK(int value) { this.timeout = value; }

 public int jH() { int result = this.reservedLimit;

return result; }

 public string jx() { string result = this.tn;

return result; }

 public void jY(string value) { this.tn = value; }

 public bool ju() { bool result = this.hasAttachment;

return result; }

 public string jM() { string result = this.user;

return result; }

 public void jM(string value) { this.user = value; }

 public string jo() { string result = this.userAgent;

return result; }

 public void jZ(string value) { this.userAgent = value; }

 public bool jQ() { bool result = this.optionEnabled;

return result; }

 public void FW(bool value) { this.optionEnabled = value; }

 public bool jS() { bool result = this.defaultFlag;

return result; }

 /// <summary>
 /// Stores the verbosity from jF.oX, passing 1 as its second argument rather than the current -1.
 /// </summary>
 public void FD(string value) { this.verbosity = fi240Q.jF.oX(value, 1); }

 private string GetUrl(hIA settings) { string url = settings.OU("url");

if (url != null && !url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://")) { throw hI.D("HttpException", "The url must begin with http:// or https://"); }

string result = url; return result; }

 /// <summary>
 /// Maps the followredirects text, comparing it with jF.on: True gives 1 and False gives 0.
 /// Anything else goes to jF.oX with the current followRedirects as the second argument.
 /// </summary>
 private int ParseFollowRedirects(string value) { if (fi240Q.jF.on(value, "True")) { return 1; } else if (fi240Q.jF.on(value, "False")) { return 0; } else { return fi240Q.jF.oX(value, this.followRedirects); } } } }
