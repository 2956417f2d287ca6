/*
 * Prepares the request settings and the shared behavior that every command builds on. Configure
 * checks connection properties, works out the instance URL, and resolves an Auto auth scheme. It
 * then fills SSO, OAuth or plain credential entries before adding the table API base and the OAuth
 * endpoints. CommandBase.Initialize calls Configure and reads display and paging options, and
 * Prepare adds statement checks and pagination. BuildSelectJson turns statement values into a JSON
 * body and records column bindings. CommitChanges reports affected rows and, for validated
 * updates, compares each result with those bindings.
 */
using System;
using System.IO;
using System.Security;
using System.Net.Sockets;

using System.Xml.Serialization;

namespace QueryRewriting
{
  class ConnectionAuthenticator : Object
  {
    /// <summary>
    /// StartSsoFlow tries these markers in this order against the fetched page and uses the first
    /// one present. The token starts right after the marker's opening quote.
    /// </summary>
    static string[] TokenMarkers = { "var g_ck = '", "window.g_ck = '" };

    /// <summary>
    /// This must run before a command builds any URL, because BaseUrl and the auth entries are
    /// written here. It throws a 500 error for a bad GetColumnsMetadata value, for a missing or
    /// scheme-prefixed Instance, and for credential rules broken below.
    /// </summary>
    public static void Configure(ImportRequest context, ImportRecord request)
    {
      ConnectionCore connection = (ConnectionCore)context.Wl("connection");

      DbTypeConverter.m(request, connection);

      string authScheme = connection.MM("authscheme");
      // Only OnUse and OnStart pass the check below. OnStart is the fallback given when the
      // property has no value.
      string columnsMetadata = ImportHelpers.Ce(connection.MM("GetColumnsMetadata"), "OnStart");

      if (!ImportHelpers.Cr(columnsMetadata, "OnUse") && !ImportHelpers.Cr(columnsMetadata, "OnStart"))
      {
        throw ServiceNowErrorFactory.Create("500", "'{0}' is not a valid value for '{1}' connection property. Possible values include: {2}.", new object[] { columnsMetadata, "GetColumnsMetadata", "OnUse, OnStart" });
      }

      string url;

      // When the url property is empty, Instance is required and must be a bare name, because an
      // http or https prefix is rejected. The https URL is then built from that name.
      if (ImportHelpers.dG(connection.MM("url")))
      {
        string instance = connection.MM("Instance");

        if (!ImportHelpers.dG(instance))
        {
          if (instance.StartsWith("http://") || instance.StartsWith("https://")) {
            throw ServiceNowErrorFactory.Create("500", "Instance connection string option is of an invalid format. See documentation at: 'Connection String Options -> Instance' for more information", new object[0]);
          }
          url = "https://" + instance + ".service-now.com";
        }
        else
        {
          throw ServiceNowErrorFactory.Create("500", "Parameter {0} is required in the connection string", new object[] { "url" });
        }
      }
      else
      {
        url = connection.MM("url");

        if (!ImportHelpers.bp(url, "http://", true) && !ImportHelpers.bp(url, "https://", true)) {
          url = "https://" + url;
        }
        url = ImportHelpers.SM(url, true);
      }

      request.tY("InstanceUrl", url);

      // Auto picks a scheme in this order. If user and password are both set and the operation is
      // none of the three OAuth token operations, SSOProperties selects the first SSO scheme,
      // SSOLoginUrl the second, and otherwise Basic applies. Failing that, OAuth is chosen when
      // both client id and secret are set, or when a grant type is set on its own. If neither case
      // holds, the scheme stays Auto.
      if (ImportHelpers.Cr(authScheme, "Auto"))
      {
        if (!ImportHelpers.dG(connection.MM("user")) && !ImportHelpers.dG(connection.MM("password")) &&
        !ImportHelpers.bw(new string[] { "GetOAuthAccessToken", "GetOAuthAuthorizationURL", "RefreshOAuthAccessToken" }, context.WG("operationname"), true))
        {

          if (!ImportHelpers.dG(connection.MM("SSOProperties")))
          {

            authScheme = "OneLogin";

          }
          else if (!ImportHelpers.dG(connection.MM("SSOLoginUrl")))
          {
            authScheme = "PingFederate";
          }
          else
          {
            authScheme = "Basic";
          }

        }
        else if (!ImportHelpers.dG(connection.MM("oauthclientid")) && !ImportHelpers.dG(connection.MM("oauthclientsecret")) || !ImportHelpers.dG(connection.MM("oauthgranttype")))
        {
          authScheme = "OAuth";
        }
      }
      request.tY("authscheme", authScheme);

      // SSO is on when the scheme is one of these four names. The usesso property can also switch
      // it on under any other scheme.
      bool useSso = ImportHelpers.bw(new string[] { "OneLogin", "OKTA", "ADFS", "PingFederate" }, authScheme, true);

      if (!useSso)
      {
        useSso = connection.fu("usesso", false);
      }
      // string.Concat turns the flag into the text True or False.
      request.tY("usesso", string.Concat(useSso));
      if (useSso)
      {

        try
        {
          // Every SSOProperties entry is copied first, so the fixed entries set just below come
          // after any entry of the same name.
          ProviderEventArgs ssoProperties = DbTypeConverter.K(connection.MM("SSOProperties"));
          KeyEnumerator keys = ssoProperties.F();
          while (keys.If())
          {
            string str = (string)keys.Iq();
            string prop = (string)ssoProperties.L(str);
            request.tY(str, prop);
          }
          // map more standard properties to the ones we are expecting          
          request.tY("SSOProvider", connection.MM("SSOProvider"));
          request.tY("SSOLoginUrl", connection.MM("SSOLoginUrl"));
          request.tY("SSOUser", connection.MM("SSOUser"));
          request.tY("SSOPassword", connection.MM("SSOPassword"));
          request.tY("user", connection.MM("user"));
          request.tY("password", connection.MM("password"));
          // ACSUrl is the instance URL worked out above, not a separate property.
          request.tY("ACSUrl", url);
        }
        catch (Exception)
        {
        }

        
        // The session cookie and user token names are added to both sensitive lists after whatever
        // names those lists already held.
        string sensitiveParams = ImportHelpers.Ce(request.pq("sensitiveurlparams"), "");
        request.tY("sensitiveurlparams", sensitiveParams + ",JSESSIONID,X-UserToken");
        string sensitiveAttributes = ImportHelpers.Ce(request.pq("sensitiveresponseattributes"), "");
        request.tY("sensitiveresponseattributes", sensitiveAttributes + ",JSESSIONID,g_ck");

        string _jsessionid = connection.MM("_jsessionid");
        string _usertoken = connection.MM("_usertoken");
        // A saved session cookie and user token are reused only when both are present. If either
        // is missing, a fresh SSO login runs instead.
        if (!ImportHelpers.dG(_jsessionid) && !ImportHelpers.dG(_usertoken))
        {

          request.tJ("header:name", "X-UserToken");
          request.tJ("header:value", _usertoken);
          request.tJ("cookiename", "JSESSIONID");
          request.tJ("cookievalue", _jsessionid);

        }
        else
        {

          ContextStore store = connection.rN();
          SsoLoginHandler ssoHandler = new SsoLoginHandler(context, connection, request);
          ssoHandler.RunSsoLogin();
          // startSSOFlow is read only after the login handler has run. When it is true,
          // StartSsoFlow fills the store, and in either case the header value then comes from the
          // store's X-UserToken entry.
          bool startSSO = ImportHelpers.CN(request.pq("startSSOFlow"), false);
          if(startSSO) StartSsoFlow(connection, request);


          string userToken = (string)ObjectProperties.m(store, "X-UserToken");
          request.tJ("header:name", "X-UserToken");
          request.tJ("header:value", userToken);


        }

      }
      else if (ImportHelpers.bw(new string[] { "OAuth", "OAuthPassword" }, authScheme, true))
      {
        // OAuthPassword always forces the password grant. Plain OAuth uses oauthgranttype only
        // when that property has a value.
        OAuthHelper.b(connection, request, null, null);
        if (ImportHelpers.Cr(authScheme, "OAuthPassword"))
        {
          request.tY("grant_type", "password");
        }
        else if (!ImportHelpers.dG(connection.MM("oauthgranttype")) && ImportHelpers.Cr(authScheme, "OAuth"))
        {
          request.tY("grant_type", connection.MM("oauthgranttype"));
        }

        // Unless initiateoauth is OFF, the grant type sets the credential rule. Password requires
        // user credentials, CODE forbids a Username or password, and any other value is an error.
        // For example, OAuth with grant type CODE and a password set throws.
        if (!ImportHelpers.Cr(connection.MM("initiateoauth"), "OFF"))
        {
          if (ImportHelpers.Cr(request.pq("grant_type"), "password")) {
            ApplyCredentials(request, connection);
          } else if (ImportHelpers.Cr(request.pq("grant_type"), "CODE")) {
             if(!ImportHelpers.dG(connection.MM("Username")) || !ImportHelpers.dG(connection.MM("password"))) {
                throw ServiceNowErrorFactory.Create("500", "Username and Password connection properties are not allowed when using OAuthGrantType=CODE.", new object[0]);
             }
           } else {
             throw ServiceNowErrorFactory.Create("500", "The only valid oauth grant type modes are 'code' and 'password'", new object[0]);
           }
        }
      } 
      else 
      {
        // Schemes that are neither SSO nor OAuth need user credentials here, including Basic and
        // an Auto that stayed unresolved.
        ApplyCredentials(request, connection);
      }


      // Every command URL starts from this table API base, which is built from the resolved
      // instance URL.
      request.tY("BaseUrl", ((string)(url + "/api/now/v1/table/")));

      // install oauth urls as well
      request.tY("authorize_url", url + "/oauth_auth.do");
      request.tY("access_token_url", url + "/oauth_token.do");
    }

