/*
 * Holds the OAuth settings for one Twitter request: endpoint URLs, consumer key and secret, token
 * and secret, verifier, version, POST body, parameters and content type. Each value sits in a
 * private field behind a getter, and most also have a setter whose name differs from the getter's,
 * such as h reading accessTokenUrl while U writes it. The setters swap null for an empty string,
 * for "1.0" in the version's case, or for a new EVn for parameters, so those getters do not return
 * null. EBn fills these fields from connection properties, and EBn.J passes the object to EBx.j
 * while preparing a request.
 */
using System.Net;

namespace rto150g {
	internal class EBd {
		private Enf info;
		private byte[] rawData;

		public string j(){
			return realm;
		}

		/// <summary>
		/// Gets the access token URL.
		/// </summary>
		/// <returns>The access token URL.</returns>
		public string h(){
			// Getter h pairs with setter U for this field.
			return accessTokenUrl;
		}

		/// <summary>
		/// Null becomes "", so h does not return null after this call.
		/// </summary>
		public void U(string accessTokenUrl){
			if (accessTokenUrl == null)
				accessTokenUrl = "";
			this.accessTokenUrl = accessTokenUrl;
		}

		/// <summary>
		/// Gets the request token URL.
		/// </summary>
		/// <returns>The request token URL.</returns>
		public string p(){
			// p() reads the request token URL, while p(string) writes the verifier; this field is
			// set through K(string).
			return requestTokenUrl;
		}

		public void K(string requestTokenUrl){
			if (requestTokenUrl == null)
				requestTokenUrl = "";
			this.requestTokenUrl = requestTokenUrl;
		}

		/// <summary>
		/// Gets the authorize URL.
		/// </summary>
		/// <returns>The authorize URL.</returns>
		public string e(){
			// e() reads authorizeUrl, but e(string) writes postBody; this field is set through
			// j(string).
			return authorizeUrl;
		}

		public void j(string authorizeUrl){
			if (authorizeUrl == null)
				authorizeUrl = "";
			this.authorizeUrl = authorizeUrl;
		}

		/// <summary>
		/// Gets the OAuth verifier code.
		/// </summary>
		/// <returns>OAuth verifier code.</returns>
		public string K(){
			// K() reads verifier, while K(string) sets requestTokenUrl.
			return verifier;
		}

		/// <summary>
		/// Sets the OAuth verifier code.
		/// </summary>
		/// <param name="verifier">Token verifier code.</param>
		public void p(string verifier){
			if (verifier == null)
				verifier = "";
			this.verifier = verifier;
		}

		public string a(){
			return version;
		}

		public void t(string version){
			if (version == null)
				version = "1.0";
			this.version = version;
		}

		/// <summary>
		/// Gets the oauth consumer key.
		/// </summary>
		/// <returns>Consumer key.</returns>
		public string B(){
			return consumerKey;
		}

		/// <summary>
		/// Sets the oauth consumer key.
		/// </summary>
		/// <param name="consumerKey">Consumer key.</param>
		public void w(string consumerKey){
			if (consumerKey == null)
				consumerKey = "";
			this.consumerKey = consumerKey;
		}

		/// <summary>
		/// Gets the consumer secret.
		/// </summary>
		/// <returns>The consumer secret.</returns>
		public string Q(){
			// Q() reads consumerSecret, but Q(string) writes tokenSecret; consumerSecret is set
			// through h(string).
			return consumerSecret;
		}

		public void h(string consumerSecret){
			if (consumerSecret == null)
				consumerSecret = "";
			this.consumerSecret = consumerSecret;
		}

		public string F(){
			return signatureMethod;
		}

		/// <summary>
		/// Gets the callback URL.
		/// </summary>
		/// <returns>The callback URL.</returns>
		public string c(){
			return callbackUrl;
		}

		public void R(string callbackUrl){
			if (callbackUrl == null)
				callbackUrl = "";
			this.callbackUrl = callbackUrl;
		}

