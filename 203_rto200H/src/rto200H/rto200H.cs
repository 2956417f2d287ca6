/*
 * Keeps translated provider error texts and builds error objects from them, holds OAuth, proxy and
 * firewall settings, and sends authenticated HTTP requests under a rate limit shared across
 * instances. JKW's constructor reads a drp property set and fills the inherited JNZ settings; its
 * H method then builds the query, waits or throws when the recorded limit is used up, sends
 * through a JW connection and dh request, reads limit headers back, and may retry once. Failures
 * surface as Kr values built by JNA.s with the JNA.P singleton. Limit state sits in one static
 * table keyed by access token and endpoint, guarded by rateLimitLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
namespace rto200H {
	/**
	 * Holds localized versions of the provider's error messages.
	 */
	internal class JNA : E 
	{
		
		/// <summary>
		/// Lookup table for R. The constructor passes each English text as the first argument of
		/// messages.f, and R passes an English message to messages.r.
		/// </summary>
		private ddW<string, string> messages = null;
		
		protected internal JNA() 
		{
			this.messages = new ddW<string, string>();
			// The first argument must match, character for character, the English text later given
			// to R. A caller with different wording or spacing gets its own text back.
			this.messages.f("Either a recipient_id or recipient_screen_name must be specified when sending a direct message.", "ãƒ€ã‚¤ãƒ¬ã‚¯ãƒˆãƒ¡ãƒƒã‚»ãƒ¼ã‚¸ã‚’é€�ä¿¡ã�™ã‚‹å\u00A0´å�ˆã�¯ã€�recipient_idã�¾ã�Ÿã�¯recipient_screen_nameã�®ã�„ã�šã‚Œã�‹ã‚’æŒ‡å®šã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
			this.messages.f("You must provide valid coordinates, IP address, query, or attributes.", "æœ‰åŠ¹ã�ªåº§æ¨™ã€�IPã‚¢ãƒ‰ãƒ¬ã‚¹ã€�ã‚¯ã‚¨ãƒªãƒ¼ã€�ã�¾ã�Ÿã�¯å±žæ€§ã‚’æ��ä¾›ã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
			this.messages.f("SearchTerms must be specified.", "SearchTermsã‚’æŒ‡å®šã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
			this.messages.f("Oauth access token/secret must be specified.", "ãƒ¦ãƒ¼ã‚¶ãƒ¼/ãƒ‘ã‚¹ãƒ¯ãƒ¼ãƒ‰ã�¾ã�Ÿã�¯OAuthã‚¢ã‚¯ã‚»ã‚¹ãƒˆãƒ¼ã‚¯ãƒ³/ã‚·ãƒ¼ã‚¯ãƒ¬ãƒƒãƒˆã�®ã�„ã�šã‚Œã�‹ã‚’æŒ‡å®šã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
			this.messages.f("The \'{0}\' attribute must be specified.", "\'{0}\'å±žæ€§ã‚’æŒ‡å®šã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
			this.messages.f("Either a screen name or user Id must be specified to call this operation with app-only authentication.", "ã�“ã�®æ“�ä½œã‚’èª�è¨¼ã�ªã�—ã�§å‘¼ã�³å‡ºã�™ã�«ã�¯ã€�ç”»é�¢å��ã�¾ã�Ÿã�¯ãƒ¦ãƒ¼ã‚¶ãƒ¼IDã�®ã�„ã�šã‚Œã�‹ã‚’æŒ‡å®šã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
			this.messages.f("You must use user authentication to interact with this table.", "ã�“ã�®ãƒ†ãƒ¼ãƒ–ãƒ«ã�¨å¯¾è©±ã�™ã‚‹ã�«ã�¯ã€�ãƒ¦ãƒ¼ã‚¶ãƒ¼èª�è¨¼ã‚’ä½¿ç”¨ã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
			this.messages.f("Could not authenticate to Twitter. Please enter your user credentials to authenticate.", "Twitterã�‹ã‚‰èª�è¨¼ã‚’å�—ã�‘ã‚‹ã�“ã�¨ã�Œã�§ã��ã�¾ã�›ã‚“ã�§ã�—ã�Ÿã€‚èª�è¨¼ã�™ã‚‹ãƒ¦ãƒ¼ã‚¶ãƒ¼è³‡æ\u00A0¼æƒ…å\u00A0±ã‚’å…¥åŠ›ã�—ã�¦ã��ã�\u00A0ã�•ã�„ã€‚");
			this.messages.f("Could not authenticate to Twitter: {0}", "Twitterã�‹ã‚‰èª�è¨¼ã‚’å�—ã�‘ã‚‹ã�“ã�¨ã�Œã�§ã��ã�¾ã�›ã‚“ã�§ã�—ã�Ÿ: {0}");
			this.messages.f("The user_id or screen_name must be specified.", "user_idã�¾ã�Ÿã�¯screen_nameã‚’æŒ‡å®šã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
			this.messages.f("The OperationName must be specified.", "OperationNameã‚’æŒ‡å®šã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
			this.messages.f("The OAuthClientId and OAuthClientSecret connection properties must be specified.", "OAuthClientIdã�¨OAuthClientSecretã�®æŽ¥ç¶šãƒ—ãƒ\u00ADãƒ‘ãƒ†ã‚£ã‚’æŒ‡å®šã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
			this.messages.f("Invalid AuthMode. Set AuthMode to \'Web\' or \'App\'.", "ç„¡åŠ¹ã�ªAuthModeã�§ã�™ã€‚AuthModeã‚’\'Web\'ã�¾ã�Ÿã�¯\'App\'ã�«è¨\u00ADå®šã�—ã�¦ã��ã�\u00A0ã�•ã�„ã€‚");
			this.messages.f("Authentication is required in all requests to Twitter. Please set the OAuth connection properties.", "Twitterã�¸ã�®è¦�æ±‚ã�«ã�¯ã�™ã�¹ã�¦èª�è¨¼ã�Œå¿…è¦�ã�§ã�™ã€‚OAuthæŽ¥ç¶šãƒ—ãƒ\u00ADãƒ‘ãƒ†ã‚£ã‚’è¨\u00ADå®šã�—ã�¦ã��ã�\u00A0ã�•ã�„ã€‚");
			this.messages.f("You must specify the SearchTerms, User, or List fields to retrieve Tweets with application-only authentication.", "Application-Onlyèª�è¨¼ã‚’ä½¿ç”¨ã�—ã�¦ãƒ„ã‚¤ãƒ¼ãƒˆã‚’å�–å¾—ã�™ã‚‹ã�«ã�¯ã€�SearchTermsã€�Userã€�ã�¾ã�Ÿã�¯Listãƒ•ã‚£ãƒ¼ãƒ«ãƒ‰ã‚’æŒ‡å®šã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
			this.messages.f("You must specify the Subscriber, Member, Owner, or ListId fields to retrieve Lists with application-only authentication.", "Application-Onlyèª�è¨¼ã‚’ä½¿ç”¨ã�—ã�¦ãƒªã‚¹ãƒˆã‚’å�–å¾—ã�™ã‚‹ã�«ã�¯ã€�Subscriberã€�Memberã€�Ownerã€�ã�¾ã�Ÿã�¯ListIdãƒ•ã‚£ãƒ¼ãƒ«ãƒ‰ã‚’æŒ‡å®šã�™ã‚‹å¿…è¦�ã�Œã�‚ã‚Šã�¾ã�™ã€‚");
		}
		
		/// <summary>
		/// Returns message unchanged unless language equals oC.u. Even then, it keeps the original
		/// when the result of messages.r fails the oA.GK test, and otherwise returns that result.
		/// </summary>
		public string R(string language, string message) 
		{
			string rtb = message;
			if (language.Equals(oC.u)) 
			{
				// The empty start value is overwritten by the lookup on the next line and is never
				// read.
				string translated = "";
				translated = this.messages.r(message);
				if (oA.GK(translated)) 
				{
				} 
				else 
				{
					rtb = translated;
				}
			}
			return rtb;
		}
		
		
		/// <summary>
		/// Builds a Kr through oC.H with the shared P instance as the translator, so R can swap in
		/// the stored translation before arguments are placed. The caller decides whether to throw
		/// it, as H does for a rate-limit error.
		/// </summary>
		public static Kr s(string code, string message, params object[] args) 
		{
			Kr rtb = oC.H(P, code, message, args);
			return rtb;
		}
		
		/// <summary>
		/// One shared JNA, made once when the class is first used, so the message table is built a
		/// single time.
		/// </summary>
		public static JNA P = new JNA();
	}
	
	/**
	 * Stores information for Twitter authentication.
	 */
	internal class JNZ 
	{
		/// <summary>
		/// Most string fields start as "" rather than null, so their getters return an empty string
		/// until a setter that stores null unchanged is used.
		/// </summary>
		private string accessTokenUrl = "";
		private string requestTokenUrl = "";
		private string authorizationUrl = "";
		private string verifier = "";
		/// <summary>
		/// Default protocol version. JKW changes it to "2.0" only for app-only use with a token.
		/// </summary>
		private string version = "1.0";
		private string scope = "";
		private string grantType = "";
		private string refreshToken = "";
		private string clientId = "";
		private string clientSecret = "";
		private string callbackUrl = "";
		private string accessToken = "";
		private string accessTokenSecret = "";
		private bool usePost = false;
		private bool autoAuthorize = true;
		private bool isBuiltInApp = false;
		private string certificate = "";
		private string certificatePassword = "";
		private string certificateSubject = "";
		private string certificateType = "";
		private int requestCount = 0;
		private string issuer = "";
		private string subject = "";
		private string audience = "";
		private string signatureAlgorithm = "";
		private int tokenLifetime = 3600;
		private int expiresIn = 0;
		private string expiresAt = "";
		private int maxRetries = 1;
		private bool isExpired = false;
		private string authorizationHeader = "";
		private string postData = "";
		/// <summary>
		/// Each collection is created here and handed out by reference from its getter, so callers
		/// change the stored instance in place. JKW adds "state" to authorizationParameters this
		/// way.
		/// </summary>
		private dBA authorizationParameters = new dBA();
		private dBA tokenParameters = new dBA();
		private dBA requestHeaders = new dBA();
		private dBA refreshParameters = new dBA();
		private dBA responseParameters = new dBA();
		private dBA customParameters = new dBA();
		private string contentType = "";
		private string successMessage = "OAuth Authorization Successful!";
		private string failureMessage = "OAuth Authorization Failed!";
		private string webServerUrl = "";
		private string authorizationMessage = "";
		private string idToken = "";
		private string tokenType = "";
		private int webServerPort = -1;
		private string authorizationCode = "";
		private bool useLocalServer = false;
		private string rawResponse = "";
		private string sessionHandle = "";
		private string realm = "";
		private int timeout = 120;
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
		private bool useJwt = false;
		private bool verifyState = true;
		private drp properties;
		private byte[] certificateBytes;
		private string privateKeyId;
		private string privateKey;
		private string keyPassword;
		
		private string keyType;
		private JW connection;
		private JKG tokenCache;
		private string assertionParameter = "assertion";
		public string f() 
		{
			string rtb = this.rawResponse;
			return rtb;
		}
		
		public string Q()
		{
			string rtb = this.accessTokenUrl;
			return rtb;
		}
		
		/// <summary>
		/// Like most setters below, a null argument is stored as "" so the field never becomes null
		/// through this path.
		/// </summary>
		public void f(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.accessTokenUrl = b;
		}
		
		public string U()
		{
			string rtb = this.requestTokenUrl;
			return rtb;
		}
		
		public void Q(string b)
		{
			if (b == null) 
			{
				b = "";
			}
			this.requestTokenUrl = b;
		}
		
		public string s()
		{
			string rtb = this.authorizationUrl;
			return rtb;
		}
		
		public void U(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.authorizationUrl = b;
		}
		
		public string w() 
		{
			string rtb = this.verifier;
			return rtb;
		}
		
		public void s(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.verifier = b;
		}
		
		public string K()
		{
			string rtb = this.version;
			return rtb;
		}
		
		/// <summary>
		/// Unlike the other setters, a null argument here falls back to "1.0" instead of "".
		/// </summary>
		public void w(string b) 
		{
			if (b == null) 
			{
				b = "1.0";
			}
			this.version = b;
		}
		
		public string g()
		{
			string rtb = this.scope;
			return rtb;
		}
		
		public string D() 
		{
			string rtb = this.grantType;
			return rtb;
		}
		
		public string j()
		{
			string rtb = this.refreshToken;
			return rtb;
		}
		
		public string i()
		{
			string rtb = this.clientId;
			return rtb;
		}
		
		public void K(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.clientId = b;
		}
		
		public string o()
		{
			string rtb = this.clientSecret;
			return rtb;
		}
		
		public void g(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.clientSecret = b;
		}
		
		public string a()
		{
			string rtb = this.authorizationCode;
			return rtb;
		}
		
		public string E() 
		{
			string rtb = this.callbackUrl;
			return rtb;
		}
		
		public void D(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.callbackUrl = b;
		}
		
		public string y() 
		{
			string rtb = this.accessToken;
			return rtb;
		}
		
		public void j(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.accessToken = b;
		}
		
		public string Z()
		{
			string rtb = this.accessTokenSecret;
			return rtb;
		}
		
		public void i(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.accessTokenSecret = b;
		}
		
		public int Tf()
		{
			int rtb = this.expiresIn;
			return rtb;
		}
		
		public bool TQ() 
		{
			bool rtb = this.isExpired;
			return rtb;
		}
		
		public string TU()
		{
			string rtb = this.expiresAt;
			return rtb;
		}
		
		/// <summary>
		/// Stores the value as given, so null can reach expiresAt through this setter.
		/// </summary>
		public void o(string b) 
		{
			this.expiresAt = b;
		}
		
		public int Ts()
		{
			int rtb = this.maxRetries;
			return rtb;
		}
		
		public string Tw() 
		{
			string rtb = this.authorizationHeader;
			return rtb;
		}
		
		public void a(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.authorizationHeader = b;
		}
		
		public string TK() 
		{
			string rtb = this.postData;
			return rtb;
		}
		
		public void E(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.postData = b;
		}
		
		public string Tg() 
		{
			string rtb = this.sessionHandle;
			return rtb;
		}
		
		public void y(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.sessionHandle = b;
		}
		
		public string TD() 
		{
			string rtb = this.realm;
			return rtb;
		}
		
		public void Z(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.realm = b;
		}
		
		public dBA Tj() 
		{
			dBA rtb = this.authorizationParameters;
			return rtb;
		}
		
		/// <summary>
		/// A null argument is replaced by a new empty dBA, so Tj never returns null after this
		/// call.
		/// </summary>
		public void Tf(dBA b) 
		{
			if (b == null) 
			{
				b = new dBA();
			}
			this.authorizationParameters = b;
		}
		
		public dBA Ti() 
		{
			dBA rtb = this.tokenParameters;
			return rtb;
		}
		
		public dBA To() 
		{
			dBA rtb = this.requestHeaders;
			return rtb;
		}
		
		public string Ta() 
		{
			string rtb = this.assertionParameter;
			return rtb;
		}
		
		public bool TE() 
		{
			bool rtb = this.useJwt;
			return rtb;
		}
		
		public bool Ty() 
		{
			bool rtb = this.verifyState;
			return rtb;
		}
		
		public dBA TZ() 
		{
			dBA rtb = this.customParameters;
			return rtb;
		}
		
		public string fH() 
		{
			string rtb = this.contentType;
			return rtb;
		}
		
		public void TQ(string b) 
		{
			if (b == null) 
			{
				b = "";
			}
			this.contentType = b;
		}
		
		public bool fT() 
		{
			bool rtb = this.usePost;
			return rtb;
		}
		
		public string ff() 
		{
			string rtb = this.certificate;
			return rtb;
		}
		
		public string fR() 
		{
			string rtb = this.certificatePassword;
			return rtb;
		}
		
		public dBA fM() 
		{
			dBA rtb = this.refreshParameters;
			return rtb;
		}
		
		public dBA fQ() 
		{
			dBA rtb = this.responseParameters;
			return rtb;
		}
		
		public string fn() {
			string rtb = this.certificateSubject;
			return rtb;
		}
		
		public string fU() 
		{
			string rtb = this.certificateType;
			return rtb;
		}
		
		public string fX() 
		{
			string rtb = this.signatureAlgorithm;
			return rtb;
		}
		
		public int fs() 
		{
			int rtb = this.tokenLifetime;
			return rtb;
		}
		
		public string fw() 
		{
			string rtb = this.issuer;
			return rtb;
		}
		
		public int fC() 
		{
			int rtb = this.requestCount;
			return rtb;
		}
		
		public string fK() 
		{
			string rtb = this.subject;
			return rtb;
		}
		
		public string fg() 
		{
			string rtb = this.audience;
			return rtb;
		}
		
		public string fL() 
		{
			string rtb = this.successMessage;
			return rtb;
		}
		
		/// <summary>
		/// Message setters store null unchanged, unlike the coercing setters above.
		/// </summary>
		public void TU(string b) 
		{
			this.successMessage = b;
		}
		
		public string fB() 
		{
			string rtb = this.failureMessage;
			return rtb;
		}
		
		public void Ts(string b) 
		{
			this.failureMessage = b;
		}
		
		public string fD() 
		{
			string rtb = this.webServerUrl;
			return rtb;
		}
		
		public string fj() 
		{
			string rtb = this.authorizationMessage;
			return rtb;
		}
		
		public void Tw(string b) 
		{
			this.authorizationMessage = b;
		}
		
		/// <summary>
		/// Stores any value, including the initial -1, with no range check.
		/// </summary>
		public void TK(int b) 
		{
			this.webServerPort = b;
		}
		
		public string fi() 
		{
			string rtb = this.idToken;
			return rtb;
		}
		
		public string fV() 
		{
			string rtb = this.tokenType;
			return rtb;
		}
		
		public bool fP() 
		{
			bool rtb = this.useLocalServer;
			return rtb;
		}
		
		public int fo() 
		{
			int rtb = this.timeout;
			return rtb;
		}
		
		public string fa() 
		{
			string rtb = this.sslCert;
			return rtb;
		}
		
		/// <summary>
		/// From here on the proxy, firewall and record setters store null unchanged. JKW passes raw
		/// results of drp.Ak into them.
		/// </summary>
		public void Tg(string b) 
		{
			this.sslCert = b;
		}
		
		public string fE() 
		{
			string rtb = this.firewallServer;
			return rtb;
		}
		
		public void TD(string b) 
		{
			this.firewallServer = b;
		}
		
		public string fy() 
		{
			string rtb = this.firewallType;
			return rtb;
		}
		
		public void Tj(string b) 
		{
			this.firewallType = b;
		}
		
		public string fZ() 
		{
			string rtb = this.firewallUser;
			return rtb;
		}
		
		public void Ti(string b) 
		{
			this.firewallUser = b;
		}
		
		public string RH() 
		{
			string rtb = this.firewallPassword;
			return rtb;
		}
		
		public void To(string b) 
		{
			this.firewallPassword = b;
		}
		
		public string RT() 
		{
			string rtb = this.firewallPort;
			return rtb;
		}
		
		public void Ta(string b) 
		{
			this.firewallPort = b;
		}
		
		public string Rf() 
		{
			string rtb = this.proxyAuto;
			return rtb;
		}
		
		public void TE(string b) 
		{
			this.proxyAuto = b;
		}
		
		public string RR() 
		{
			string rtb = this.proxyAuthScheme;
			return rtb;
		}
		
		public void Ty(string b) 
		{
			this.proxyAuthScheme = b;
		}
		
		public string RM() 
		{
			string rtb = this.proxySslType;
			return rtb;
		}
		
		public void TZ(string b) 
		{
			this.proxySslType = b;
		}
		
		public string RQ() 
		{
			string rtb = this.proxyServer;
			return rtb;
		}
		
		public void fH(string b) 
		{
			this.proxyServer = b;
		}
		
		public string Rn() 
		{
			string rtb = this.proxyUser;
			return rtb;
		}
		
		public void fT(string b) 
		{
			this.proxyUser = b;
		}
		
		public string RU() 
		{
			string rtb = this.proxyPassword;
			return rtb;
		}
		
		public void ff(string b) 
		{
			this.proxyPassword = b;
		}
		
		public string RX() 
		{
			string rtb = this.proxyPort;
			return rtb;
		}
		
		public void fR(string b) 
		{
			this.proxyPort = b;
		}
		
		public string Rs() 
		{
			string rtb = this.recordToFile;
			return rtb;
		}
		
		public void fM(string b) 
		{
			this.recordToFile = b;
		}
		
		public JW Rw() 
		{
			JW rtb = this.connection;
			return rtb;
		}
		
		public byte[] RC() 
		{
			byte[] rtb = this.certificateBytes;
			return rtb;
		}
		
		public string RK() 
		{
			string rtb = this.privateKeyId;
			return rtb;
		}
		
		public string Rg() 
		{
			string rtb = this.privateKey;
			return rtb;
		}
		
		public string RL() 
		{
			string rtb = this.keyPassword;
			return rtb;
		}
		
		public string RB() 
		{
			string rtb = this.keyType;
			return rtb;
		}
		
		public drp RD() 
		{
			drp rtb = this.properties;
			return rtb;
		}
		
		/// <summary>
		/// JKW's constructor calls this with false after its other settings are in place.
		/// </summary>
		public void fQ(bool b) 
		{
			this.autoAuthorize = b;
		}
		
		public bool Rj() 
		{
			bool rtb = this.autoAuthorize;
			return rtb;
		}
		
		public JKG Ri() 
		{
			JKG rtb = this.tokenCache;
			
			return rtb;
		}
		
		public bool RV() 
		{
			bool rtb = this.isBuiltInApp;
			return rtb;
		}
		
		public void fn(bool b) 
		{
			this.isBuiltInApp = b;
		}
		
		public JNZ()
		{
		}
	}
	
	/**
	 * Handles Twitter authentication and interactions.
	 */
	internal class JKW : JNZ 
	{
		/// <summary>
		/// Limit state for one token and endpoint pair. The only writes in this code happen under
		/// JKW.rateLimitLock.
		/// </summary>
		internal sealed class RateLimitInfo
		{
			/// <summary>
			/// -1 is the sentinel for "no reset header seen yet", and it is replaced from
			/// x-rate-limit-reset.
			/// </summary>
			public long resetTime = -1L;
			/// <summary>
			/// Stays -1 until a response carries x-rate-limit-limit. Only that first value is
			/// stored, and later headers do not change it.
			/// </summary>
			public int limit = -1;
			/// <summary>
			/// Starts at 1 so the first request for a new key passes the remaining &lt; 1 check
			/// without waiting.
			/// </summary>
			public int remaining = 1;
			
			
			public RateLimitInfo()
			{
			}
		}
		
		/// <summary>
		/// Properties of the latest H call. H reads HandleServerSideErrors from it when a request
		/// fails.
		/// </summary>
		internal drp P;
		/// <summary>
		/// Static, so every JKW with the same access token shares the limit state for an endpoint.
		/// </summary>
		private static ddW<string, JKW.RateLimitInfo> rateLimits = new ddW<string, JKW.RateLimitInfo>();
		private static string rateLimitLock = "";
		
		/// <summary>
		/// Copies values from the property set into the inherited settings. The flow chosen depends
		/// on use_app_only_authentication, token and authmode.
		/// </summary>
		public JKW(drp b)
		{
			bool appOnly = false;
			// The flag is parsed only when present. Otherwise appOnly stays false.
			if (!oA.GK(b.Ak("use_app_only_authentication"))) 
			{
				appOnly = oA.PP(b.Ak("use_app_only_authentication"), false);
			}
			// App-only needs both the flag and a token. Without a token the code falls through to
			// the client id and secret branch.
			if (appOnly && !oA.GK(b.Ak("token"))) 
			{
				this.w("2.0");
				this.f("https://api.twitter.com/oauth2/token");
				this.j(b.Ak("token"));
			} 
			else 
			{
				// Client credentials and the three token endpoints are set whenever the app-only
				// branch is not taken.
				this.K(b.Ak("oauth_client_id"));
				this.g(b.Ak("oauth_client_secret"));
				this.f("https://api.twitter.com/oauth/access_token");
				this.U("https://api.twitter.com/oauth/authorize");
				this.Q("https://api.twitter.com/oauth/request_token");
				this.D(b.Ak("callbackurl"));
				this.fn(oA.PP(b.Ak("iscdataapp"), false));
				// The oA.Pw result, with "Web" as the fallback argument, is uppercased, so "app"
				// and "App" both become "APP" and skip the user branch below.
				string authMode = oA.Pw(b.Ak("authmode"), "Web").ToUpper();
				if (!authMode.Equals("APP")) 
				{
					string user = b.Ak("user");
					string password = b.Ak("password");
					// Only when both user and password pass the oA.GK test does the request body
					// carry them. Otherwise the stored token, secret_key and verifier are used.
					if (!oA.GK(user) && !oA.GK(password)) 
					{
						// Each value goes through JJi.s before joining the form, so characters
						// such as '&' or '=' in a password do not split the body.
						string postData = "x_auth_mode=client_auth&x_auth_username=";
						postData += JJi.s(user);
						postData += "&x_auth_password=";
						postData += JJi.s(password);
						this.E(postData);
					} 
					else 
					{
						this.j(b.Ak("token"));
						this.i(b.Ak("secret_key"));
						this.s(b.Ak("verifier"));
					}
				}
			}
			// A given state is added to the live collection from Tj, so it goes along with the
			// authorization parameters.
			if (!oA.GK(b.Ak("state"))) 
			{
				this.Tj().x("state", b.Ak("state"));
			}
			this.fQ(false);
			// Transport settings are copied for every authentication mode.
			this.Tg(b.Ak("SSLCert"));
			this.TD(b.Ak("firewall_server"));
			this.Tj(b.Ak("firewall_type"));
			this.Ti(b.Ak("firewall_user"));
			this.To(b.Ak("firewall_password"));
			this.Ta(b.Ak("firewall_port"));
			this.TE(b.Ak("proxy_auto"));
			this.Ty(b.Ak(""));
			this.TZ(b.Ak("proxy_ssltype"));
			this.fH(b.Ak("proxy_server"));
			this.fT(b.Ak("proxy_user"));
			this.ff(b.Ak("proxy_password"));
			this.fR(b.Ak("proxy_port"));
			this.fM(b.Ak("recordtofile"));
		}
		
		/// <summary>
		/// Sends one request and returns the response text. The result is "" when readResponse is
		/// false, or when a 404 error is ignored. isRetry is false on a first call, and the single
		/// retry passes true so a second Too Many Requests error is thrown.
		/// </summary>
		public string H(dh request, JW connection, dYB context, string method, string url, dBA parameters, drp properties, bool isRetry, string body, bool readResponse) 
		{
			// Default wait limit of 60, replaced by maxRateLimitDelay when that property passes
			// the oA.GK test. Since Sleep below multiplies by 1000, the value is treated as
			// seconds.
			int maxDelay = 60;
			if (!oA.GK(properties.Ak("maxRateLimitDelay"))) 
			{
				maxDelay = oA.b(properties.Ak("maxRateLimitDelay"), maxDelay);
			}
			// The limit key ignores the query string, so /x?a=1 and /x?a=2 share one
			// RateLimitInfo.
			string endpoint = url;
			if (url.IndexOf("?") > -1) 
			{
				endpoint = dGq.s(url, 0, url.IndexOf("?"));
			}
			JKW.RateLimitInfo rateLimit = null;
			// The lookup or insert happens under the lock, so two threads asking for the same new
			// key get one shared object.
			lock (JKW.rateLimitLock) 
			{
				if (JKW.rateLimits.ContainsKey(this.y() + "_" + endpoint)) 
				{
					rateLimit = JKW.rateLimits.r(this.y() + "_" + endpoint);
				} 
				else 
				{
					rateLimit = new JKW.RateLimitInfo();
					JKW.rateLimits.f(this.y() + "_" + endpoint, rateLimit);
				}
			}
			// Example with maxDelay 60: a reset 90 s away throws a 429 Kr, a reset 30 s away
			// sleeps 30 s then sends, and a reset already past sends at once.
			if (rateLimit.remaining < 1) 
			{
				long resetTime = rateLimit.resetTime;
				long now = KY.j().nV();
				if (resetTime - now > (long) maxDelay) 
				{
					string errorCode = "429";
					string errorMessage = "The request limit of [{0}] has been reached for endpoint [{1}]. Please wait until {2} to submit additional requests.";
					object[] errorArgs = new object[3];
					errorArgs[0] = rateLimit.limit;
					errorArgs[1] = endpoint;
					errorArgs[2] = KY.g(rateLimit.resetTime, true).ToString();
					throw JNA.s(errorCode, errorMessage, errorArgs);
				}
				if (resetTime - now > 0L) 
				{
					try 
					{
						// Any exception from Sleep is swallowed, and the request goes ahead.
						System.Threading.Thread.Sleep((int) (resetTime - now) * 1000);
					} 
					catch (System.Exception) 
					{
					}
				}
			}
			this.P = properties;
			string query = "";
			// Null or empty parameters leave query as "".
			if (parameters != null && parameters.c() != 0) 
			{
				dGS builder = new dGS();
				System.Collections.IDictionaryEnumerator enumerator = parameters.GetEnumerator();
				try 
				{
					while (enumerator.MoveNext()) 
					{
						System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry) enumerator.Current;
						builder.In(entry.Key.ToString() + "=");
						// Only values go through JJi.s, and keys are written as given. Example:
						// a=1 and b=2 build "a=1&b=2&".
						builder.In(JJi.s(entry.Value.ToString()));
						builder.In("&");
					}
				} 
				finally 
				{
					System.IDisposable disposable = enumerator as System.IDisposable;
					if (disposable != null) 
					{
						disposable.Dispose();
					}
				}
				// The end index is the builder length minus one, so "a=1&b=2&" becomes "a=1&b=2".
				query = dGq.x(builder, 0, builder.p() - 1);
			}
			// Uppercasing makes the GET, DELETE and POST checks below case-insensitive for
			// callers.
			method = method.ToUpper();
			string response = "";
			bool createdRequest = false;
			bool retry = false;
			// With no request given, a new JW and dh are made from context. createdRequest records
			// this for the retry path.
			if (request == null) 
			{
				createdRequest = true;
				connection = new JW(context);
				request = new dh(connection);
			}
			// The body is set first. For POST with an empty body it is replaced by the query on
			// the next branch.
			request.j(body);
			if (method.Equals("GET") || method.Equals("DELETE")) 
			{
				// GET and DELETE carry parameters only in the url, and nothing is added when the
				// query is empty.
				url += query.Length > 0 ? "?" + query : "";
			} 
			else 
			{
				// For POST without a body, the form query becomes the request body and is also
				// stored as postData.
				if (method.Equals("POST") && oA.GK(body)) 
				{
					request.j(query);
					this.E(query);
					// A ContentType on the connection's GL entry that passes the oA.GK test is
					// applied with NG. Otherwise the value from connection.U() is recorded with
					// TQ.
					if (!oA.GK((string) connection.GL().m("ContentType"))) 
					{
						connection.NG((string) connection.GL().m("ContentType"));
					} 
					else 
					{
						this.TQ(connection.U());
					}
					this.E(query);
				} 
				else if (!oA.GK(body) && (body.StartsWith("{") || body.StartsWith("["))) 
				{
					// A non-empty body starting with '{' or '[' is marked as JSON. Other bodies
					// keep the connection's content type.
					connection.NG("application/json");
				}
			}
			// JKh.p gets this object, the method and the final url, including any GET or DELETE
			// query, so the url must be complete before this line.
			connection.v(JKh.p(this, method, url));
			connection.GK(url);
			dA reader = new dA();
			try 
			{
				// With readResponse false the request is sent through request.r, and response
				// stays "".
				if (readResponse) 
				{
					response = reader.p(request, method);
				} 
				else 
				{
					request.r(method);
				}
			} 
			catch (Kr ex) 
			{
				bool handleServerSideErrors = oA.PP(this.P.Ak("HandleServerSideErrors"), true);
				// The error is handled here unless HandleServerSideErrors is false and the status
				// is 404. In that case it is ignored and "" is returned.
				if (handleServerSideErrors || request.e() != 404) 
				{
					string message = oA.ah(ex);
					// The text of ex is checked for "Too Many Requests". Only the first attempt
					// retries, and any other error is rethrown.
					if (!isRetry && message.Contains("Too Many Requests")) 
					{
						retry = true;
					} 
					else 
					{
						throw ex;
					}
				}
			} 
			finally 
			{
				// Runs after success and failure alike, so limit headers from a 429 response also
				// update the shared state before any retry.
				lock (JKW.rateLimitLock) 
				{
					dBA headers = request.h();
					if (rateLimit.limit == -1 && headers.ContainsKey("x-rate-limit-limit")) 
					{
						rateLimit.limit = oA.b((string) headers.m("x-rate-limit-limit"), rateLimit.limit);
					}
					// Remaining and reset are updated on every response carrying them. Example:
					// remaining 0 with a reset 40 s away makes the next call sleep when maxDelay
					// is 60.
					if (headers.ContainsKey("x-rate-limit-remaining")) 
					{
						rateLimit.remaining = oA.b((string) headers.m("x-rate-limit-remaining"), rateLimit.remaining);
					}
					if (headers.ContainsKey("x-rate-limit-reset")) 
					{
						rateLimit.resetTime = oA.Z((string) headers.m("x-rate-limit-reset"), rateLimit.resetTime);
					}
				}
				// request.f runs after the headers are read, since they come from the same
				// request.
				request.f();
			}
			if (retry) 
			{
				// A request made here is replaced by a fresh one. A caller's request and
				// connection are passed on for reuse.
				if (createdRequest) 
				{
					// The retry starts from endpoint, the url without its query, so the query
					// built from parameters is not appended twice. Its rate-limit check may sleep
					// or throw as on the first pass.
					response = this.H(null, null, context, method, endpoint, parameters, properties, true, body, readResponse);
				} 
				else 
				{
					response = this.H(request, connection, context, method, endpoint, parameters, properties, true, body, readResponse);
				}
			}
			string result = response;
			return result;
		}
	}
}
