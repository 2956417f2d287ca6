/*
 * Keeps one connection's OAuth credentials, endpoint details and request options as private
 * fields, each read through its own getter and, for some, changed through a setter. Most string
 * setters turn null into an empty string, and SetParameters turns null into a fresh empty set, so
 * those values are never null once set. Fields keep the initial values given here until a setter
 * replaces them. No method combines fields; every accessor reads or writes a single field, and no
 * call order is needed.
 */
using System;

namespace TwitterConnector
{
    class OAuthSettings
    {
        #region fields
        /// <summary>
        /// Every string field with an initializer starts as an empty string, so its getter returns
        /// empty rather than null on a new instance.
        /// </summary>
        private string cursor = "";
        private string accessToken = "";
        private string accessSecret = "";
        private string consumerKey = "";
        /// <summary>
        /// Starts as 1.0, and SetApiVersion puts 1.0 back when handed null, so this field is never
        /// null.
        /// </summary>
        private string apiVersion = "1.0";
        private string callbackUrl = "";
        private string verifier = "";
        private string clientName = "";
        private string tokenUrl = "";
        private string authorizeUrl = "";
        private string userName = "";

        private string password = "";
        private string screenName = "";
        /// <summary>
        /// False until changed; IsSecure returns it as is.
        /// </summary>
        private bool secure = false;
        private string endpoint = "";

        private string method = "";
        private string domain = "";
        private string path = "";

        /// <summary>
        /// Starts at zero and is read by GetRedirectCount.
        /// </summary>
        private int redirectCount = 0;
        private string locale = "";
        private string contentType = "";

        private string userAgent = "";
        private string proxy = "";
        /// <summary>
        /// 3600 seconds is 60 × 60, one hour, which GetTimeoutSeconds returns on a new instance.
        /// </summary>
        private int timeoutSeconds = 3600;

        /// <summary>
        /// Has no initializer, so GetRequest returns null while nothing has been stored.
        /// </summary>
        private OperationContext request;

        /// <summary>
        /// Starts at zero; GetRetryCount returns it without change.
        /// </summary>
        private int retryCount = 0;
        private string authHeader = "";
        private string requestBody = "";

        /// <summary>
        /// Each of these six sets is made new for every instance, so two OAuthSettings objects
        /// never start out sharing one.
        /// </summary>
        private ConnectionPropertySet parameters = new ConnectionPropertySet();
        private ConnectionPropertySet headers = new ConnectionPropertySet();
        private ConnectionPropertySet queryParams = new ConnectionPropertySet();
        private ConnectionPropertySet files = new ConnectionPropertySet();
        private ConnectionPropertySet cookies = new ConnectionPropertySet();
        private ConnectionPropertySet formParams = new ConnectionPropertySet();
        private string appName = "";

        /// <summary>
        /// Default text for the success and failure messages; their setters store whatever they
        /// get, null included.
        /// </summary>
        private string successMessage = "OAuth Authorization Successful!";
        private string failureMessage = "OAuth Authorization Failed!";

        private string callbackPath = "";
        private string state = "";

        private string nonce = "";
        private string timestamp = "";

        /// <summary>
        /// Starts at -1; SetMaxRetries stores any int as given, negatives included.
        /// </summary>
        private int maxRetries = -1;

        private string requestToken = "";
        private bool debug = false;

        private string responseText = "";

        private string responseBody = "";
        /// <summary>
        /// Starts at 120 and is returned by GetBufferSize.
        /// </summary>
        private int bufferSize = 120;

        private string signature = "";
        private string signatureMethod = "";
        private string realm = "";
        private string scope = "";
        private string certificate = "";
        private string identity = "";
        private string customHeader = "";
        private string passPhrase = "";
        private string keyFile = "";
        private string targetUrl = "";
        private string callbackHandler = "";
        private string refreshToken = "";
        private string userId = "";
        private string errorText = "";
        /// <summary>
        /// False on a new instance, and IsAuthenticated reports it directly.
        /// </summary>
        private bool authenticated = false;

        /// <summary>
        /// These five fields have no initializer, so they start as null rather than empty, and
        /// callers of their getters must handle null.
        /// </summary>
        private byte[] rawBody;
        private string firstName;
        private string lastName;
        private string email;
        private string phone;

        #endregion fields

        /// <summary>
        /// Returns responseText, an empty string on a new instance.
        /// </summary>
        public string GetResponseText()
        {
            string result = responseText;
            return result;
        }

        public string GetCursor()
        {
            String result = cursor;
            return result;
        }

        /// <summary>
        /// A null cursor is stored as an empty string, so GetCursor never returns null and callers
        /// can't tell null from empty afterward.
        /// </summary>
        public void SetCursor(string cursor)
        {
            if (cursor == null) cursor = "";
            this.cursor = cursor;
        }

        public string GetAccessToken()
        {
            String result = accessToken;
            return result;
        }

