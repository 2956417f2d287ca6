/*
 * Implements the SAP-specific commands: batch delete, insert, query and update of OData entities,
 * plus getting OAuth tokens and authorization URLs. Each data command initialises its base and
 * passes the target table's qualified name to SapConnectionHelper.ApplyConnectionSettings as the
 * service name. It then sets date, value and duration formats and runs the base operation. The
 * delete, insert and update commands keep a connectPending flag: settings are applied in Execute
 * or Run while it is true, and FinishRequest applies them again with the custom URL parameters and
 * then clears it. The OAuth commands use PrepareConnection, build an OAuthTokenData from props,
 * and return results as request values before closing the request.
 */
using System;

namespace App.ConnectionMetadata
{
  internal class ODataBatchCommand : BatchDeleteOperation, ISapCommand
  {
    /// <summary>
    /// Starts true so the first Execute applies connection settings; FinishRequest clears it once
    /// it has applied them itself.
    /// </summary>
    private bool connectPending = true;

    public void Execute(IRequestContext request)
    {
      SupportsConversions = true;
      base.Initialize(request);
      useEtags = true;
      props.Set("UseEtags", "true");
      if (connectPending)
      {
        base.InitializeOperation(request, StatementType.Delete);
        SapConnectionHelper.ApplyConnectionSettings(request, cmd, requestInfo.GetFullyQualifiedName(), props);
      }
      // Timestamps are written with seven fractional-second digits and no zone designator.
      SetDateTimeFormat("yyyy-MM-dd'T'HH:mm:ss.fffffff");
      SetValueFormat("");
      base.ExecuteOperation(request);
    }

    /// <summary>
    /// Removes the first Content-ID header from the base headers; the loop stops after one removal,
    /// so shifted indexes are never read.
    /// </summary>
    protected internal override HeaderList<HttpHeader> BuildHeaders(int bw, string name, string value) {
      HeaderList<HttpHeader> formValues = base.BuildHeaders(bw, name, value);
      for (int i = 0; i < formValues.Count(); i++) {
        if (TextUtil.EqualsIgnoreCase(formValues.Get(i).GetName(), "Content-ID")) {
          formValues.RemoveAt(i);
          break;
        }
      }
      return formValues;
    }

    protected internal override void FinishRequest() {
      // Runs when either cmd.GetProperty("") or the _sapcookie property is empty. Settings are
      // then applied again together with the custom URL parameters, which Execute never adds.
      if (TextUtil.IsEmpty(cmd.GetProperty("")) || TextUtil.IsEmpty(cmd.GetProperty("_sapcookie"))) {
        base.InitializeOperation(context, StatementType.Delete);
        SapConnectionHelper.ApplyConnectionSettings(context, cmd, requestInfo.GetFullyQualifiedName(), props);
        SapConnectionHelper.ApplyCustomUrlParams(cmd, props);
        // Cleared so a later Execute on this instance skips the setup already done here.
        connectPending = false;
      }
      base.FinishRequest();
    }

    public string GetRequestPath() {
      return "";
    }
  }

  internal class ODataJsonCommand : BatchInsertOperation, ISapCommand
  {
    private bool connectPending = true;

    public void Execute(IRequestContext request)
    {
      SupportsConversions = true;
      base.Initialize(request);
      if (connectPending)
      {
        base.InitializeOperation(request, StatementType.Insert);
        SapConnectionHelper.ApplyConnectionSettings(request, cmd, requestInfo.GetFullyQualifiedName(), props);
      }
      // Durations use the ISO 8601 form, so 1 hour 5 minutes is written PT01H05M00S.
      SetDurationFormat("'PT'HH'H'mm'M'ss'S'");

      // JSON payloads use the ODATA conventions for dates and values; any other format uses the
      // fixed timestamp pattern.
      if (TextUtil.EqualsIgnoreCase(props.Get("format"), "JSON"))
      {
        SetDateTimeFormat("ODATA");
        SetValueFormat("ODATA");
      }
      else
      {
        SetDateTimeFormat("yyyy-MM-dd'T'HH:mm:ss.fffffff");
        SetValueFormat("");
      }
      useTrailingSlash = true;

      base.ExecuteOperation(request);
    }