    /// <summary>
    /// Requires a password plus either user or Username, and writes the chosen name under both
    /// keys. user wins when both are set. For example, an empty user with Username set puts the
    /// Username value into both Username and user.
    /// </summary>
    static void ApplyCredentials(ImportRecord request, ConnectionCore connection)
    {

      if ((ImportHelpers.dG(connection.MM("user")) && ImportHelpers.dG(connection.MM("Username"))) || ImportHelpers.dG(connection.MM("password")))
      {
        throw ServiceNowErrorFactory.Create("500", "Username and Password must be provided to setup a connection.", new object[0]);
      }

      if (!ImportHelpers.dG(connection.MM("user")))
      {
        request.tY("Username", connection.MM("user"));
        request.tY("user", connection.MM("user"));
      }
      else if(!ImportHelpers.dG(connection.MM("Username")))
      {
        request.tY("Username", connection.MM("Username"));
        request.tY("user", connection.MM("Username"));
      }

      if (!ImportHelpers.dG(connection.MM("password")))
      {
        request.tY("password", connection.MM("password"));
      }

    }


    /// <summary>
    /// Fetches the instance's navigation page with the current request settings and extracts the
    /// session token from its script text. It then saves the token and the response cookies into
    /// the connection's store, where Configure reads X-UserToken afterwards.
    /// </summary>
    static void StartSsoFlow(ConnectionCore connection, ImportRecord request){
      ContextStore store = connection.rN();

      ProviderEventArgs cookies = (ProviderEventArgs)ObjectProperties.m(store, "Cookies");


      HttpRequest httpRequest = new HttpRequest(request, connection.Mf());
      httpRequest.my(request.pq("InstanceUrl")+"/navpage.do");
      ChannelHost channel = new ChannelHost(httpRequest);

      string str = new ChannelWrapper().T(channel);

      string marker = "";
      foreach(string _line in TokenMarkers) {
        if ( ImportHelpers.be(str, _line, false) ) {
          marker = _line;
          break;
        }
      }

      // If no marker was found, the SSO error is raised before any cookie is recorded or anything
      // is stored.
      if ( ImportHelpers.dG(marker) ) {
        throw ErrorFactory.S( "SSO", "Couldn't retrieve X-UserToken from ServiceNow!", new object[0] );
      }

      // The start offset is the index just past the marker, and the end is the first single quote
      // after that point. For example, page text with var g_ck = 'abc'; gives abc.
      string token = StringHelper.g(str, ( str.IndexOf(marker) + marker.Length ));
      token = StringHelper.i(token, 0, token.IndexOf("'"));

      ProviderEventArgs responseCookies = channel.e();
      KeyEnumerator keys = responseCookies.F();
      while(keys.If()) 
      {
        string name = (string)keys.Iq();
        string value = (string)responseCookies.L(name);

        // The cookie value sent on the request stops before its first semicolon, while the copy
        // kept in the cookies collection holds the full value. For example, abc; Path=/ is sent as
        // abc.
        request.tJ("cookiename", name);
        request.tJ("cookievalue", StringHelper.i(value, 0, value.IndexOf(";")));

        cookies.L(name, value);
      }

      ObjectProperties.m(store, "X-UserToken", token);
      ObjectProperties.m(store, "Cookies", cookies);

    } // end startSSO
  }

  
  partial class CommandBase
  {
    /// <summary>
    /// Rows, Table and Paginator are set only by Prepare. Commands that call Initialize alone leave
    /// them null.
    /// </summary>
    protected internal ConnectionProperty Rows = null;

