/*
 * Holds OAuth connection settings and sends Twitter API requests. OAuthSettings is a property
 * store whose setters mostly turn null into "" (or "1.0" for the version). OAuthClient's
 * constructor fills it from the request inputs for one of two cases: app-only use with version 2.0
 * and the oauth2/token URL, or the OAuth 1.0 URLs with either an xAuth password body or a stored
 * token, secret and verifier. SendRequest then encodes the parameters, places them in the URL or
 * the form body, hands AuthFlow.c's result to the scope, issues the call and returns the body
 * text, logging around each step.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.VisualBasic;
using System.Net;


namespace App.Drivers
{
  /// <summary>
  /// Every field has a default value. Fields with only a getter, such as realm, scope, host and
  /// retries, are never reassigned in this class or its subclass, because they are private.
  /// </summary>
  class OAuthSettings
  {
    private IRequestContext requestContext;

    private string ticket="";
    public String GetTicket() { return ticket;}
    private byte[] body=null;

    // All of the possible Connection Properties
    private string requestTokenUrl = "";
    public string GetRequestTokenUrl() { return requestTokenUrl; }
    /// <summary>
    /// This and most setters turn null into "", so the matching getters never return null.
    /// SetVersion falls back to "1.0" instead.
    /// </summary>
    public void SetRequestTokenUrl(string value) { if (value == null) { value = ""; } requestTokenUrl = value; }
    
    private string accessTokenUrl = "";
    public string GetAccessTokenUrl() { return accessTokenUrl; }
    public void SetAccessTokenUrl(string value) { if (value == null) { value = ""; } accessTokenUrl = value; }
    
    private string authorizeUrl = "";
    public string GetAuthorizeUrl() { return authorizeUrl; }
    public void SetAuthorizeUrl(string value) { if (value == null) { value = ""; } authorizeUrl = value; }
    
    private string callbackUrl = "";
    public string GetCallbackUrl() { return callbackUrl; }
    public void SetCallbackUrl(string value) { if (value == null) { value = ""; } callbackUrl = value; }
    
    private string verifier = "";
    public string GetVerifier() { return verifier; }
    public void SetVerifier(string value) { if (value == null) { value = ""; } verifier = value; }

    private string token = "";
    public string GetToken() { return token; }
    public void SetToken(string value) { if (value == null) { value = ""; } token = value; }

    private string version = "1.0";
    public string GetVersion() { return version; }
    public void SetVersion(string value) { if (value == null) { value = "1.0"; } version = value; }    

    private string consumerKey = "";
    public string GetConsumerKey() { return consumerKey; }
    public void SetConsumerKey(string value) { if (value == null) { value = ""; } consumerKey = value; }    

    private string clientSecret = "";
    public string GetClientSecret() { return clientSecret; }
    public void SetClientSecret(string value) { if (value == null) { value = ""; } clientSecret = value; }

    private string secret = "";
    public string GetSecret() { return secret; }
    public void SetSecret(string value) { if (value == null) { value = ""; } secret = value; }	

    private bool configured = false;    
    public bool IsConfigured() { return configured; }
    
    private string realm = "";
    public string GetRealm() { return realm; }
    
    private string scope = "";
    public string GetScope() { return scope; }

    private string state = "";
    public string GetState() { return state; }

    private string timestamp = "";
    public string GetTimestamp() { return timestamp; }

    private string language = "";
    public string GetLanguage() { return language; }

    private int cacheSeconds = 3600;
    public int GetCacheSeconds() { return cacheSeconds; }

    private int attempts = 0;
    public int GetAttempts() { return attempts; }

    private string identifier = "";
    public string GetIdentifier() { return identifier; }

    private string postBody = "";
    public string GetPostBody() { return postBody; }
    public void SetPostBody(string value) { if (value == null) { value = ""; } postBody = value; }

    private QueryParameters parameters = new QueryParameters();
    public QueryParameters GetParameters() { return parameters; }
    public void SetParameters(QueryParameters value) { if (value == null) { value = new QueryParameters(); } parameters = value; }

    private QueryParameters headers = new QueryParameters();
    public QueryParameters GetHeaders() { return headers; }

    private string contentType = "";
    public string GetContentType() { return contentType; }
    public void SetContentType(string value) { if (value == null) { value = ""; } contentType = value; }

    private string host = "";
    public string GetHost() { return host; }
    
    private int retries = 0;
    public int GetRetries() { return retries; }
    
    private string encoding = "";
    public string GetEncoding() { return encoding; }

    private string locale = "";
    public string GetLocale() { return locale; }

    private string successMessage = "OAuth Get Authorization Successful!";
    public string GetSuccessMessage() { return successMessage; }

    /// <summary>
    /// Unlike most setters, SetSuccessMessage, SetFailureMessage and SetUsername store null as
    /// given.
    /// </summary>
    public void SetSuccessMessage(string value) { successMessage = value; }

    private string failureMessage = "OAuth Get Authorization Failed!";
    public string GetFailureMessage() { return failureMessage; }
    public void SetFailureMessage(string value) { failureMessage = value; }
    
    private string referer = "";
    public string GetReferer() { return referer; }
    
    private string username = "";
    public string GetUsername() { return username; }
    public void SetUsername(string value) { username = value; }
    
    private string password = "";
    public string GetPassword() { return password; }
    
    private string proxy = "";
    public string GetProxy() { return proxy; }
    
    private int expiresIn = -1;
    public void SetExpiresIn(int value) { expiresIn = value; }
    
    private string code = "";
    public string GetCode() { return code; }
    
    private bool debug = false;
    public bool IsDebug() { return debug; }

    public byte [] GetBody () { return body;}

    public IRequestContext GetContext() 
    {
      return requestContext;
    }


  }

  /// <summary>
  /// The context field is assigned only by SendRequest. Inside the constructor, the name context
  /// refers to the parameter.
  /// </summary>
  class OAuthClient : OAuthSettings
  {
    internal IRequestContext context;

    /// <summary>
    /// App-only mode is chosen when bK is false for use_app_only_authentication, ApiHelpers.G reads
    /// that value as true, and bK is false for token. Any other combination configures the OAuth
    /// 1.0 client id, secret, URLs and callback.
    /// </summary>
    internal OAuthClient(IRequestContext context) {

      // Check for APP Authentication
      bool appOnly = false;
      if (!ApiHelpers.bK(context.dH("use_app_only_authentication")))
      {
        appOnly = ApiHelpers.G(context.dH("use_app_only_authentication"),false);
      }

      if (appOnly && !ApiHelpers.bK(context.dH("token")))
      {        
        this.SetVersion("2.0");
        this.SetAccessTokenUrl("https://api.twitter.com/oauth2/token");
        // The token is stored after passing through ApiHelpers.bp. No consumer key or secret is
        // set in this mode.
        this.SetToken(ApiHelpers.bp(context.dH("token")));
      }
      else {

        this.SetConsumerKey(context.dH("oauth_client_id"));
        this.SetClientSecret(context.dH("oauth_client_secret"));
        this.SetAccessTokenUrl("https://api.twitter.com/oauth/access_token");
        this.SetAuthorizeUrl("https://api.twitter.com/oauth/authorize");
        this.SetRequestTokenUrl("https://api.twitter.com/oauth/request_token");
        this.SetCallbackUrl(context.dH("callbackurl"));

        // The ApiHelpers.X result for authmode, with "Web" as its second argument, is upper-cased,
        // so "app", "App" and "APP" all reach the branch below. Any other mode leaves token,
        // secret and verifier at "".
        string authmode = ApiHelpers.X(context.dH("authmode"), "Web").ToUpper();
        if (authmode.Equals("APP"))
        {
          string user = context.dH("user");
          string password = context.dH("password");
          // The xAuth body is built only when bK fails for both user and password; if either
          // passes the check, the token, secret_key and verifier values are stored instead. The
          // body takes the form x_auth_mode=client_auth&x_auth_username=<encoded
          // user>&x_auth_password=<encoded password>.
          if (!(ApiHelpers.bK(user) || ApiHelpers.bK(password)))
          {
            string parms = "x_auth_mode=client_auth&x_auth_username=";
            parms += TwitterConnectorBase.PercentEncode(user);
            parms += "&x_auth_password=";
            parms += TwitterConnectorBase.PercentEncode(password);
            this.SetPostBody(parms);
          }
          else
          {
            this.SetToken(context.dH("token"));
            this.SetSecret(context.dH("secret_key"));
            this.SetVerifier(context.dH("verifier"));
          }

        }
      }
    }

    /// <summary>
    /// Saves requestContext in the context field, then builds parms from data, attaches them by
    /// method, passes AuthFlow.c's result to context.t, and issues the call. For a method other
    /// than GET or POST, no parameters are attached and neither X nor i is called, but the AuthFlow
    /// step and the response check still run.
    /// </summary>
    public string SendRequest(RequestScope context,string method,string url,QueryParameters data,IRequestContext requestContext)
    {

      this.context = requestContext;
      string parms = "";
      // Only values are percent-encoded; keys go in raw. A null data or data.O() of 0 leaves parms
      // as "". Example: entries count=200 and cursor=-1 leave "count=200&cursor=-1&" in the
      // builder, in enumeration order, before StringHelper.n is given the span 0 to builder.h()-1.
      if (data != null && data.O() > 0)
      {
        DescriptionBuilder builder = new DescriptionBuilder();
                IDictionaryEnumerator entries=data.GetEnumerator();
                try {
                while (entries.MoveNext()) {
                  DictionaryEntry entry=(DictionaryEntry) entries.Current;
          builder.qd(entry.Key + "=");
          builder.qd(TwitterConnectorBase.PercentEncode(entry.Value.ToString()));
          builder.qd("&");
        }
                } finally {
                  // Disposes the enumerator when it implements IDisposable, even if encoding a
                  // value throws, in the same way foreach would.
                  IDisposable disposable=entries as IDisposable;
                  if (disposable!=null) {
                    disposable.Dispose();
                  }
                }
                parms = StringHelper.n(builder,0,(builder.h()-1));
      }

      // Upper-casing lets callers pass "get" or "post".
      method = method.ToUpper();
      string response = "";
      if (method.Equals("GET"))
      {
        url += (parms.Length > 0 ? "?" + parms : "");
      }
      else if (method.Equals("POST"))
      {
        // For POST, the same parms string goes to the scope and into this object's post body and
        // content type before AuthFlow.c is called with this.
        context.K(parms);
        context.l("application/x-www-form-urlencoded");
        SetPostBody(parms);
        this.SetContentType("application/x-www-form-urlencoded");
      }
      // For GET, the url passed here already includes the query string.
      context.t(AuthFlow.c(this, method, url));

      if (method.Equals("GET"))
      {
        this.LogLine(requestContext,"Retreiving data from url:  " + url,requestContext.dH("logfile"));
        context.X(url);
      }
      else if (method.Equals("POST"))
      {
        this.LogLine(requestContext,"Posting to url: " + url,requestContext.dH("logfile"));
        this.WriteLog(requestContext,"Post Data",parms,requestContext.dH("logfile"));
        context.i(url);
      }

      // The body is read only when the text from context.K() contains "200" anywhere. Otherwise,
      // or if reading throws (the stack trace goes to the console), "" is logged and returned.
      if (context.K().IndexOf("200") >= 0){
        try {
          response = context.Q();
        }
        catch (Exception ex) {
          System.Console.Write(ex.StackTrace);
        }
      }
      this.WriteLog(requestContext,"Response:",response,requestContext.dH("logfile"));
      string result=response;
      return result;
    }

    /// <summary>
    /// Nothing happens while bK holds for file. Otherwise msg goes through LogLine, and data,
    /// followed by "\r\n", is passed with 2 to Logger.Q(file).K only when bK is false for data.
    /// </summary>
    public void WriteLog (IRequestContext context,string msg,string data,string file)
    {
      if (!ApiHelpers.bK(file))
      {        
        this.LogLine(context,msg,file);
        if (!ApiHelpers.bK(data))
        {
          Logger.Q(file).K(2,data + "\r\n");
        }
      }
    }

    /// <summary>
    /// Guarded by the same bK check on file as WriteLog. msg is written with a leading "\r\n", and
    /// 2 is always passed to K.
    /// </summary>
    public void LogLine(IRequestContext context,string msg,string file)
    {
     if (!ApiHelpers.bK(file))
      {
        string verbosity = context.dH("verbosity");
        if (ApiHelpers.bK(verbosity))
        {
          verbosity = "2";
        }
        Logger.Q(file).K(2,"\r\n" + msg);
      }
    }
  }
}