    /// <summary>
    /// Runs the base setup, then stores an EdmByteTypeMapper under odatabodyformat on the request.
    /// </summary>
    protected internal override void InitializeOperation(IRequestContext request, StatementType type)
    {
      base.InitializeOperation(request, type);

      // A body is emitted when no operation is known yet or the insert statement carries one; a
      // statement without a body turns it off.
      bool emitBody = operation == null || ((InsertStatement)operation).GetBody() != null;
      EdmByteTypeMapper body = new EdmByteTypeMapper(type, emitBody);
      body.SetEnabled(true);
      request.SetObject("odatabodyformat", body);
    }

    protected internal override HeaderList<HttpHeader> BuildHeaders(int bw, string name, string value) {
      HeaderList<HttpHeader> formValues = base.BuildHeaders(bw, name, value);
      for (int i = 0; i < formValues.Count(); i++) {
        if (TextUtil.EqualsIgnoreCase(formValues.Get(i).GetName(), "Content-ID")) {
          formValues.RemoveAt(i);
          break;
        }
      }
      return formValues;
    }

    protected internal override string BuildPayload(String url, EntityType entity, EntityWriter writer) {
      // Inserts call BuildBody with true, while ODataUpdateCommand passes false.
      return BuildBody(url, entity, writer, true);
    }

    protected internal override void FinishRequest()
    {
      if (TextUtil.IsEmpty(cmd.GetProperty("")) || TextUtil.IsEmpty(cmd.GetProperty("_sapcookie")))
      {
        base.InitializeOperation(context, StatementType.Insert);
        SapConnectionHelper.ApplyConnectionSettings(context, cmd, requestInfo.GetFullyQualifiedName(), props);
        SapConnectionHelper.ApplyCustomUrlParams(cmd, props);
        connectPending = false;
      }
      base.FinishRequest();
    }

    public string GetRequestPath() {
      return "";
    }
  }

  /// <summary>
  /// Runs a select for the table named by the query result's schema, table name and alias. Unlike
  /// the other data commands it has no connectPending flag and applies connection settings on every
  /// Run.
  /// </summary>
  internal class ODataQueryCommand : QueryCommandBase, ISapCommand {
    public void Run(IRequestContext request) {
      base.Initialize(request);
      isSelectQuery = true;
      ExecutableQuery query = (ExecutableQuery)request.GetObject("query");
      QueryResult result = query.GetResult();
      // The resolved table's qualified name becomes the service name for URL resolution.
      IMetadataTable table = AuthCommandBase.ResolveTable(cmd, request, props, result.GetTable().GetSchemaName(), result.GetTable().GetTableName(), result.GetAlias(), true);
      SapConnectionHelper.ApplyConnectionSettings(request, cmd, table.GetFullyQualifiedName(), props);
      queryBuilder = new RequiredSelectQueryBuilder();
      SetDurationFormat("");
      queryBuilder.SetColumns("");
      SetDateTimeFormat("yyyy-MM-dd'T'HH:mm:ss.fffffff");
      SetValueFormat("");
      props.Set("selfClosingElementAsNull", "false");
      ExecuteQuery(request);
    }
  }

  internal class ODataUpdateCommand : UpdateCommandBase, ISapCommand {
    private bool connectPending = true;

    public void Run(IRequestContext request)
    {
      SupportsConversions = true;
      base.Initialize(request);
      useEtags = true;
      props.Set("UseEtags", "true");
      if (connectPending)
      {
        // Update prepares through ApplyBodyFormat where delete and insert use InitializeOperation.
        base.ApplyBodyFormat(request, StatementType.Update);
        SapConnectionHelper.ApplyConnectionSettings(request, cmd, requestInfo.GetFullyQualifiedName(), props);
      }

      if (TextUtil.EqualsIgnoreCase(props.Get("format"), "JSON"))
      {
        SetDateTimeFormat("ODATA");
        SetValueFormat("ODATA");
      }
      else
      {
        SetDateTimeFormat("yyyy-MM-dd'T'HH:mm:ss.fffffff");
        SetValueFormat("");
      }

      base.ExecuteOperation(request);
    }