    /// <summary>
    /// Shared by Configure, the command's Run and the queued steps. Each command adds its url,
    /// jsonPath and requesttype on top of what Configure put there.
    /// </summary>
    protected internal ImportRecord Request = null;

    protected internal ConnectionCore Connection = null;

    protected internal ImportRequest Context = null;

    protected internal SqlParser Query = null;

    protected internal bool UseDisplayTableNames = false; 

    protected internal bool UseDisplayColumnNames = false;

    protected internal bool ExcludeReferenceLink = false;

    /// <summary>
    /// Parsed from DisplayValue. Prepare turns on paginator display values for every mode except
    /// False, None included.
    /// </summary>
    protected internal CommandBase.DisplayValueMode DisplayMode;

    protected internal string DisplayColumnName = null;

    protected internal bool ValidateUpdates = false;

    /// <summary>
    /// When on, BuildSelectJson checks each value against the table's choice list before sending.
    /// </summary>
    private bool enforceColumnValues = false;

    /// <summary>
    /// Rows per page, with 5000 as the fallback. It is also the step between page offsets in
    /// AppendPageTokens.
    /// </summary>
    protected internal int PageSize;

    protected internal SettingValue Table = null;

    protected internal TableQueryBuilder Paginator = null;

    /// <summary>
    /// Rebuilt on every BuildSelectJson call and read by CommitChanges during update validation, so
    /// it reflects the last body built.
    /// </summary>
    private ItemList<ColumnBinding> columnBindings = null;

