/*
 * Signs a user in to Okta and returns the SAML response that the app embed link hands back, for
 * use as an SSO provider. The constructor reads the login URL, credentials, API token and MFA
 * options from the connection settings, and it fails fast when a required value is empty.
 * GetSamlResponse first checks a per-connection cache. It then posts the credentials to the authn
 * endpoint. A direct session token is used at once, while a state token leads to factor selection
 * and a verify call. The session token is then appended to the embed link, and the SAML value is
 * scraped from the HTML that comes back. A single HttpRequest2 from CreateRequest serves every
 * call in one login, so its error paths and sensitive-name masking apply throughout.
 */
using System;
namespace DataProvider{
  internal class OktaAuthenticator : ISsoProvider {
    private readonly string host;
    private readonly string apiToken;
    private readonly string loginUrl;
    private readonly string password;
    private readonly string user;
    private readonly IPropertyStore properties;
    private DateTimeParser expiresAt;
    private readonly string mfaType;
    private readonly string mfaPassCode;
    private readonly bool rememberDevice;
    /// <summary>
    /// Resolves the login URL from OktaAppEmbedLink, AppEmbedLink or IdpUrl, falling back to the
    /// SSOLoginUrl option, and then delegates to the main constructor.
    /// </summary>
    public OktaAuthenticator(IPropertyStore properties) : this(new ConnectionSettings2(properties).GetLoginUrl(SsoScheme.Okta), properties) {
    }
    public OktaAuthenticator(string loginUrl, IPropertyStore properties) {
      this.properties=properties;
      ConnectionSettings2 settings=new ConnectionSettings2(properties);
      this.loginUrl=loginUrl;
      // An empty URL is rejected before parsing, so the error names the missing setting instead of
      // reporting a parse failure.
      if(StringUtil.IsNullOrEmpty(this.loginUrl)){
        throw new DetailedException("OKTA","The SSO Login URL must be specified when using OKTA.");
      }
      try {
        // Only the authority part of the embed link is kept, and Authenticate uses it as the base
        // of the authn API URL. Any parse failure is rewrapped as a ParseException that carries
        // the original message.
        host=new UrlParts(this.loginUrl).GetAuthority();
      }catch(Exception ex){
        throw new ParseException(StringUtil.GetExceptionMessage(ex));
      }
      // GetFirstValue reads only SSOProperties, not plain connection options, and the first
      // non-empty name wins. When both names are empty, SendRequest sends no SSWS header.
      apiToken=settings.GetFirstValue(new string[]{"OktaApiToken","APIToken"});
      user=settings.GetUserName();
      password=settings.GetPassword();
      if(StringUtil.IsNullOrEmpty(user)){
        throw ErrorMessages.CreateError("OKTA","User is required when using OKTA authentication scheme!",new object[0]);
      }
      if(StringUtil.IsNullOrEmpty(password)){
        throw ErrorMessages.CreateError("OKTA","Password is required when using OKTA authentication scheme!",new object[0]);
      }
      // FindFactor maps this value to an Okta factor type and provider. It defaults to OktaVerify
      // when unset.
      mfaType=settings.GetValueOrDefault("MFAType","OktaVerify");
      // When unset, the pass code defaults to empty and rememberDevice defaults to true, as
      // ConnectionSettings2 implements.
      this.mfaPassCode=settings.GetMfaPassCode();
      this.rememberDevice=settings.GetMfaRememberDevice();
    }
    public string GetSamlResponse(RequestContext context) {
      ConnectionContext connection=(ConnectionContext)properties.GetConnection();
      ICacheEntry cache=connection.GetRowCache2();
      // A non-empty cached response means this connection already finished an MFA login, so the
      // whole HTTP flow is skipped.
      if(!StringUtil.IsNullOrEmpty((string)GetCachedValue(cache,"OKTA_SAML_RESPONSE"))){
        return (string)GetCachedValue(cache,"OKTA_SAML_RESPONSE");
      }
      HttpRequest2 request=CreateRequest();
      OktaAuthState state=this.Authenticate(request);
      bool usedMfa=false;
      string sessionToken;
      // A null session token means authn answered with a state token and factor list, so
      // VerifyFactor must trade the state token for a session token.
      if(state.SessionToken==null){
        sessionToken=VerifyFactor(request,state);
        usedMfa=true;
      } else {
        sessionToken=state.SessionToken;
      }
      // The value is scraped from an HTML attribute, so character entities inside it are decoded
      // before the SAML is returned.
      string samlResponse=StringUtil.HtmlDecode(GetSamlFromSession(request,sessionToken,loginUrl));
      // Only MFA logins are cached, so a password-only login is repeated on every call. An MFA
      // login is reused for as long as the connection's row cache keeps the entry, and no expiry
      // is checked here.
      if(usedMfa){
        SetCachedValue(cache,"OKTA_SAML_RESPONSE",samlResponse);
      }
      return samlResponse;
    }
    /// <summary>
    /// Returns null both for a missing key and for an entry whose value was cleared.
    /// </summary>
    private static object GetCachedValue(ICacheEntry cache,string key) {
      ContextItem item=(ContextItem)cache.Fetch(key);
      if(item==null){
        return null;
      }
      return item.Value;
    }
    /// <summary>
    /// Reuses an existing ContextItem when there is one, so the stored object is updated in place.
    /// Store is called in either case.
    /// </summary>
    private static void SetCachedValue(ICacheEntry cache,string key,object value) {
      ContextItem item=(ContextItem)cache.Fetch(key);
      if(item==null){
        item=new ContextItem();
      }
      item.Value=value;
      cache.Store(key,item);
    }
    /// <summary>
    /// Posts the credentials and decides the outcome by whether the sessionToken read succeeds. If
    /// reading it throws, the response is treated as an MFA transaction, and the state token,
    /// factors and policies are read instead.
    /// </summary>
    private OktaAuthState Authenticate(HttpRequest2 request) {
      string response=SendRequest("https://"+host+"/api/v1/authn",BuildAuthenticationBody(),"POST",request);
      JsonDocument json=new JsonDocument();
      json.SetBuildDom(true);
      json.SetInput(response);
      json.Parse();
      try {
        json.SetXPath("/json/sessionToken");
        string sessionToken=StringUtil.DecodeJsonString(json.GetText(),true);
        json.SetXPath("/json/expiresAt");
        // expiresAt is parsed only when the field holds a non-empty value.
        if(!StringUtil.IsNullOrEmpty(StringUtil.DecodeJsonString(json.GetText(),true))){
          expiresAt=DateTimeParser.Parse(StringUtil.DecodeJsonString(json.GetText(),true));
        }
        return new OktaAuthState(null,sessionToken);
      }catch(Exception) {
        json.SetXPath("/json/stateToken");
        string stateToken=StringUtil.DecodeJsonString(json.GetText(),true);
        OktaAuthState state=new OktaAuthState(stateToken,null);
        ReadFactors(state,json);
        ReadPolicies(state,json);
        return state;
      }
    }
    private string BuildAuthenticationBody() {
      JsonBody body=new JsonBody();
      body.SetPretty(false);
      body.Put("/json/username",user,JsonFieldNames<JsonNode>.StringValue);
      body.Put("/json/password",password,JsonFieldNames<JsonNode>.StringValue);
      // These two options are written raw, so they serialize as JSON booleans rather than as
      // quoted strings.
      body.Put("/json/options/multiOptionalFactorEnroll","true",JsonFieldNames<JsonNode>.RawValue);
      body.Put("/json/options/warnBeforePasswordExpired","true",JsonFieldNames<JsonNode>.RawValue);
      if(this.rememberDevice){
        body.Put("/json/context/deviceToken",this.GetDeviceToken(),JsonFieldNames<JsonNode>.StringValue);
      }
      return body.ToString();
    }
    /// <summary>
    /// A failed machine-id lookup is ignored, and the token is then computed from the initial
    /// literal. When HTTPTestFile is set, the literal is returned without computing a token, which
    /// keeps replayed request bodies identical.
    /// </summary>
    private string GetDeviceToken() {
      string machineId="00000000";
      if(!StringUtil.IsNullOrEmpty(properties.GetOption("HTTPTestFile"))){
        return machineId;
      }
      try {
        machineId=NodeIdentity.GetMachineId();
      }catch(Exception){
      }
      return NodeIdentity.ComputeToken(machineId);
    }
    private void ReadFactors(OktaAuthState state,JsonDocument json) {
      json.SetXPath("/json/_embedded/factors");
      int count=json.GetChildCount();
      // No enrolled factor means there is no verify link to call, so the MFA flow stops here.
      if(count==0){
        throw new DetailedException("[OKTA MFA Login]","No factor is enrolled in OKTA.");
      }
      // The JSON path indices are 1-based, so a count of 3 reads factors [1], [2] and [3].
      for(int index=1;index<count+1;index++){
        json.SetXPath("/json/_embedded/factors/["+index+"]/provider");
        string provider=StringUtil.DecodeJsonString(json.GetText(),true);
        json.SetXPath("/json/_embedded/factors/["+index+"]/factorType");
        string factorType=StringUtil.DecodeJsonString(json.GetText(),true);
        json.SetXPath("/json/_embedded/factors/["+index+"]/_links/verify/href");
        string verifyLink=StringUtil.DecodeJsonString(json.GetText(),true);
        state.Factors.Add(new OktaFactor(provider,factorType,verifyLink));
      }
    }
    private void ReadPolicies(OktaAuthState state,JsonDocument json) {
      // A response without a policy block leaves Policies empty, and ApplyRememberDevice then
      // treats allowRememberDevice as false.
      if(json.HasXPath("/json/_embedded/policy")){
        json.SetXPath("/json/_embedded/policy");
        int count=json.GetChildCount();
        for(int index=1;index<count+1;index++){
          json.SetXPath("/json/_embedded/policy/["+index+"]/");
          string name=json.GetElementName();
          string value=StringUtil.DecodeJsonString(json.GetText(),true);
          state.Policies.Put(name,value);
        }
      }
    }
    private string VerifyFactor(HttpRequest2 request,OktaAuthState state) {
      string sessionToken=null;
      OktaFactor factor=FindFactor(state);
      if(factor==null){
        throw new DetailedException("[OKTA MFA Login]","Unable to find the specified MFAType:"+mfaType);
      }
      string response="";
      // This must run before the verify link is used, because it rewrites factor.VerifyLink in
      // place.
      ApplyRememberDevice(factor,state);
      try {
        response=SendRequest(factor.VerifyLink,BuildVerifyBody(state,this.mfaPassCode),"POST",request);
      }catch(DetailedException ex){
        // Only a failure whose message contains this code is retried, with an empty pass code.
        // Every other DetailedException is rethrown unchanged.
        if(!ex.GetMessage().Contains("E0000068")){
          throw;
        }
        response=SendRequest(factor.VerifyLink,BuildVerifyBody(state,""),"POST",request);
      }
      JsonDocument json=new JsonDocument();
      try {
        json.SetBuildDom(true);
        json.SetInput(response);
        json.Parse();
        if(json.TrySetXPath("/json/status")){
          string status=StringUtil.DecodeJsonString(json.GetText(),true);
          // An MFA_CHALLENGE status means no session token was issued. The thrown error asks the
          // user to reconnect with MFAPassCode set.
          if(StringUtil.EqualsIgnoreCase(status,"MFA_CHALLENGE")){
            throw ErrorMessages.CreateError("[OKTA MFA Login]","MFA challenge initiated. We could not retrieve an access token, but we have executed a request for your MFA code. Please check your MFA device, extract the pass code and re-initiate the connection with pass code provided via MFAPassCode connection property.",new object[0]);
          }
          if(json.TrySetXPath("/json/sessionToken")){
            sessionToken=StringUtil.DecodeJsonString(json.GetText(),true);
          }
        }
        // A missing status, a missing sessionToken or an empty one all end in this error.
        if(StringUtil.IsNullOrEmpty(sessionToken)){
          throw new DetailedException("[OKTA MFA Login]","Unable to initiate MFA challenge.");
        }
      } finally {
        json.Dispose();
      }
      return sessionToken;
    }
    private string BuildVerifyBody(OktaAuthState state,string passCode) {
      JsonBody body=new JsonBody();
      body.SetPretty(false);
      body.Put("/json/stateToken",state.StateToken,JsonFieldNames<JsonNode>.StringValue);
      body.Put("/json/passCode",passCode,JsonFieldNames<JsonNode>.StringValue);
      return body.ToString();
    }
    private void ApplyRememberDevice(OktaFactor factor,OktaAuthState state) {
      // The remember-device option is applied only when both the setting and Okta's policy allow
      // it. For example, .../verify becomes .../verify?rememberDevice=true, and .../verify?a=1
      // becomes .../verify?a=1&rememberDevice=true.
      bool allowRememberDevice=StringUtil.ParseBool(state.Policies.Get("allowRememberDevice"),false);
      if(this.rememberDevice&&allowRememberDevice){
        factor.VerifyLink=factor.VerifyLink+(StringUtil.ContainsText(factor.VerifyLink,"?",true)?"&":"?")+"rememberDevice=true";
      }
    }
    private string GetSamlFromSession(HttpRequest2 request,string sessionToken,string embedLink) {
      string format="{0}?sessionToken={1}";
      // For example, embed link L and token T give the URL "L?sessionToken=T". The GET response
      // HTML is then searched for the SAMLResponse field.
      string url=StringUtil.Format(format,new string[]{embedLink,sessionToken});
      return SchemeFactory.ExtractSamlResponse(SendRequest(url,null,"GET",request));
    }
    private string SendRequest(string url,string body,string method,HttpRequest2 request) {
      request.SetUrl(url);
      // The auth scheme is set to None on every call. The API token, when configured, travels in
      // an SSWS Authorization header instead.
      request.SetAuthScheme("None");
      if(!StringUtil.IsNullOrEmpty(apiToken)){
        request.SetAuthorization("SSWS "+apiToken);
      }
      HttpRequest http=new HttpRequest(request,true);
      // The JSON content type is set only for calls that have a body. A bodiless GET leaves the
      // content type as earlier calls on the shared request set it.
      if(!StringUtil.IsNullOrEmpty(body)){
        http.SetBody(body);
        request.SetContentType("application/json");
      }
      try {
        return new ReplayListener().Send(http,method);
      } finally {
        // Errors from Reset are swallowed, so they cannot replace the response or the send's own
        // exception.
        try {
          http.Reset();
        }catch(Exception) {
        }
      }
    }
    /// <summary>
    /// Each supported MFAType maps to one factorType and provider pair. The first factor in
    /// response order that matches both, ignoring case, is returned. An unrecognized MFAType leaves
    /// both strings empty, so usually nothing matches and VerifyFactor throws.
    /// </summary>
    private OktaFactor FindFactor(OktaAuthState state) {
      string factorType="";
      string provider="";
      if(StringUtil.EqualsIgnoreCase(mfaType,"OktaVerify")){
        factorType="token:software:totp";
        provider="OKTA";
      }else if(StringUtil.EqualsIgnoreCase(mfaType,"GoogleAuthenticator")){
        factorType="token:software:totp";
        provider="GOOGLE";
      }else if(StringUtil.EqualsIgnoreCase(mfaType,"Email")){
        factorType="email";
        provider="OKTA";
      }else if(StringUtil.EqualsIgnoreCase(mfaType,"SMS")){
        factorType="sms";
        provider="OKTA";
      }
      for(int index=0;index<state.Factors.Length();index++){
        OktaFactor factor=state.Factors.GetAt(index);
        if(StringUtil.EqualsIgnoreCase(factorType,factor.FactorType)&&StringUtil.EqualsIgnoreCase(factor.Provider,provider)){
          return factor;
        }
      }
      return null;
    }
    private HttpRequest2 CreateRequest() {
      HttpRequest2 request=ConnectionHelper.CreateHttpSettings((ConnectionContext)properties.GetConnection());
      ConnectionProperties<string,string[]> errorPaths=new ConnectionProperties<string,string[]>();
      // Okta error bodies carry errorSummary and errorCode, and these paths let the request layer
      // pull a message and code out of a failed call.
      errorPaths.Put("errormessagepath",new string[]{"/json/errorSummary"});
      errorPaths.Put("errorcodepath",new string[]{"/json/errorCode"});
      request.ApplyRetrySettingsFromMap(errorPaths);
      // The same names are masked both in logged responses and in URL parameters, which covers the
      // sessionToken that GetSamlFromSession puts in a query string.
      string[] sensitive=new string[]{"sessionToken","JSESSIONID","stateToken","X-UserToken","deviceToken"};
      StringUtil.AddRange<string>(request.GetSensitiveResponseAttributes(),sensitive);
      StringUtil.AddRange<string>(request.GetSensitiveUrlParams(),sensitive);
      request.SetEncodeSensitivePostData(true);
      request.SetEncodeSensitiveAttributes(true);
      return request;
    }
    /// <summary>
    /// Holds either a session token alone (no MFA) or a state token together with the factors and
    /// policies read from an MFA transaction response.
    /// </summary>
    internal sealed class OktaAuthState {
      public readonly string SessionToken;
      public readonly string StateToken;
      public RecordList2<OktaFactor> Factors;
      public ConnectionProperties<string,string> Policies;
      public OktaAuthState(string stateToken,string sessionToken) {
        StateToken=stateToken;
        SessionToken=sessionToken;
        Factors=new RecordList2<OktaFactor>();
        Policies=new ConnectionProperties<string,string>();
      }
    }
    internal sealed class OktaFactor {
      public readonly string Provider;
      public readonly string FactorType;
      /// <summary>
      /// Left mutable so that ApplyRememberDevice can append its query parameter.
      /// </summary>
      public string VerifyLink;
      public OktaFactor(string provider,string factorType,string verifyLink) {
        Provider=provider;
        FactorType=factorType;
        VerifyLink=verifyLink;
      }
    }
    /// <summary>
    /// Cache entry wrapper. ClearValue sets Value to null, which GetSamlResponse then treats the
    /// same as a missing entry.
    /// </summary>
    private sealed class ContextItem : IResettable {
      public object Value;
      public void ClearValue() {
        Value=null;
      }
      public ContextItem() {
      }
    }
  }
}