    protected internal override void ApplyBodyFormat(IRequestContext request, StatementType type)
    {
      base.ApplyBodyFormat(request, type);

      // Same rule as inserts: no known statement, or one with a body, means a body is written.
      bool emitBody = operation == null || ((UpdateStatement)operation).GetBody() != null;
      EdmByteTypeMapper body = new EdmByteTypeMapper(type, emitBody);
      body.SetEnabled(true);
      request.SetObject("odatabodyformat", body);
    }

    protected internal override string GetHttpMethod() {
      // New rows are sent with POST and changes to existing rows with PATCH.
      return isInsert ? "POST" : "PATCH";
    }

    protected internal override string GetRequestBody(String url, EntityType entity, EntityWriter writer) {
      return BuildBody(url, entity, writer, false);
    }

    /// <summary>
    /// Drops the first Content-ID header and adds an x-http-method header with MERGE.
    /// </summary>
    protected internal override HeaderList<HttpHeader> AddMergeMethodHeader(int bw, string name, string value) {
      HeaderList<HttpHeader> formValues = base.AddMergeMethodHeader(bw, name, value);
      for (int i = 0; i < formValues.Count(); i++) {
        if (TextUtil.EqualsIgnoreCase(formValues.Get(i).GetName(), "Content-ID")) {
          formValues.RemoveAt(i);
          break;
        }
      }
      formValues.Add(new HttpHeader("x-http-method", "MERGE"));
      return formValues;
    }

    protected internal override void FinishRequest()
    {
      if (TextUtil.IsEmpty(cmd.GetProperty("")) || TextUtil.IsEmpty(cmd.GetProperty("_sapcookie"))) {
        base.ApplyBodyFormat(context, StatementType.Update);
        SapConnectionHelper.ApplyConnectionSettings(context, cmd, requestInfo.GetFullyQualifiedName(), props);
        SapConnectionHelper.ApplyCustomUrlParams(cmd, props);
        connectPending = false;
      }
      base.FinishRequest();
    }

    public string GetDefaultSuffix() {
      return "";
    }
  }

  /// <summary>
  /// Gets an OAuth access token: the sapbtp scheme hands props to a DestinationProvider command,
  /// and any other scheme runs RequestAccessToken.
  /// </summary>
  internal class SapOAuthTokenCommand : AuthCommandBase, ISapCommand
  {
    public void Run(IRequestContext request)
    {
      base.Initialize(request);
      SapConnectionHelper.PrepareConnection(request, cmd, props);
      if (TextUtil.EqualsIgnoreCase(cmd.GetProperty("authScheme"), "sapbtp")) {
        request.ExecuteCommand(new DestinationProvider(), props);
      } else {
        RequestAccessToken(request);
      }
    }

    private void RequestAccessToken(IRequestContext request)
    {
      bool usePKCE = TextUtil.EqualsIgnoreCase(cmd.GetProperty("AuthScheme"), "OAuthPKCE");
      ((RowSource)request.GetRowSource()).SetActive(true);
      // Copies props onto the row source after it has been made active.
      TextUtil.CopyProperties(props, request.GetRowSource(), false);
      AuthHelper.Prepare(props);
      OAuthTokenData oauthClientSapBtp = OAuthTokenData.Create(props);
      // state and scope are added as request parameters only when non-empty.
      oauthClientSapBtp.SetRequestParameters(BuildRequestParameters());
      // The client credentials are sent as an HTTP Basic Authorization header.
      oauthClientSapBtp.SetRequestHeaders(BuildAuthorizationHeaders(props));

      // Without PKCE the notIncludeCredentials option is added; with PKCE the stored verifier and
      // state, when present, are attached instead.
      if (!usePKCE) {
        oauthClientSapBtp.AddOption("notIncludeCredentials");
      } else {
        string codeVerifier = props.Get("pkceverifier");
        if (!TextUtil.IsEmpty(codeVerifier)) {
          oauthClientSapBtp.SetPkceVerifier(codeVerifier);
        }
        string stateGuid = props.Get("state");
        if (!TextUtil.IsEmpty(stateGuid)) {
          oauthClientSapBtp.GetRequestHeaders().Add("state", stateGuid);
        }
      }
      oauthClientSapBtp.SetUsePkce(usePKCE);

      // Three cases: AuthMode APP requires a scope; a missing verifier is an error unless PKCE is
      // used; a present verifier uses RequestToken with 0 instead of 1 as its last argument.
      if (TextUtil.EqualsIgnoreCase("APP", request.GetInput("authmode"))) {
        if (TextUtil.IsEmpty(oauthClientSapBtp.GetScope()))
          throw ErrorFactory.Create("Connection", "Scope must be set as an input or connection property when using OAuth2 authentication.", new object[0]);
        AuthHelper.RequestToken(oauthClientSapBtp, request, true, 1);
      } else if (TextUtil.IsEmpty(oauthClientSapBtp.GetVerifier())) {
        if (!usePKCE) {
          throw ErrorFactory.Create("500", "Verifier is required if AuthMode is set to WEB.", new object[0]);
        }
        AuthHelper.RequestToken(oauthClientSapBtp, request, true, 1);
      } else {
        AuthHelper.RequestToken(oauthClientSapBtp, request, true, 0);
      }
      // StoreTokens closes the request, so it must be the last step.
      StoreTokens(request, oauthClientSapBtp);
    }