    protected internal string ShowDescriptions = null;

    protected internal bool IncludeDatabaseViews = false;

    /// <summary>
    /// Records collected during the request. Their count is the affected-row total for every
    /// statement except DELETE.
    /// </summary>
    protected internal ItemList<ImportRecord> Results = new ItemList<ImportRecord>();

    /// <summary>
    /// Pairs the formatted value sent for a column with the column itself, so CommitChanges can
    /// compare it with what came back. GetName returns the value, not a column name.
    /// </summary>
    internal sealed class ColumnBinding
    {
      private string value;

      private ProcedureInfo column;

      public ColumnBinding(string value, ProcedureInfo column) : base()
      {
        this.value = value;
        this.column = column;
      }

      public string GetName()
      {
        string result = this.value;
        return result;
      }

      public ProcedureInfo GetColumn()
      {
        ProcedureInfo result = this.column;
        return result;
      }
    }

    /// <summary>
    /// Takes the connection, statement and request from the context and registers the two error
    /// message paths with an empty default. It runs Configure before reading display and paging
    /// options, so every Run sees a fully prepared Request. Fallbacks are DisplayValue FALSE,
    /// ValidateUpdates true, PageSize 5000 and ShowDescriptions NONE.
    /// </summary>
    protected internal void Initialize(ImportRequest context)
    {
      this.Context = context;
      this.Connection = (ConnectionCore)context.Wl("connection");
      this.Query = (SqlParser)context.Wl("query");
      this.Request = context.Br();
      ImportHelpers.pr(context.BM(), this.Request, false);
      ImportRecord request = this.Request;

      string[] errorPaths = {
        "/json/error/message",
        "/json/error/detail"
      };
      String[] errorDefaults = { "" };
      ImportHelpers.bN(request, errorPaths, errorDefaults);

      ConnectionAuthenticator.Configure(context, this.Request);

      string displayValue = ImportHelpers.Ce(Connection.MM("DisplayValue"), "FALSE");

      DisplayMode = CommandBase.ParseDisplayMode(displayValue);
      DisplayColumnName = ImportHelpers.Ce(Connection.MM("DisplayValueColumnName"), "{0}_display_value");
      ExcludeReferenceLink = ImportHelpers.CN(Connection.MM("ExcludeReferenceLink"), false);
      ValidateUpdates = ImportHelpers.CN(Connection.MM("ValidateUpdates"), true);
      UseDisplayTableNames = ImportHelpers.CN(Connection.MM("UseDisplayTableNames"), false);
      UseDisplayColumnNames = ImportHelpers.CN(Connection.MM("UseDisplayColumnNames"), false);
      enforceColumnValues = ImportHelpers.CN(Connection.MM("EnforceColumnValues"), false);

      PageSize = Connection.fE("PageSize", 5000);
      ShowDescriptions = ImportHelpers.Ce(Connection.MM("ShowDescriptions"), "NONE");
      IncludeDatabaseViews = Connection.fu("IncludeDatabaseViews", false);
    }