        /// <summary>
        /// Same null-to-empty rule as the other string setters: passing null clears the token to an
        /// empty string.
        /// </summary>
        public void SetAccessToken(string accessToken)
        {
            if (accessToken == null) accessToken = "";
            this.accessToken = accessToken;
        }

        public string GetAccessSecret()
        {
            String result = accessSecret;
            return result;
        }

        public void SetAccessSecret(string accessSecret)
        {
            if (accessSecret == null) accessSecret = "";
            this.accessSecret = accessSecret;
        }

        public string GetConsumerKey()
        {
            String result = consumerKey;
            return result;
        }

        public void SetConsumerKey(string consumerKey)
        {
            if (consumerKey == null) consumerKey = "";
            this.consumerKey = consumerKey;
        }

        public string GetRequestTokenUrl()
        {
            String result = apiVersion;
            return result;
        }

        /// <summary>
        /// Null falls back to 1.0, the field's initial value, instead of to an empty string as in
        /// the other setters.
        /// </summary>
        public void SetApiVersion(string apiVersion)
        {
            if (apiVersion == null) apiVersion = "1.0";
            this.apiVersion = apiVersion;
        }

        public string GetCallbackUrl()
        {
            String result = callbackUrl;
            return result;
        }

        public string GetVerifier()
        {
            String result = verifier;
            return result;
        }

        public string GetClientName()
        {
            String result = clientName;
            return result;
        }

        public string GetTokenUrl()
        {
            String result = tokenUrl;
            return result;
        }

        public void SetTokenUrl(string tokenUrl)
        {
            if (tokenUrl == null) tokenUrl = "";
            this.tokenUrl = tokenUrl;
        }

        public string GetAuthorizeUrl()
        {
            String result = authorizeUrl;
            return result;
        }

        /// <summary>
        /// Null becomes empty here too, so GetAuthorizeUrl always yields a string.
        /// </summary>
        public void SetAuthorizeUrl(string authorizeUrl)
        {
            if (authorizeUrl == null) authorizeUrl = "";
            this.authorizeUrl = authorizeUrl;
        }

        public string GetRequestToken()
        {
            String result = requestToken;
            return result;
        }

        public string GetUserName()
        {
            String result = userName;
            return result;
        }

        /// <summary>
        /// The username and password setters both map null to empty, which keeps the pair free of
        /// null.
        /// </summary>
        public void SetUserName(string userName)
        {
            if (userName == null) userName = "";
            this.userName = userName;
        }

        public string GetPassword()
        {
            String result = password;
            return result;
        }

        /// <summary>
        /// A null password is stored as empty, so an unset password and an empty one look the same
        /// to GetPassword.
        /// </summary>
        public void SetPassword(string password)
        {
            if (password == null) password = "";
            this.password = password;
        }

        public string GetScreenName()
        {
            String result = screenName;
            return result;
        }

        public void SetScreenName(string screenName)
        {
            if (screenName == null) screenName = "";
            this.screenName = screenName;
        }

        public int GetRetryCount()
        {
            int result = retryCount;
            return result;
        }

        public string GetAuthHeader()
        {
            string result = authHeader;
            return result;
        }

        /// <summary>
        /// Null becomes empty, so GetAuthHeader returns an empty string rather than null when no
        /// header was set.
        /// </summary>
        public void SetAuthHeader(string authHeader)
        {
            if (authHeader == null) authHeader = "";
            this.authHeader = authHeader;
        }

        public string GetRequestBody()
        {
            string result = requestBody;
            return result;
        }

        /// <summary>
        /// The request body follows the same rule: null is kept as an empty string.
        /// </summary>
        public void SetRequestBody(string requestBody)
        {
            if (requestBody == null) requestBody = "";
            this.requestBody = requestBody;
        }

        /// <summary>
        /// Writes responseBody only; it has no effect on GetResponseText, which reads responseText.
        /// </summary>
        public void SetResponseBody(string responseBody)
        {
            if (responseBody == null) responseBody = "";
            this.responseBody = responseBody;
        }

        /// <summary>
        /// Hands back the stored set itself with no copy made here, so entries the caller adds
        /// become part of these settings.
        /// </summary>
        public ConnectionPropertySet GetParameters()
        {
            ConnectionPropertySet result = parameters;
            return result;
        }

        /// <summary>
        /// Swaps in a different set; null is replaced by a new empty set, so GetParameters never
        /// returns null. A set fetched earlier stays with the caller and is no longer the one
        /// stored.
        /// </summary>
        public void SetParameters(ConnectionPropertySet parameters)
        {
            if (parameters == null) parameters = new ConnectionPropertySet();
            this.parameters = parameters;
        }

        /// <summary>
        /// The header, query, file, cookie and form sets have no setter in this class, so each
        /// getter always returns the set made when the instance was built.
        /// </summary>
        public ConnectionPropertySet GetHeaders()
        {
            ConnectionPropertySet result = headers;
            return result;
        }

        public ConnectionPropertySet GetQueryParams()
        {
            ConnectionPropertySet result = queryParams;
            return result;
        }