    private NameValueStore BuildRequestParameters()
    {
      NameValueStore parameters = new NameValueStore();
      foreach (string key in new string[] { "state", "scope" }) {
        string value = props.Get(key);
        if (!TextUtil.IsEmpty(value)) {
          parameters.Add(key, value);
        }
      }
      return parameters;
    }

    /// <summary>
    /// Joins client_id and client_secret with a colon and Base64-encodes the result, so id and
    /// secret become Basic followed by the Base64 of id:secret.
    /// </summary>
    public static NameValueStore BuildAuthorizationHeaders(IRow props)
    {
      NameValueStore headers = new NameValueStore();
      string clientId = props.Get("client_id");
      string clientSecret = props.Get("client_secret");
      headers.Add("Authorization", "Basic " + TextUtil.Base64Encode(clientId + ":" + clientSecret));
      return headers;
    }

    /// <summary>
    /// Returns the access token, refresh token and expiry, as a string, as output values, then
    /// closes the request.
    /// </summary>
    public static void StoreTokens(IRequestContext request, OAuthTokenData token)
    {
      request.SetValue("OAuthAccessToken", token.GetAccessToken());
      request.SetValue("OAuthRefreshToken", token.GetRefreshToken());
      request.SetValue("ExpiresIn", Convert.ToString(token.GetExpiresIn()));
      request.Close();
    }

    public string GetDefaultSuffix()
    {
      return null;
    }
  }

  /// <summary>
  /// Builds the authorize URL from baseurl and returns it as url. With PKCE the generated verifier
  /// is returned too, because the later token exchange must send the same verifier.
  /// </summary>
  internal class OAuthAuthorizationUrlCommand : AuthCommandBase, ISapCommand
  {
    public void Run(IRequestContext request)
    {
      base.Initialize(request);
      SapConnectionHelper.PrepareConnection(request, cmd, props);
      AuthHelper.Prepare(props);
      bool usePKCE = TextUtil.EqualsIgnoreCase(cmd.GetProperty("AuthScheme"), "OAuthPKCE");
      OAuthTokenData oauthClientSapBtp = OAuthTokenData.Create(props);
      oauthClientSapBtp.SetUsePkce(usePKCE);
      oauthClientSapBtp.SetAuthorizeUrl(TextUtil.Format("{0}/sap/bc/sec/oauth2/authorize", props.Get("baseurl")));

      // scope is required here, although OAuth only copies it into props when it is present.
      string scope = props.Get("scope");
      if (TextUtil.IsEmpty(scope)) {
        throw ErrorFactory.Create("GetOAuthAuthorizationURL", "The input '{0}', is required for {1} procedure.", new String[] { "scope", "GetOAuthAuthorizationURL" });
      }
      oauthClientSapBtp.GetRequestHeaders().Add("scope", scope);

      String url = AuthHelper.GetAuthorizationUrl(oauthClientSapBtp, request, true);

      if (usePKCE) {
        request.SetValue("pkceverifier", oauthClientSapBtp.GetPkceVerifier());
      }
      request.SetValue("url", url);
      request.Close();
    }

    public string GetDefaultSuffix()
    {
      return null;
    }
  }
}