    /// <summary>
    /// Builds on Initialize. An empty statement, or a statement of a different kind from the one
    /// expected, throws a 500 error. The paginator then starts from the rows@next offset, 0 when
    /// absent, and uses the page size and any row limit.
    /// </summary>
    protected internal void Prepare(ImportRequest context, ImportOption kind)
    {
      Initialize(context);

      if (this.Query == null)
      {
        throw ServiceNowErrorFactory.Create("500", "The SQL statement must not be empty.", new object[0]);
      }
      if (this.Query.i() != kind)
      {
        throw ServiceNowErrorFactory.Create("500", "The SQL statement '{0}' is not supported.", new object[]
        {
          this.Query.j()
        });
      }
      this.Rows = this.Query.w();
      this.Table = DbTypeConverter.S(this.Connection, this.Rows.m());
      this.Paginator = new TableQueryBuilder(this.Rows, this.Table);
      this.Paginator.Yq(this.Rows.m());
      this.Paginator.Yd(this.PageSize);
      this.Paginator.SetPageLimit(CommandBase.GetRowLimit(this.Rows));
      this.Paginator.Yl(ImportHelpers.Ce(this.Context.WG("rows@next"), "0"));
      this.Paginator.SetPushEmptyValuesAsNull(this.Connection.fu("PushEmptyValuesAsNull", false));
      this.Paginator.SetReplaceInvalidTypes(this.Connection.fu("ReplaceInvalidTypesWithNull", false));
      this.Paginator.SetReplaceInvalidDates(this.Connection.fu("replaceinvaliddateswithnull", false));
      this.Paginator.SetDisplayValue(this.DisplayMode != CommandBase.DisplayValueMode.False);
    }

    /// <summary>
    /// Builds the page-offset list once per context, and leaves an existing token list untouched.
    /// Offsets start at PageSize and stop before the total, and a positive row limit caps that
    /// total. For example, PageSize 5000 and a total of 12000 give 5000 and 10000, while a limit of
    /// 7000 gives only 5000. A total at or below PageSize gives an empty list.
    /// </summary>
    protected internal void AppendPageTokens(ConnectionProperty rows, int total)
    {
      ContextStore store = DbTypeConverter.rG(this.Context);
      AFu tokens = (AFu)store.rJ("tokenlist");

      if (tokens == null)
      {
        int limit = CommandBase.GetRowLimit(rows);
        if (limit > 0)
        {
          total = Math.Min(limit, total);
        }
        tokens = new AFu();
        for (int offset = this.PageSize; offset < total; offset += this.PageSize)
        {
          tokens.S(ImportHelpers.dN(offset));
        }
        store.dI("tokenlist", tokens);
      }
    }