		/// <summary>
		/// Gets the token to use in your requests.
		/// </summary>
		/// <returns>The token.</returns>
		public string M(){
			// M() reads token, whereas M(EVn) replaces the parameter collection.
			return token;
		}

		public void B(string token){
			if (token == null)
				token = "";
			this.token = token;
		}

		/// <summary>
		/// Gets the token secret.
		/// </summary>
		/// <returns>The token secret.</returns>
		public string d(){
			return tokenSecret;
		}

		public void Q(string tokenSecret){
			if (tokenSecret == null)
				tokenSecret = "";
			this.tokenSecret = tokenSecret;
		}

		public int O(){
			return requestCount;
		}

		public string g(){
			return nonce;
		}

		public string Z(){
			return postBody;
		}

		public void e(string postBody){
			if (postBody == null)
				postBody = "";
			this.postBody = postBody;
		}

		public EVn jT(){
			// Returns the held collection itself, not a copy, so adding to it changes what this
			// object sends.
			return parameters;
		}

		public void M(EVn parameters){
			if (parameters == null)
				parameters = new EVn ();
			this.parameters = parameters;
		}

		public EVn jj(){
			// The same headers instance, created with the object, is returned on every call.
			return this.headers;
		}

		public string jh(){
			return contentType;
		}

		public void Z(string contentType){
			if (contentType == null)
				contentType = "";
			this.contentType = contentType;
		}

		public bool jp(){
			return appOnlyAuthentication;
		}

		public string jY(){
			return appTokenUrl;
		}

		public string je(){
			return savedAccessToken;
		}

		public string jK(){
			return savedAccessTokenSecret;
		}

		public string jl(){
			return userAgent;
		}

		public string ju(){
			return authorizationHeader;
		}

		public int ja(){
			return maxAge;
		}

		public string jS(){
			return httpSnippet;
		}

		public int jB(){
			return loopCount;
		}

		public string jQ(){
			return this.successResponse;
		}

		public string jF(){
			return authMode;
		}

		public string jc(){
			return authorizeSuccess;
		}

		public void xU(string authorizeSuccess){
			// xU, xK, xj and xp store their argument as given, null included.
			this.authorizeSuccess = authorizeSuccess;
		}

		public string jM(){
			return authorizeFail;
		}

		public void xK(string authorizeFail){
			this.authorizeFail = authorizeFail;
		}

		public string jr(){
			return msg;
		}

		public string jN(){
			return this.httpMethod;
		}

		public void xj(string httpMethod){
			this.httpMethod = httpMethod;
		}

		public void xp(int loopLimit){
			this.loopLimit = loopLimit;
		}

		public string jV(){
			return this.attachment;
		}

		public string jW(){
			return timestamp;
		}

		public bool jd(){
			return dataRead;
		}

		public byte[] jx(){
			return rawData;
		}

		public Enf ji(){
			return info;
		}

		/// <summary>
		/// Defaults for the string settings; the setters replace null with these same empty values.
		/// </summary>
		private string accessTokenUrl = "", requestTokenUrl = "", authorizeUrl = "",
			verifier = "", version = "1.0", consumerKey = "", consumerSecret = "",
			callbackUrl = "", token = "", tokenSecret = "";

		private bool appOnlyAuthentication = false;

		private string appTokenUrl = "", savedAccessToken = "", savedAccessTokenSecret = "",
			userAgent = "";

		private int loopCount = 0;

		private string httpSnippet = "", successResponse = "", authMode = "",
			authorizationHeader = "";

		private int maxAge = 3600, requestCount = 0;

		private string nonce = "", postBody = "";

		private EVn parameters = new EVn(), headers = new EVn();

		private string contentType = "";

		/// <summary>
		/// Default texts returned by jc and jM until xU or xK replaces them.
		/// </summary>
		private string
			authorizeSuccess = "OAuth Get Authorization Successful!", 
			authorizeFail = "OAuth Get Authorization Failed!",
			msg = "";

		private string httpMethod = "";

		private string attachment = "", timestamp = "";

		private int loopLimit = -1;

		private string signatureMethod = "";

		private bool dataRead = false;

		private string realm = "";
	
	}
	
	
}
