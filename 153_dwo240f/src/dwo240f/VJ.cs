/*
 * Copies an item's attributes into the settings for one HTTP request and gives them back through
 * short getter and setter pairs. i, which the two-argument constructor calls, runs the private set
 * helpers in a fixed order, and setVerbosity depends on the auth scheme that setAuth stores before
 * it. Any exception raised during that pass is rethrown as an EM. Callers then read the values
 * back, for example RS for a merged header set, Wi to tell text content types from binary ones, U
 * and Wx to search the configOptions entries, and vI, RR and RQ for the retry and error-path lists
 * that WF and Wy fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace dwo240f
{
	internal class VJ
	{
		/// <summary>
		/// Holds the Ak given to i through setIsync, or later through iP; vM returns it.
		/// </summary>
		private Ak isync;
		
		// Platform trust store
		private VM sslCertStore;
		
		/// <summary>
		/// Starts false and changes only through WD, which setOptions calls only when LA.Gh returns
		/// false for the encodingsensitivepostdata attribute.
		/// </summary>
		private bool encodingSensitivePostData = false;
		
		/// <summary>
		/// Declared as IList but built as a gEA. Each entry is a "Key=value" string added by Wj,
		/// and U and Wx search the entries with LA.NL.
		/// </summary>
		private IList<string> configOptions = new gEA<string>();
		private gEA<string> sensitiveUrlParams = new gEA<string>();
		private gEA<string> sensitiveResponseAttributes = new gEA<string>();
		private gEA<string> reservedListA = new gEA<string>();
		private gEA<string> reservedListB = new gEA<string>();
		private gEA<string> reservedListC = new gEA<string>();
		/// <summary>
		/// The lists on this line and the next two only grow: WF, Wy, WH and WB append and nothing
		/// here clears them, so a second call to i on the same instance adds every path and retry
		/// item again.
		/// </summary>
		private JAM<string> errorCodePaths = new JAM<string>();
		private JAM<string> errorMessagePaths = new JAM<string>();
		private JAM<Er> errorRetryItems = new JAM<Er>();
		private string errorMessageEncoding = null;
		private bool encodingSensitiveAttributes = false;
		/// <summary>
		/// Starts as an empty array rather than null, so vz can be looped over before setOptions or
		/// jD replaces it.
		/// </summary>
		private string[] platformErrors = new string[0];
		private string firewallPassword = null;
		private int firewallPort = 0;
		/// <summary>
		/// Stays "auto" unless setProxy finds a non-null proxy_ssltype attribute or jm is called.
		/// </summary>
		private string proxySslType = "auto";
		private string proxyAuthScheme = null;
		private string proxyAuthToken = null;
		private string proxyExceptions = null;
		private string proxyUser = null;
		private string proxyPassword = null;
		private JDW attachData = null;
		private JDW localData = null;
		/// <summary>
		/// RM hands out this same instance, while RS works on a clone so the mirrored standalone
		/// values never get into it.
		/// </summary>
		private JAC headers = new JAC();
		private DPL<string,string> cookies = new DPL<string,string>();
		/// <summary>
		/// Maps a lowercased content type to a mode string. WW only ever stores "binary", and Wi
		/// treats a missing key or the value "text" as text.
		/// </summary>
		private DPL<string,string> contentTypeModes = new DPL<string,string>();
		private string accept = null;
		private string authorization = null;
		private string authScheme = null;
		/// <summary>
		/// Replaced in setOptions only when LA.Gh returns false for the charset attribute, so
		/// otherwise the default stays.
		/// </summary>
		private string charset = "utf-8";
		private string contentEncoding = null;
		private string connectionPoolKey = null;
		private string connectionId = null;
		private string userQueryId = null;
		/// <summary>
		/// Remains the default unless setProps finds a contenttype attribute for which LA.Gh
		/// returns false; RS copies it into the Content-Type header.
		/// </summary>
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
		private bool extraOption = false;
		private string localHost = null;
		private string localFile = null;
		private string password = null;
		private VO testFileGenerator = null;
		private string referer = null;
		private string sslCert = null;
		private string sslClientCert = null;
		private string sslClientCertPassword = null;
		private string sslClientCertSubject = null;
		private string sslClientCertType = null;
		/// <summary>
		/// Only jk changes this value from -1; QU reads it.
		/// </summary>
		private int clientCertOption = -1;
		/// <summary>
		/// Besides being the default, this value is the fallback passed to LA.LQ when i reads the
		/// timeout attribute.
		/// </summary>
		private int timeout = 60;
		private int limitOption = -1;
		/// <summary>
		/// The fallback jG hands to LA.LQ, so an unparsed TransferDataLimit keeps 102400 when that
		/// is what LA.LQ returns for its fallback.
		/// </summary>
		private int transferDataLimit = 102400;
		/// <summary>
		/// Passed as the fallback when setProps reads HttpInBufferSize.
		/// </summary>
		private int inBufferSize = 262144;
		/// <summary>
		/// Holds the request URL. i reads the url attribute only while this is null, so a value set
		/// earlier through jQ is kept.
		/// </summary>
		protected internal string LM = null;
		
		private bool hasAttachData = false;
		private string method = "POST";
		private string user = null;
		private string userAgent = null;
		/// <summary>
		/// parseFollowRedirects passes the current value as its fallback, so this default is what
		/// an unrecognised followredirects attribute falls back to.
		/// </summary>
		private int followRedirects = 1;
		private bool useKeepAlive = true;
		private bool enabledOption = true;
		private string firewallServer = null;
		private bool hidingRequest = false;
		private bool hidingResponse = false;
		private bool useNtlmV1 = false;
		private bool allowGetWithPostData = false;
		private string logFile = null;
		/// <summary>
		/// Stays -1 unless xj runs, and setVerbosity calls xj only when LA.Gh returns false for the
		/// verbosity attribute.
		/// </summary>
		private int verbosity = -1;
		private string testFile = null;
		private bool testFileIsByteData = false;
		private string proxyServer = null;
		/// <summary>
		/// setProxy assigns the proxy_auto attribute here without any check, so after i this holds
		/// whatever GetAttr returned.
		/// </summary>
		private string proxyAuto = "false";
		/// <summary>
		/// After i this is the result of LA.LQ on proxy_port with 0 as the fallback, not -1.
		/// </summary>
		private int proxyPort = -1;
		private bool retryOnCommonError = true;
		/// <summary>
		/// Both status-code arrays start empty; WF and Wy replace them with new arrays instead of
		/// appending.
		/// </summary>
		private int[] retryStatusCodes = new int[0];
		private int[] keyNotFoundStatusCodes = new int[0];
		private string firewallType = null;
		private string firewallUser = null;
		/// <summary>
		/// Delegates all setup to i, so any failure reaches the caller as an EM.
		/// </summary>
		public VJ(MelmeTro.RSBItem item, Ak isync)
		{
			i(item, isync);
		}
		
		/// <summary>
		/// Leaves every field at its default; the caller must call i or the individual setters
		/// before use.
		/// </summary>
		public VJ()
		{
		}
		
		/// <summary>
		/// Runs the helpers in the order below. setAuth must run before setVerbosity, which checks
		/// authScheme to decide whether to add Authorization to the sensitive URL parameters;
		/// moving it later would skip that step.
		/// </summary>
		public void i(MelmeTro.RSBItem item, Ak isync) {
			try {
				//Initialize new props first
				this.xi(dwo240f.LA.LS(item.GetAttr("usehttpkeepalive"), true));
				
				string url;
				// A URL set in LM beforehand through jQ takes precedence, and getUrl is not called
				// then, so its scheme check is skipped too.
				if (this.LM == null) {
					url = getUrl(item);
					// An empty or null url leaves LM null rather than storing an empty string.
					if (url != null && url.Length > 0) {
						this.jQ(url);
					}
				}
				
				this.connectionPoolKey = item.GetAttr("connectionpoolkey");
				xW(item.GetAttr("useragent"));
				
				setHeaders(item);
				setSSL(item);
				setProps(item);
				setAuth(item);
				setIsync(isync);
				setVerbosity(item);
				setOptions(item);
				// The current timeout (60 unless changed) is the LA.LQ fallback for the timeout
				// attribute.
				this.je(dwo240f.LA.LQ(item.GetAttr("timeout"), timeout));
				setProxy(item);
				setFirewall(item);
				setCustomOpts(item);
    	} catch (Exception e) {
    		// Exceptions from getUrl, jR, ii, t and setSSL are all caught here and become one EM
    		// whose message is LA.hx applied to the original exception.
    		throw new EM(dwo240f.LA.hx(e));
    	}
		}
		
		//----------------------------------------------------------
		// Set the headers property if the url was defined or
		// the set of headers were defined
		//----------------------------------------------------------
		private void setHeaders(MelmeTro.RSBItem item) {
			// header
			if (item.GetAttrCount("header:name") > 0) {
				// Names and values are paired by index up to the shorter count; for example, 3
				// header:name and 2 header:value entries add only the first 2 headers through G.
				int cnt = item.GetAttrCount("header:name");
				int cnt2 = item.GetAttrCount("header:value");
				int maxCnt = Math.Min(cnt, cnt2);
				for (int i=0; i<maxCnt; i++) {
					this.G(item.GetAttr("header:name",i),item.GetAttr("header:value",i));
				}
			}
			
			// auto set cookies
			int len = item.GetAttrCount("cookiename");
			len = Math.Max(len, item.GetAttrCount("cookievalue"));
			for (int i=0; i<len; i++) {
				this.j(item.GetAttr("cookiename",i),item.GetAttr("cookievalue",i));
			}
		}
		
		//----------------------------------------------------------
		// Set the SSL properties for the request
		//----------------------------------------------------------
		private void setSSL(MelmeTro.RSBItem item) {
			this.jH(item.GetAttr("sslcert"));
			this.iG(item.GetAttr("localhost"));
			
			// client certificate
			this.jB(item.GetAttr("SSLClientCert"));
			this.jC(item.GetAttr("SSLClientCertPassword"));
			// The client certificate subject falls back to "*" when LA.Gh returns true for
			// SSLClientCertSubject.
			this.jN(((!((dwo240f.LA.Gh(item.GetAttr("SSLClientCertSubject")))))) ? (item.GetAttr("SSLClientCertSubject")) : ("*"));
			this.jt(item.GetAttr("SSLClientCertType"));
			
			try {
				// VP.i builds the store from the item; @is swaps in Vu.s when it returns null.
				this.@is(VP.i(item));
			} catch (System.Exception e) { 
				// Any failure here is rethrown with its own message, which i then wraps again in
				// another EM.
				throw new EM("Could not initialize platform trust store. Error: " + dwo240f.LA.hx(e));
			}
		}
		
		//----------------------------------------------------------
		// Set the miscellaneous advanced properties for the request
		//----------------------------------------------------------
		private void setProps(MelmeTro.RSBItem item) {
			// The content type is changed only when LA.Gh returns false for the attribute, so the
			// form-urlencoded default otherwise stays.
			if (!((dwo240f.LA.Gh(item.GetAttr("contenttype"))))) {
				this.Wv(item.GetAttr("contenttype"));
			}
			
			// ii throws an EM for any version other than 1, 1.0, 1.1 or 2.0, and that ends the
			// whole pass in i.
			this.ii(item.GetAttr("httpverion"));
			
			this.jG(item.GetAttr("TransferDataLimit"));
			
			this.ij(item.GetAttr("ifmodifiedsince"));
			
			// Stores followredirects as an int through parseFollowRedirects; see that method for
			// the mapping.
			this.We(parseFollowRedirects(item.GetAttr("followredirects")));
			
			this.H(item.GetAttr("accept"));
			
			this.ju(item.GetAttr("referer"));
			
			this.it(item.GetAttr("localfile"));
			
			this.Wu(item.GetAttr("contentencoding"));
			
			// The current inBufferSize (262144 by default) is the LA.LQ fallback.
			this.js(dwo240f.LA.LQ(item.GetAttr("HttpInBufferSize"), inBufferSize));
			
			this.iR(dwo240f.LA.LS(item.GetAttr("AllowGETwithPostData"), allowGetWithPostData));
			
			// Content types which should be treated as binary
			string[] binaryHeaders = {
				"application/x-protobuf",
				"application/grpc",
				"application/vnd.openxmlformats-officedocument.wordprocessingml.document",
				"application/vnd.openxmlformats-officedocument.spreadsheetml.document",
				"application/vnd.openxmlformats-officedocument.presentationml.document",
				"application/octet-stream",
				"application/x-thrift",
				"application/zip",
				"application/x-zip-compressed",
				"application/x-gzip",
				"application/x-tar"
			};
			
		     foreach (string binaryHeader in binaryHeaders)
		     { 
				// Each listed type is lowercased and mapped to "binary", which makes Wi return
				// false for it.
				this.WW(binaryHeader);
			}
		}
		
		//----------------------------------------------------------
		// Set the authentication properties for the request
		//----------------------------------------------------------
		private void setAuth(MelmeTro.RSBItem item) {
			this.xO(item.GetAttr("user"));
			this.iZ(item.GetAttr("password"));
			this.e(item.GetAttr("authscheme"));
			// usentlmv1 goes through LA.LS with false as the fallback.
			this.ix(dwo240f.LA.LS(item.GetAttr("usentlmv1"), false));
			
			if (!dwo240f.LA.Gh(item.GetAttr("__httptestfile"))) {
				Q("Basic " + dwo240f.LA.sW(item.GetAttr("user") + ":" +item.GetAttr("password")));
			}
			else {
				//Set the Authorization header if it's specified.
				Q(item.GetAttr("authentication"));		
			}
			
			//Kerberos config
			this.im(item.GetAttr("kerberosspn"));
			this.iA(item.GetAttr("kerberosrealm"));
			this.iu(item.GetAttr("kerberoskdc"));
			this.iv(item.GetAttr("kerberosservicerealm"));
			this.iD(item.GetAttr("kerberosservicekdc"));
			this.iL(item.GetAttr("kerberostoken"));
			this.iF(item.GetAttr("kerberosTicketCache"));
			this.iy(item.GetAttr("kerberosKeytabFile"));
			this.iH(item.GetAttr("kerberosEncryptionTypes"));
			// Unlike the other boolean attributes, kerberosUseTCP is read through LA.LH, with true
			// as the fallback.
			this.iB(dwo240f.LA.LH(item.GetAttr("kerberosUseTCP"), true));
		}
		
		//----------------------------------------------------------
		// Set the logging properties for the request
		//----------------------------------------------------------
		private void setVerbosity(MelmeTro.RSBItem item) {
			// Everything in this block applies only when LA.Gh returns false for verbosity.
			// Without a verbosity attribute, logFile, the hiding flags, the connection and query
			// ids and the sensitive lists keep their defaults.
			if (!((dwo240f.LA.Gh(item.GetAttr("verbosity"))))) {
				this.ie(item.GetAttr("logfile"));
				this.xj(item.GetAttr("verbosity"));
				this.WQ(dwo240f.LA.LS(item.GetAttr("hidingrequest"), false));
				this.WZ(dwo240f.LA.LS(item.GetAttr("hidingresponse"), false));
				this.WR(item.GetAttr("connectionid")); //scoped connection id
				this.Wm(item.GetAttr("userqueryid")); //user set query id

				string encodingsensitiveparams = item.GetAttr("sensitiveurlparams");
				if (!((dwo240f.LA.Gh(encodingsensitiveparams)))) {
					// jF replaces sensitiveUrlParams with a new list, so Authorization must be
					// added afterwards to survive.
					jF(encodingsensitiveparams);
					// Needs authScheme, which setAuth has already stored; LA.NL compares it with
					// "basic".
					if (((((authScheme != null)) && (((dwo240f.LA.NL(authScheme, "basic")))))))
					{
						this.sensitiveUrlParams.Add("Authorization");
					}
					
				}
				
				string sensitiveattributes = item.GetAttr("sensitiveresponseattributes");
				if (!((dwo240f.LA.Gh(sensitiveattributes))))
				{
					// jy likewise replaces sensitiveResponseAttributes rather than adding to it.
					jy(sensitiveattributes);
                }
			}
		}
		
		//----------------------------------------------------------
		// Set miscellaneous options and custom options
		//----------------------------------------------------------
		private void setOptions(MelmeTro.RSBItem item) {
			// capture file, charset, and retry options
			if (!((dwo240f.LA.Gh(item.GetAttr("attachfile"))))) {
				// t turns a failure to open the attach file into an EM with a fixed message, and i
				// then wraps that again.
				this.t(item.GetAttr("attachfile"));
			}

			if (!((dwo240f.LA.Gh(item.GetAttr("charset"))))) {
				this.WO(item.GetAttr("charset"));
			}
			
			if (!((dwo240f.LA.Gh(item.GetAttr("retryoncommonerror"))))) {
				// LA.LS receives true as the fallback, and the call happens only when the
				// attribute is present by the LA.Gh test, so otherwise retryOnCommonError keeps
				// its true default.
				this.jv(dwo240f.LA.LS(item.GetAttr("retryoncommonerror"), true));
			}
			
			if (!((dwo240f.LA.Gh(item.GetAttr("platformerrors"))))) {
				// The result of LA.NU is copied one element at a time into a new array sized to
				// match, so platformErrors never refers to the array that LA.NU returned.
				string[] platErrors = dwo240f.LA.NU(item.GetAttr("platformerrors"), true);
				this.platformErrors = new string[platErrors.Length];
				for (int p = 0; p < platformErrors.Length; ++p) {
					platformErrors[p] = platErrors[p];
				}
			}
			
			// WF reads retry status codes, key-not-found codes and the error-path settings.
			this.WF(item);
			
			if (!((dwo240f.LA.Gh(item.GetAttr("encodingsensitiveattributes"))))) {
				this.WL(dwo240f.LA.LS(item.GetAttr("encodingsensitiveattributes"), false));
			}
			
			if (!((dwo240f.LA.Gh(item.GetAttr("encodingsensitivepostdata"))))) {
				this.WD(dwo240f.LA.LS(item.GetAttr("encodingsensitivepostdata"), false));
			}
			
			// Assigned without a check, so after i testFile is exactly what GetAttr returned, null
			// included.
			this.testFile = item.GetAttr("__httptestfile");
			this.testFileIsByteData = dwo240f.LA.LS(item.GetAttr("__httpTestFileIsByteData"), testFileIsByteData);
			
			// generate http test file options
			string genfilename = item.GetAttr("__genhttptestfile");
			string genfileparams = item.GetAttr("__genhttptestfileparams");
			string genfilestreamdir = item.GetAttr("__genhttptestfilestreamdir");
			if (!((dwo240f.LA.Gh(genfilename)))) {
				// The generator is built only when a file name passes the LA.Gh test; otherwise
				// testFileGenerator keeps its previous value.
				this.testFileGenerator = VO.w(genfilename, genfilestreamdir, genfileparams);
			}
		}
		
		//----------------------------------------------------------
		// Set the proxy properties for the request
		//----------------------------------------------------------
		private void setProxy(MelmeTro.RSBItem item) {
			// jR may throw for some proxy_server values before the remaining proxy fields are set.
			this.jR(item.GetAttr("proxy_server"));
			this.proxyAuto = item.GetAttr("proxy_auto");
			this.proxyPort = dwo240f.LA.LQ(item.GetAttr("proxy_port"), 0);
			this.proxyUser = item.GetAttr("proxy_user");
			this.proxyPassword = item.GetAttr("proxy_password");
			
			// ssl type
			System.String sslType =  item.GetAttr("proxy_ssltype");
			// A null proxy_ssltype keeps the "auto" default, while any other value, empty
			// included, replaces it.
			if (sslType != null)
				this.proxySslType = item.GetAttr("proxy_ssltype");
			
			this.proxyAuthToken = item.GetAttr("proxy_authtoken");
			this.proxyAuthScheme = item.GetAttr("proxy_authscheme");
			this.proxyExceptions = item.GetAttr("proxy_exceptions");
		}
		
		//----------------------------------------------------------
		// Set the firewall properties for the request
		//----------------------------------------------------------
		private void setFirewall(MelmeTro.RSBItem item) {
			// firewall options
			this.firewallServer = item.GetAttr("firewall_server");
			this.firewallPort = dwo240f.LA.LQ(item.GetAttr("firewall_port"), 0);
			this.firewallUser = item.GetAttr("firewall_user");
			this.firewallPassword = item.GetAttr("firewall_password");
			// firewall_type goes through LA.LU with "" as the fallback.
			this.firewallType = dwo240f.LA.LU(item.GetAttr("firewall_type"), "");
		}
		
		//----------------------------------------------------------
		// Set the isync properties for the request
		//----------------------------------------------------------
		private void setIsync(Ak isync) {
			// set the isync
			this.isync = isync;
		}
		
		//----------------------------------------------------------
		// Set the custom options, parsing the array if used
		//----------------------------------------------------------
		private void setCustomOpts(MelmeTro.RSBItem item) {
			// internal config options
			if (item.GetAttrCount("internalconfig") > 0) {
				// Raw internalconfig entries go in first and in their given order, ahead of the
				// entries this method builds.
				int cnt = item.GetAttrCount("internalconfig");
				for (int i=0; i<cnt; i++) {
					this.Wj(item.GetAttr("internalconfig",i));
				}
			}
			
			// configure logging to file
			string file = item.GetAttr("recordtofile");
			if (!((dwo240f.LA.Gh(file)))) {
				// The file path is wrapped in double quotes inside the RecordToFile entry.
				this.Wj("RecordToFile=\""+file+"\"");		
			}
			
			// configure platform HTTP security handling
			if (dwo240f.LA.LS(item.GetAttr("UseInternalSecurityAPI"), false)) {
				this.Wj("UseInternalSecurityAPI=true");
			}
			else if (dwo240f.LA.LS(item.GetAttr("UseManagedSecurityAPI"), false)) {
				this.Wj("UseManagedSecurityAPI=true");
			}

			if (dwo240f.LA.LS(item.GetAttr("UsePlatformHTTP"), false)) {
				this.Wj("UsePlatformHTTPClient=true");
			}

			if (!((dwo240f.LA.Gh(item.GetAttr("SSLEnabledProtocols"))))) {
				this.Wj("SSLEnabledProtocols="+item.GetAttr("SSLEnabledProtocols"));
			}
			
			//configure pre-authentication
			if (dwo240f.LA.LS(item.GetAttr("PreAuthenticate"), false)) {
				this.Wj("PreAuthenticate=true");
			}
			
			// Added only when the attribute is present by the LA.Gh test, with the LA.LS result
			// (fallback true) written out as text.
			if(!(dwo240f.LA.Gh(item.GetAttr("PostDataAfterNegotiate")))) {
				this.Wj("PostDataAfterNegotiate=" + dwo240f.LA.LS(item.GetAttr("PostDataAfterNegotiate"), true));
			}
			
			// Appended on every call, so after i this is the last entry in configOptions.
			this.Wj("AlwaysFireStartTransfer=" + dwo240f.LA.LS(item.GetAttr("AlwaysFireStartTransfer"), true));
		}
		
		//--------------------------------------------------------
		// Supporting property methods
		//--------------------------------------------------------
		
		//Properties
		public string a() { string r  = accept; return r; }
		public void H(string arg) { this.accept = arg; }
		public JDW R() { JDW r = attachData; return r; }
		
		/// <summary>
		/// Wraps the path in a JqE and hands it to G; any exception becomes an EM with a fixed
		/// message and loses the original.
		/// </summary>
		public void t(string arg) {
			try {
				// to file
				G(new JqE(arg));
			} catch (Exception) {
				throw new EM("Unable to open the file.");
			}
		}
		
		/// <summary>
		/// A null argument is ignored, so hasAttachData only turns true here; only jZ sets it back.
		/// </summary>
		public void G(JDW data) {
			if (data != null) {
				this.attachData = data;
				hasAttachData = true;
			}
		}
		
		public string v() { string r = authScheme; return r; }
		public void e(string arg) { this.authScheme = arg; }
		public string Q() { string r = authorization; return r; }
		public void Q(string arg) { this.authorization = arg; }
		public string c() { string r = charset; return r; }
		public void WO(string arg) { this.charset = arg; }
		public DPL<string,string> G() { DPL<string,string> r = cookies; return r; }
		public void j(string name, string value) { cookies.e(name, value); }
		/// <summary>
		/// Keys are lowercased so that Wi, which also lowercases, can match them.
		/// </summary>
		public void WW(string name) { contentTypeModes.e(name.ToLower(), "binary"); }
		
		/// <summary>
		/// Returns true when LA.Gh returns true for the value. Otherwise the key is the first
		/// element of LA.oj applied to the lowercased value with ";", and the result is true unless
		/// that key is mapped to something other than "text". For example, any type listed in
		/// setProps returns false.
		/// </summary>
		public bool Wi(string value) {
			if (dwo240f.LA.Gh(value))
				return true;
				
			value = dwo240f.LA.oj(value.ToLower(), true, ";")[0];
			if (contentTypeModes.ContainsKey(value)) {
				return contentTypeModes.S(value).Equals("text");
			} else {
				return true;
			}
		}
		
		/// <summary>
		/// Returns the live list, so changes the caller makes show up in U and Wx.
		/// </summary>
		public IList<string> S() { IList<string> r = configOptions; return r; }
		
		public void Wj(string value) { configOptions.Add(value); }
		
		/// <summary>
		/// True as soon as one entry matches either security API setting through LA.NL; false for
		/// an empty list.
		/// </summary>
		public bool U() {
			foreach(string item in configOptions) {
				if (dwo240f.LA.NL(item, "UseInternalSecurityAPI=true"))
					return true;
				if (dwo240f.LA.NL(item, "UseManagedSecurityAPI=true"))
					return true;
			}
		       
			return false;
		}
		
		/// <summary>
		/// Same scan as U for any single string; an empty list gives false.
		/// </summary>
		public bool Wx(string keyvalues) {
			foreach(string item in configOptions) {
				if (dwo240f.LA.NL(item, keyvalues))
					return true;
			}
		       
			return false;
		}
		
		public string j() { string r = connectionId; return r; }
		public void WR(string arg) { this.connectionId = arg; }
		public string n() { string r = userQueryId; return r; }
		public void Wm(string arg) { this.userQueryId = arg; }
		public string H() { string r = connectionPoolKey; return r; }
		public void WA(string arg) { this.connectionPoolKey = arg; }
		
		// Encodings
		public string y() { string r = contentEncoding; return r; }
		public void Wu(string arg) { this.contentEncoding = arg; }
		public string F() { string r = contentType; return r; }
		public void Wv(string arg) { this.contentType = arg; }
		public string x() { string r = method; return r; }
		public bool z() { bool r = encodingSensitivePostData; return r; }
		public void WD(bool arg) { this.encodingSensitivePostData = arg; }
		public void WL(bool arg) { this.encodingSensitiveAttributes = arg; }
		public bool Ra() { bool result = encodingSensitiveAttributes; return result; }
		
		/// <summary>
		/// Status-code lists replace the current arrays, each element going through LA.ja. Code and
		/// message paths are appended. Each errorretrypath index becomes an Er using the retry
		/// value at the same index and one match mode shared by all of them.
		/// </summary>
		public void WF(MelmeTro.RSBItem item) {
			//retry options
			if (!((dwo240f.LA.Gh(item.GetAttr("retrystatuscodes"))))) {
				string[] retryStatusCodes = dwo240f.LA.NU(item.GetAttr("retrystatuscodes"), true);
				this.retryStatusCodes = new int[retryStatusCodes.Length];
				for (int i=0; i<retryStatusCodes.Length; ++i) {
					this.retryStatusCodes[i] = dwo240f.LA.ja(retryStatusCodes[i]);
				}
			}
			
			//keynotfound options
			if (!((dwo240f.LA.Gh(item.GetAttr("keynotfoundstatuscodes"))))) {
				string[] notFoundStatusCodes = dwo240f.LA.NU(item.GetAttr("keynotfoundstatuscodes"), true);
				this.keyNotFoundStatusCodes = new int[notFoundStatusCodes.Length];
				for (int i=0; i<notFoundStatusCodes.Length; ++i) {
					keyNotFoundStatusCodes[i] = dwo240f.LA.ja(notFoundStatusCodes[i]);
				}
			}

			//Error Parsing options
			if (!((dwo240f.LA.Gh(item.GetAttr("errormessageencoding"))))) {
				WC(item.GetAttr("errormessageencoding"));
			}

			int cnt = item.GetAttrCount("errorcodepath");
			if (cnt > 0) {
				for (int i=0; i<cnt; i++) {
					errorCodePaths.Add(item.GetAttr("errorcodepath",i));
				}
			}

			cnt = item.GetAttrCount("errormessagepath");
			if (cnt > 0) {
				for (int i=0; i<cnt; i++) {
					errorMessagePaths.Add(item.GetAttr("errormessagepath",i));
				}
			}

			cnt = item.GetAttrCount("errorretrypath");
			if (cnt > 0) {
				string match = "EQUALS";
				// "CONTAINS" is chosen only when retrymatch is present and LA.NL matches it
				// against "CONTAINS"; any other value gives "EQUALS".
				if (((!((dwo240f.LA.Gh(item.GetAttr("retrymatch")))))) && (((dwo240f.LA.NL(item.GetAttr("retrymatch"), "CONTAINS")))))
				{
					match = "CONTAINS";
				}
				
				for (int i=0; i<cnt; i++) {
					Er erritem = new Er("");
					erritem.j(item.GetAttr("errorretrypath",i));
					erritem.i(item.GetAttr("errorretryvalue",i));
					
					// Max retries and wait time are set only for indexes within their own counts.
					// With 3 retry paths and one errormaxreqretries, only the first Er gets y, and
					// the other two keep whatever Er starts with.
					if (((item.GetAttrCount("errormaxreqretries") > i))) {
						erritem.y(dwo240f.LA.LQ(item.GetAttr("errormaxreqretries",i), -1));
					}
					
					if (((item.GetAttrCount("errorretrywaittime") > i))) {
						erritem.w(dwo240f.LA.LQ(item.GetAttr("errorretrywaittime",i), -1));
					}
					
					erritem.H(match);
					errorRetryItems.Add(erritem);
				}
								
			}
		}

		/// <summary>
		/// Same effect as WF, but the values come from a DPL of string arrays; each key is
		/// processed only when S returns non-null for it.
		/// </summary>
		public void Wy(DPL<string, string[]> extraParams) {
			//retry options
			string[] val = extraParams.S("retrystatuscodes");
			if (val != null) {
				// Replaces retryStatusCodes with a new array, as WF does.
				retryStatusCodes = new int[val.Length];
				for (int i=0; i<val.Length; ++i) {
					retryStatusCodes[i] = dwo240f.LA.ja(val[i]);
				}
			}

			//Error Parsing options
			val = extraParams.S("errormessageencoding");
			if (val != null) {
				if (extraParams.o() > 0) {
					WC(val[0]);
				}
			}

			val = extraParams.S("errorcodepath");
			if (val != null) {
				for (int i=0; i<val.Length; ++i) {
					errorCodePaths.Add(val[i]);
				}
			}

			val = extraParams.S("errormessagepath");
			if (val != null) {
				for (int i=0; i<val.Length; ++i) {
					errorMessagePaths.Add(val[i]);
				}
			}

			string[] rpath = extraParams.S("errorretrypath");
			if (rpath != null && rpath.Length > 0) {
				string match = "EQUALS";
				string[] matchval = extraParams.S("retrymatch");
				if (((matchval != null)) && (((matchval.Length > 0)) && (((dwo240f.LA.NE(matchval[0], "CONTAINS")))))) {
					match = "CONTAINS";
				}

				string[] rval = extraParams.S("errorretryvalue");
				string[] rmaxretries = extraParams.S("errormaxreqretries");
				string[] rwaittime = extraParams.S("errorretrywaittime");

				for (int i=0; i<rpath.Length; ++i) {
					Er item = new Er("");
					item.j(rpath[i]);
					// rval must be non-null and at least as long as rpath, because it is indexed
					// for every retry path.
					item.i(rval[i]);

					// Max retries and wait time are optional per index, as in WF; LA.LQ gets -1 as
					// the fallback.
					if (((rmaxretries != null)) && (((rmaxretries.Length > i)))) {
						item.y(dwo240f.LA.LQ(rmaxretries[i], -1));
					}

					if (((rwaittime != null)) && (((rwaittime.Length > i)))) {
						item.w(dwo240f.LA.LQ(rwaittime[i], -1));
					}
					
					item.H(match);
					errorRetryItems.Add(item);
				}
			}

		}

		/// <summary>
		/// WH and WB append one path each without any check.
		/// </summary>
		public void WH(string v) { errorCodePaths.Add(v); }
		public void WB(string v) { errorMessagePaths.Add(v); }

		// Error parsing
		public JAM<string> RR() { JAM<string> result = errorCodePaths; return result; }
		public string Rv() { string result = errorMessageEncoding; return result; }
		public void WC(string val) { this.errorMessageEncoding = val; }
		public JAM<string> RQ() 	{ JAM<string> result = errorMessagePaths; return result; }
		public string Rc() { string result = firewallPassword; return result; }
		public void WN(string val) { this.firewallPassword = val; }
		public int RP() { int result = firewallPort; return result; }
		public void Wt(int val) { this.firewallPort = val; }
		public string RE() { string result = firewallServer; return result; }
		public void Wk(string val) { this.firewallServer = val; }
		public string RT() { string result = this.firewallType; return result; }
		public void WG(string val) { this.firewallType = val; }
		public string RG() { string result = firewallUser; return result; }
		public void WP(string val) { this.firewallUser = val; }


		// Miscellaneous

		public JAC RM() { JAC r = headers; return r; }
		
		//Uses JAC
		public JAC RS() {
			// Works on a clone so the mirrored values below never change headers. Each non-empty
			// standalone property is written into the copy with j under its header name, in the
			// order shown.
			JAC h = (JAC)headers.Clone();
			
			// mirror stand alone properties to headers
			if (!((dwo240f.LA.Gh(Q())))) {
				h.j("Authorization",Q());
			}
			
			if (!((dwo240f.LA.Gh(Qy())))) {
				h.j("User-Agent",Qy());
			}
			
			if (!((dwo240f.LA.Gh(a())))) {
				h.j("Accept",a());
			}
			
			if (!((dwo240f.LA.Gh(y())))) {
				// The contentEncoding field supplies Accept-Encoding here, not a Content-Encoding
				// header.
				h.j("Accept-Encoding",y());
			}
			
			if (!((dwo240f.LA.Gh(F())))) {
				h.j("Content-Type",F());
			}
			
			if (!((dwo240f.LA.Gh(Rk())))) {
				h.j("If-Modified-Since",Rk());
			}
			
			if (!((dwo240f.LA.Gh(vx())))) {
				h.j("Referer",vx());
			}
			return h;
		}
		
		//Uses JAC
		public string Ws(string key) {
			if (headers.ContainsKey(key) == true) {
				return (string)headers.S(key);
			}
			else {
				return null;
			}
		}
		
		//Uses JAC
		public void G(string key, string value) {
			headers.j(key, value);
		}
		
		public int RU() { int v = followRedirects; return v; }
		public void We(int arg) { this.followRedirects = arg; }
		public bool RL() { return hidingRequest; }
		public void WQ(bool arg) { this.hidingRequest = arg; }
		public bool Rj() { return hidingResponse; }
		public void WZ(bool arg) { this.hidingResponse = arg; }
		public string RW() { string r = testFile; return r; }
		public void iO(string arg) { this.testFile = arg; }
		public bool Rn() { bool r = testFileIsByteData; return r; }
		public void iW(bool arg) { this.testFileIsByteData = arg; }
		public string RH() { string val = httpVersion; return val; }
		/// <summary>
		/// An empty value, by the LA.Gh test, gives "1.1". "1" is accepted as another form of
		/// "1.0", and anything else such as "2" throws an EM.
		/// </summary>
		public void ii(string val) {
			if (!((dwo240f.LA.Gh(val)))) {
				string temp = val;
				if (temp.Equals("1.0") || temp.Equals("1")) {
					httpVersion = "1.0";
				}
				else if (temp.Equals("1.1")) {
					httpVersion = "1.1";
				}
				else if (temp.Equals("2.0")) {
					httpVersion = "2.0";
				}
				else {
					throw new EM("Unknown HTTP Protocol version: "+temp);
				}
			} else {
				httpVersion = "1.1";
			}
		}
		public string Rk() { string r = ifModifiedSince; return r; }
		public void ij(string arg) { this.ifModifiedSince = arg; }
		public bool RD() { bool v = useNtlmV1; return v; }
		public void ix(bool val) { this.useNtlmV1 = val; }
		public bool Ry() { bool v = allowGetWithPostData; return v; }
		public void iR(bool arg) { this.allowGetWithPostData = arg; }
		public string RF() { string r = kerberosSpn; return r; }
		public void im(string arg) { this.kerberosSpn = arg; }
		public string RO() { string r = kerberosRealm; return r; }
		public void iA(string arg) { this.kerberosRealm = arg; }
		public string Rx() { string r = kerberosKdc; return r; }
		public void iu(string arg) { this.kerberosKdc = arg; }
		public string RB() { string r = kerberosServiceRealm; return r; }
		public void iv(string arg) { this.kerberosServiceRealm = arg; }
		public string RI() { string r = kerberosServiceKdc; return r; }
		public void iD(string arg) { this.kerberosServiceKdc = arg; }
		public string Rz() { string r = kerberosToken; return r; }
		public void iL(string arg) { this.kerberosToken = arg; }
		public string va() { string r = kerberosTicketCache; return r; }
		public void iF(string arg) { this.kerberosTicketCache = arg; }
		public string vR() { string r = kerberosKeytabFile; return r; }
		public void iy(string arg) { this.kerberosKeytabFile = arg; }
		public string vv() { string r = kerberosEncryptionTypes; return r; }
		public void iH(string arg) { this.kerberosEncryptionTypes = arg; }
		public bool vQ() { bool r = kerberosUseTcp; return r; }
		public void iB(bool arg) { this.kerberosUseTcp = arg; }
		public bool vc() { bool r = extraOption; return r; }
		public void iC(bool arg) { this.extraOption = arg; }
		public int[] vP() { int[] r = keyNotFoundStatusCodes; return r; }
		public void iN(int[] arg) { this.keyNotFoundStatusCodes = arg; }
		public string vE() { string r = localFile; return r; }
		public void it(string arg) { this.localFile = arg; }
		public JDW vT() { JDW r = localData; return r; }
		public void ik(JDW arg) { this.localData = arg; }
		public string vG() { string r = localHost; return r; }
		public void iG(string arg) { this.localHost = arg; }
		public Ak vM() { Ak r = this.isync; return r; }
		public void iP(Ak arg) { this.isync = arg; }
		public VM vS() { VM r = this.sslCertStore; return r; }
		/// <summary>
		/// A null store is replaced with Vu.s, so sslCertStore stays non-null after any call here.
		/// </summary>
		public void @is(VM val) { if (val == null) val = Vu.s; this.sslCertStore = val; }
		public void ie(string arg) { this.logFile = arg; }
		public VO vU() { VO r = testFileGenerator; return r; }
		public void iQ(VO arg) { this.testFileGenerator = arg; }
		public string vL() { string r = password; return r; }
		public void iZ(string arg) { this.password = arg; }
		public string vj() { string r = this.proxyAuto; return r; }
		public void jO(string arg) { this.proxyAuto = arg; }
		public string vW() { string r = this.proxyAuthScheme; return r; }
		public void jW(string arg) { this.proxyAuthScheme = arg; }
		public string vn() { string r = this.proxyAuthToken; return r; }
		public string vH() { string r = this.proxyExceptions; return r; }
		public void ji(string arg) { this.proxyExceptions = arg; }
		public string vk() { string r = this.proxyPassword; return r; }
		public void jj(string arg) { this.proxyPassword = arg; }
		public int vD() { int r = this.proxyPort; return r; }
		public void jx(int arg) { this.proxyPort = arg; }
		public string vy() { string r = proxyServer; return r; }
		/// <summary>
		/// Values for which LA.Gh returns true skip every check and are stored as they are; an
		/// exception from JB.v leaves proxyServer unchanged.
		/// </summary>
		public void jR(string arg) {
			if (!((dwo240f.LA.Gh(arg)))) {
				if (((dwo240f.LA.oY(arg, "", true)))) {
					throw JB.v("HttpException", "The ProxyServer property is invalid. Please remove http:// from the value.");
				}
				
				if (((dwo240f.LA.oY(arg, "", true)))) {
					throw JB.v("HttpException", "The ProxyServer property is invalid. Please remove https:// from the value.");	
				}

				// Throws when LA.ob finds a colon in arg and LA.hM accepts the text after the last
				// colon.
				if (((((dwo240f.LA.ob(arg, ":", true)))) && (((dwo240f.LA.hM(JqD.H(arg, arg.LastIndexOf(":") + 1))))))) {
					throw JB.v("HttpException", "The ProxyServer property is invalid. Please remove the port from the value.");
				}
			}
			
			proxyServer = arg; 
		}
		public string vF() { string r = this.proxySslType; return r; }
		public void jm(string arg) { this.proxySslType = arg; }
		public string vO() { string r = this.proxyUser; return r; }
		public void jA(string arg) { this.proxyUser = arg; }
		public string vx() { string r = referer; return r; }
		public void ju(string val) { this.referer = val; }
		public bool vB() { bool r = this.retryOnCommonError; return r; }
		public void jv(bool arg) { this.retryOnCommonError = arg; }
		public JAM<Er> vI() { JAM<Er> result = errorRetryItems; return result; }
		public string[] vz() { string[] r = platformErrors; return r; }
		public void jD(string[] arg) { this.platformErrors = arg; }
		public int[] Qa() { int[] r = retryStatusCodes; return r; }
		public void jL(int[] arg) { this.retryStatusCodes = arg; }
		/// <summary>
		/// Replaces the list with LA.sQ applied to the LA.NU split of the value, so any earlier
		/// entries are lost; jy does the same for response attributes.
		/// </summary>
		public void jF(string val) { sensitiveUrlParams = dwo240f.LA.sQ(dwo240f.LA.NU(val, true)); }
		public gEA<string> QR() { gEA<string> r = sensitiveUrlParams; return r; }
		public void jy(string val) { sensitiveResponseAttributes = dwo240f.LA.sQ(dwo240f.LA.NU(val, true)); }
		public gEA<string> Qv() { gEA<string> r = sensitiveResponseAttributes; return r; }
		public gEA<string> QQ() { gEA<string> r = reservedListA; return r; }
		public gEA<string> Qc() { gEA<string> r = reservedListB; return r; }
		public gEA<string> QP() { gEA<string> r = reservedListC; return r; }
		public string QE() { string r = sslCert; return r; }
		public void jH(string arg) { this.sslCert = arg; }
		public string QT() { string r = sslClientCert; return r; }
		public void jB(string arg) { this.sslClientCert = arg; }
		public string QG() { string r = this.sslClientCertPassword; return r; }
		public void jC(string arg) { this.sslClientCertPassword = arg; }
		public string QM() { string r = this.sslClientCertSubject; return r; }
		public void jN(string arg) { this.sslClientCertSubject = arg; }
		public string QS() { string r = sslClientCertType; return r; }
		public int QU() { int r = clientCertOption; return r; }
		public void jt(string arg) { this.sslClientCertType = arg; }
		public void jk(int arg) { this.clientCertOption = arg; }
		public int QL() { int r = transferDataLimit; return r; }
		/// <summary>
		/// Keeps the current limit as the LA.LQ fallback, so an unparsed string goes to jP with
		/// that value.
		/// </summary>
		public void jG(string arg) { jP(dwo240f.LA.LQ(arg, transferDataLimit)); }
		public void jP(int arg) { this.transferDataLimit = arg; }
		public int Qj() { int r = inBufferSize; return r; }
		public void js(int val) { this.inBufferSize = val; }
		public int QW() { int v = timeout; return v; }
		public void je(int arg) { this.timeout = arg; }
		public int Qn() { int v = limitOption; return v; }

		public string QH() { string r = this.LM; return r; }
		/// <summary>
		/// Calling this before i stops i from reading the url attribute.
		/// </summary>
		public void jQ(string arg) { this.LM = arg; }
		public bool Qk() { bool r = hasAttachData; return r; }
		public void jZ(bool arg) { this.hasAttachData = arg; }
		public string QD() { string r = this.user; return r; }
		public void xO(string arg) { this.user = arg; }
		public string Qy() { string r = this.userAgent; return r; }
		public void xW(string val) { this.userAgent = val; }
		public bool QF() { bool r = useKeepAlive; return r; }
		public void xi(bool r) { useKeepAlive = r; }
		public bool QO() { bool r = enabledOption; return r; }
		/// <summary>
		/// Parses the value with LA.LQ using 1 as the fallback, not the -1 default.
		/// </summary>
		public void xj(string r) { this.verbosity = dwo240f.LA.LQ(r, 1); }
		
		// Local
		private string getUrl(MelmeTro.RSBItem item) {
			string url = item.GetAttr("url");
			if (url != null && !url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
			{
				throw JB.v("HttpException", "The url must begin with http:// or https://");
			}
			
			return url;
		}
		
		/// <summary>
		/// "True" gives 1 and "False" gives 0 when LA.NL matches; any other value goes to LA.LQ
		/// with the current followRedirects as the fallback, so "5" becomes whatever LA.LQ makes of
		/// "5".
		/// </summary>
		private int parseFollowRedirects(string val) {
			if (((dwo240f.LA.NL(val, "True")))) {
				return 1;
			}
			else if (((dwo240f.LA.NL(val, "False")))) {
				return 0;
			}
			else {
				return dwo240f.LA.LQ(val, this.followRedirects);
			}	
		}
	}
}