    /// <summary>
    /// Returns 0, which AppendPageTokens treats as no cap, unless rows is a live-table or
    /// deleted-rows target with a condition that yields a value. An exception while reading that
    /// value also gives 0.
    /// </summary>
    private static int GetRowLimit(ConnectionProperty rows)
    {
      int result = 0;
      Condition condition = null;

      if (rows is LiveTableTarget)
      {
        condition = ((LiveTableTarget)rows).w();
      }
      else if (rows is DeletedRowsTarget)
      {
        condition = ((DeletedRowsTarget)rows).aq();
      }

      if (condition != null)
      {
        try
        {
          result = condition.Vk().i(0);
        }
        catch (Exception)
        {
        }
      }

      return result;
    }

    /// <summary>
    /// Lowercasing first means TRUE and true give the same mode. Only true, false and all map to
    /// their own modes, and anything else, such as yes, becomes None.
    /// </summary>
    protected internal static CommandBase.DisplayValueMode ParseDisplayMode(string value)
    {
      string A = value.ToLower();
      CommandBase.DisplayValueMode result;
      if (ImportHelpers.Cr(A, "true"))
      {
        result = CommandBase.DisplayValueMode.True;
      }
      else if (ImportHelpers.Cr(A, "false"))
      {
        result = CommandBase.DisplayValueMode.False;
      }
      else if (ImportHelpers.Cr(A, "all"))
      {
        result = CommandBase.DisplayValueMode.All;
      }
      else
      {
        result = CommandBase.DisplayValueMode.None;
      }
      return result;
    }

    /// <summary>
    /// Converts a statement value to the text sent in the body, checking in this order. Type code 3
    /// becomes true or false text, and glide_time and glide_duration get their own handling. A
    /// duration is applied to a fixed base timestamp and printed as a full date-time, and type
    /// codes 6 and 5 get fixed date-time and date patterns. Everything else passes through
    /// unchanged.
    /// </summary>
    protected internal string FormatValue(string value, ProcedureInfo column)
    {
      string text = value;
      if (column.T() == 3)
      {
        text = ImportHelpers.CN(text, false) ? "true" : "false";
      }
      else if (ImportHelpers.Cr(column.NV("other:internaldatatype"), "glide_time"))
      {
        text = EvdeFenDateTime.U(text, true, false).EG().qx("");
      }
      else if (ImportHelpers.Cr(column.NV("other:internaldatatype"), "glide_duration"))
      {
        EvdeFenDateTime dateTime = EvdeFenDateTime.S("1970-01-01 00:00:00", true);
        dateTime.y(ImportHelpers.dE(text));
        text = dateTime.EG().qx("yyyy-MM-dd HH:mm:ss");
      }
      else if (column.T() == 6)
      {
        text = EvdeFenDateTime.U(text, true, false).EG().qx("yyyy-MM-dd HH:mm:ss");
      }
      else if (column.T() == 5)
      {
        text = EvdeFenDateTime.U(text, true, false).qx("yyyy-MM-dd");
      }
      return text;
    }

    /// <summary>
    /// toSystem picks the direction. A sys_ name is rebuilt with a system_ prefix when it is true,
    /// and a system_ name is rebuilt with a sys_ prefix when it is false. Null stays null, and
    /// other names are returned unchanged.
    /// </summary>
    public static string NormalizeSystemName(string name, bool toSystem)
    {
      string result;
      if (name == null)
      {
        result = null;
      }
      else if (toSystem && name.StartsWith("sys_"))
      {
        result = "system_" + StringHelper.g(name, 4);
      }
      else if (!toSystem && name.StartsWith("system_"))
      {
        result = "sys_" + StringHelper.g(name, 7);
      }
      else
      {
        result = name;
      }
      return result;
    }