        public bool IsAuthenticated()
        {
            bool result = this.authenticated;
            return result;
        }

        public ConnectionPropertySet GetFormParams()
        {
            ConnectionPropertySet result = formParams;
            return result;
        }

        public string GetAppName()
        {
            String result = appName;
            return result;
        }

        public void SetAppName(string appName)
        {
            if (appName == null) appName = "";
            this.appName = appName;
        }

        public bool IsSecure()
        {
            bool result = this.secure;
            return result;
        }

        public string GetEndpoint()
        {
            String result = endpoint;
            return result;
        }

        public string GetMethod()
        {
            string result = method;
            return result;
        }

        public ConnectionPropertySet GetFiles()
        {
            ConnectionPropertySet result = files;
            return result;
        }

        public ConnectionPropertySet GetCookies()
        {
            ConnectionPropertySet result = cookies;
            return result;
        }

        public string GetDomain()
        {
            String result = domain;
            return result;
        }

        public string GetPath()
        {
            string result = path;
            return result;
        }

        public string GetProxy()
        {
            String result = proxy;
            return result;
        }

        public int GetTimeoutSeconds()
        {
            int result = timeoutSeconds;
            return result;
        }

        public string GetLocale()
        {
            String result = locale;
            return result;
        }

        public int GetRedirectCount()
        {
            int result = redirectCount;
            return result;
        }

        public string GetContentType()
        {
            string result = contentType;
            return result;
        }

        public string GetUserAgent()
        {
            string result = userAgent;
            return result;
        }

        public string GetSuccessMessage()
        {
            String result = successMessage;
            return result;
        }

        /// <summary>
        /// Unlike most setters here, this one keeps null as given, so GetSuccessMessage can return
        /// null after it.
        /// </summary>
        public void SetSuccessMessage(string successMessage)
        {
            this.successMessage = successMessage;
        }

        public string GetFailureMessage()
        {
            String result = failureMessage;
            return result;
        }

        /// <summary>
        /// Stores null unchanged as well, replacing the default failure text.
        /// </summary>
        public void SetFailureMessage(string failureMessage)
        {
            this.failureMessage = failureMessage;
        }

        public string GetCallbackPath()
        {
            string result = callbackPath;
            return result;
        }

        public string GetState()
        {
            String result = state;
            return result;
        }

        /// <summary>
        /// State has no null check either; a null passed here is what GetState later returns.
        /// </summary>
        public void SetState(string state)
        {
            this.state = state;
        }

        /// <summary>
        /// Takes the value exactly as passed, overwriting the initial -1.
        /// </summary>
        public void SetMaxRetries(int maxRetries)
        {
            this.maxRetries = maxRetries;
        }

        public string GetNonce()
        {
            String result = nonce;
            return result;
        }

        public string GetTimestamp()
        {
            string result = timestamp;
            return result;
        }

        public bool IsDebug()
        {
            bool result = debug;
            return result;
        }

        public int GetBufferSize()
        {
            int result = bufferSize;
            return result;
        }

        public string GetSignature()
        {
            string result = signature;
            return result;
        }

        public string GetSignatureMethod()
        {
            string result = signatureMethod;
            return result;
        }

        public string GetRealm()
        {
            string result = realm;
            return result;
        }

        public string GetScope()
        {
            string result = scope;
            return result;
        }

        public string GetCertificate()
        {
            string result = certificate;
            return result;
        }

        public string GetIdentity()
        {
            string result = identity;
            return result;
        }

        public string GetCustomHeader()
        {
            string result = customHeader;
            return result;
        }

        public string GetPassPhrase()
        {
            string result = passPhrase;
            return result;
        }

        public string GetKeyFile()
        {
            string result = keyFile;
            return result;
        }

        public string GetTargetUrl()
        {
            string result = targetUrl;
            return result;
        }

        public string GetCallbackHandler()
        {
            string result = callbackHandler;
            return result;
        }

        public string GetRefreshToken()
        {
            string result = refreshToken;
            return result;
        }

        public string GetUserId()
        {
            string result = userId;
            return result;
        }

        public string GetErrorText()
        {
            string result = errorText;
            return result;
        }

        /// <summary>
        /// Returns the byte array field itself, null on a new instance; changes a caller makes to
        /// the array are made to this stored one.
        /// </summary>
        public byte[] GetRawBody()
        {
            byte[] result = rawBody;
            return result;
        }

        /// <summary>
        /// Null until set, since firstName has no initializer; the same holds for the last name,
        /// email and phone getters below.
        /// </summary>
        public string GetFirstName()
        {
            string result = firstName;
            return result;
        }

        public string GetLastName()
        {
            string result = lastName;
            return result;
        }

        public string GetEmail()
        {
            string result = email;
            return result;
        }

        public string GetPhone()
        {
            string result = phone;
            return result;
        }

        /// <summary>
        /// Returns the stored OperationContext, or null when none has been stored.
        /// </summary>
        public OperationContext GetRequest()
        {
            OperationContext result = request;
            return result;
        }

    }
}