    /// <summary>
    /// True for any of the 13 listed view names. It is also true for a name with a dollar sign at
    /// index 2 or later, but a sign at index 0 or 1 does not count.
    /// </summary>
    public bool IsReservedView(string name)
    {
      string[] array = {
        "v_cluster_nodes",
        "v_expression_cache",
        "v_file_load_order",
        "v_iostats",
        "v_metadata_delete_order",
        "v_metadata_descendant",
        "v_metadata_parent",
        "v_mysql_proclist",
        "v_mysql_status",
        "v_mysql_variables",
        "v_private_cache",
        "v_shared_cache",
        "v_sql_debug"
      };

      return (ImportHelpers.bw(array, name, true) || name.IndexOf('$') >= 2);
    }

    /// <summary>
    /// Builds the JSON body from the statement's column values and replaces columnBindings with one
    /// entry for each column sent. It must therefore run before CommitChanges when updates are
    /// validated. Each value is checked as a number when its type is numeric, formatted, and
    /// checked against choices when that is enabled, then added under its /json/ path.
    /// </summary>
    protected internal string BuildSelectJson(string tableName)
    {
      JsonRequestBody body = new JsonRequestBody();
      this.columnBindings = new ItemList<ColumnBinding>();
      global::ItemList<IItem> items = this.Query.w().VN();

      SettingValue table = DbTypeConverter.y(this.Context, tableName);
      ChoiceListReader choiceReader = null;

      if (this.enforceColumnValues) { // report missing picklist values
        choiceReader = new ChoiceListReader(this.Context, this.ResolveColumnName(tableName, false));
        choiceReader.LoadChoiceValues();
      }
      
      using (global::ItemEnumerator<IItem> enumerator = items.n())
      {
        while (enumerator.MoveNext())
        {
          IItem current = enumerator.Current;
          ProcedureInfo column = table.K(current.S());
          var expression = current.Vp().Vk();
          // The key is the internal name when set and K() otherwise. An xpath, when present,
          // replaces it, and the key is then lowercased.
          string str = ImportHelpers.dG(column.NV("other:internalname")) ? column.K() : column.NV("other:internalname");
          ParameterKind kind = expression.ar();
          // Columns with CA() true, values left as DEFAULT, and sys_id are left out of both the
          // body and the bindings.
          if (column.CA() || kind == ParameterKind.Default || ImportHelpers.Cr(str, "sys_id"))
          {
            continue;
          }
          string typeName = ImportHelpers.dG(column.NV("other:aggregate")) ? DateTimeConstants.F(column.T()) : "aggregate";
          int dataType = DbTypeConverter.rq(typeName, uS<uW>.k);
          string internalType = column.NV("other:internaldatatype");
          // Time and duration columns always use the default data type, whatever their declared
          // type maps to.
          if (ImportHelpers.Cr(internalType, "glide_time") || ImportHelpers.Cr(internalType, "glide_duration"))
          {
            dataType = uS<uW>.k;
          }
          if (!ImportHelpers.dG(column.NV("other:xpath")))
          {
            str = column.NV("other:xpath");
          }
          str = str.ToLower();
          string rawValue = expression.L("");

          // Numeric values are parsed before formatting, so one bad number stops the whole body
          // with an error naming that value.
          if (this.IsNumericType(column.T())) {
            this.ValidateNumeric(rawValue);
          }

          string formatted = this.FormatValue(rawValue, column);

          if (choiceReader != null)
          {
            choiceReader.ValidateChoice(column.K(), str, formatted);
          }
          
          this.columnBindings.Add(new ColumnBinding(formatted, column));
          body.Ef("/json/" + str, formatted, dataType);
        }
      }
      string result = body.ToString();

      return result;
    }

    /// <summary>
    /// Affected rows are 1 for DELETE and the Results count for any other statement. That count is
    /// sent first, then each result is checked and passed on in order.
    /// </summary>
    public void CommitChanges()
    {
      this.Context.Bo().pC(true);
      int num = (this.Query.i() == ImportOption.Delete) ? 1 : this.Results.sC();
      this.Context.tu("@affectedrows", ImportHelpers.dN(num));
      this.Context.Bt();
      using (ItemEnumerator<ImportRecord> enumerator = this.Results.m())
      {
        while (enumerator.MoveNext())
        {
          ImportRecord current = enumerator.Current;
          // For UPDATE with ValidateUpdates on, every bound value must match the result's value
          // under the column's internal name, or else under that name plus _value. A column found
          // under neither name leaves the actual value null, and the comparison fails with the
          // read-only error.
          if (this.Query.i() == ImportOption.Update && this.ValidateUpdates)
          {
            using (ItemEnumerator<ColumnBinding> enumerator2 = this.columnBindings.m())
            {
              while (enumerator2.MoveNext())
              {
                ColumnBinding binding = enumerator2.Current;
                ProcedureInfo column = binding.GetColumn();
                string expected = binding.GetName();
                string name = ImportHelpers.Ce(column.NV("other:internalname"), column.K());
                string actual = null;
                if (current.pf(name) == 1)
                {
                  actual = current.pq(name);
                }
                else if (current.pf(name + "_value") == 1)
                {
                  actual = current.pq(name + "_value");
                }
                if (column.T() == 17)
                {
                  actual = EvdeFenDateTime.L(expected).qx("");
                }
                if (!ImportHelpers.Cr(actual, expected))
                {
                  throw ServiceNowErrorFactory.Create("500", "Some of your columns were not updated! The specified columns may be read-only or restricted due to access policies!", new object[0]);
                }
              }
            }
          }
          this.Context.Bo().pr(current.Bk());
          this.Context.Bo().pt(current.BW());
          this.Context.Bt();
        }
      }
    }

    /// <summary>
    /// Always throws. Four exception types are rethrown as they are, and anything else is wrapped
    /// in an ImportException with code 500.
    /// </summary>
    public void RethrowKnownErrors(Exception exception)
    {
      if (exception is ADu)
      {
        throw exception;
      }
      if (exception is IR)
      {
        throw exception;
      }
      if (exception is RequestException)
      {
        throw exception;
      }
      if (exception is ImportException)
      {
        throw exception;
      }
      throw new ImportException("500", ImportHelpers.oV(exception));
    }

    /// <summary>
    /// Maps a table name in either direction. Toward display, it acts only when
    /// UseDisplayTableNames is on: it scans the connection's tables for a matching internal name
    /// and returns that entry's S(), falling back to the input on no match or any error. Toward
    /// internal, it uses the looked-up internal name when there is one, then turns a system_ prefix
    /// back into sys_. Null stays null.
    /// </summary>
    public string ResolveColumnName(string name, bool toDisplayName)
    {
      string result;
      if (name == null)
      {
        result = null;
      }
      else if (this.UseDisplayTableNames && toDisplayName)
      {
        try
        {
          IndexInfo[] tables = this.Connection.qs(null, null, null);
          for (int num = 0; num < tables.Length; num++)
          {
            IndexInfo info = tables[num];
            string internalName = info.NV("other:internalname");
            if (ImportHelpers.Cr(name, internalName))
            {
              result = info.S();
              return result;
            }
          }
        }
        catch (Exception)
        {
        }
        result = name;
      }
      else if (!toDisplayName)
      {
        string internalName = DbTypeConverter.w(this.Connection, name, true).NV("other:internalname");
        if (!ImportHelpers.dG(internalName))
        {
          name = internalName;
        }
        result = CommandBase.NormalizeSystemName(name, false);
      }
      else
      {
        result = name;
      }

      return result;
    }

    /// <summary>
    /// These seven type codes are the ones BuildSelectJson sends through ValidateNumeric.
    /// </summary>
    private bool IsNumericType(int type)
    {
      return type == 12 || type == 7 || type == 8 || type == 15 || type == 11 || type == 10 || type == 14;
    }

    private void ValidateNumeric(string value)
    {
      try
      {
        ImportHelpers.CM(value, double.MinValue);
      }
      catch (Exception)
      {
        throw new CryptoException("Error parsing numeric value [" + value + "].");
      }
    }

    /// <summary>
    /// None and False both give false, so ParseDisplayMode of the result does not bring back None.
    /// </summary>
    protected internal static string DisplayModeToString(CommandBase.DisplayValueMode mode)
    {
      string result;
      if (mode == CommandBase.DisplayValueMode.True)
      {
        result = "true";
      }
      else if (mode == CommandBase.DisplayValueMode.All)
      {
        result = "all";
      }
      else
      {
        result = "false";
      }
      return result;
    }
  }
}
