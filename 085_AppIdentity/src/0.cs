/*
 * Turns table requests into REST calls and runs them through one shared executor. SelectProvider
 * hands the select field to SelectQueryBuilder, which turns the request's table, WHERE conditions
 * and page size into one '|'-joined string: a relative URL, a by-id flag and a JSON path.
 * SelectRows takes that string apart, adds aggregate and paging settings to W and passes control
 * to RequestExecutor. RequestExecutor performs the GET, POST, PUT or DELETE with a bearer token
 * and hands the JSON to a result builder. TableInsert, TestConnection and the OAuth commands feed
 * the same executor or save tokens under fixed context keys, and ErrorMessages builds every
 * ConnectorException thrown here.
 */
using System;

namespace App.Identity {
  /// <summary>
  /// Builds a POST for the 'Table' value, filling braces in the table's path from same-named column
  /// values, and runs it through RequestExecutor.
  /// </summary>
  internal class TableInsert : CommandBase, ICommand {
    public void Execute(IRequestContext a)
    {
      T(a);

      string table = K.EK("Table");

      string url = "";

      ItemList<string> urlColumns = new ItemList<string>();

      // When the p(table, false) check passes, the path may hold placeholders. Otherwise the bare
      // table name is appended to P and no columns are collected.
      if (!StringUtil.Lk(p(table, false)))
      {
        IRecord[] columns = j(table);

        string tablePath = p(table, false);

        url = P + tablePath;

        foreach (IRecord column in columns)
        {
          // Placeholders are the lower-cased column name in braces. A column 'SheetId' matches
          // '{sheetid}' in a path like 'sheets/{sheetid}/rows' and is replaced by k.tx("SheetId").
          string placeholder = "{" + column.EK("columnname").ToLower() + "}";

          if (tablePath.Contains(placeholder))
          {
            // Columns used in the URL are collected so that v(table, urlColumns) can treat them
            // apart when the post body is built.
            urlColumns.Add(column.EK("columnname"));

            url = url.Replace(placeholder, k.tx(column.EK("columnname")));
          }
        }
      }
      else
      {
        url = P + table;
      }

      // url, postdata and requesttype are the three keys RequestExecutor.Execute reads for a POST.
      W.OU("url", url);

      W.OU("postdata", v(table, urlColumns));

      W.OU("requesttype", "POST");

      k.UE(new RequestExecutor(), W);
    }

    /// <summary>
    /// Returns the rsb:info block naming a wildcard input plus the 'id' and wildcard outputs.
    /// </summary>
    public string Describe()
    {
      TextBuilder builder = new TextBuilder();
      builder.bt("<rsb:info                     desc='Executes a request against Hubspot.'>");
      builder.bt("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      builder.bt("<output name='id'             desc='Id of the returned entity.' />");
      builder.bt("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      builder.bt("</rsb:info>");
      string info = builder.ToString();
      return info;
    }

  }

  /// <summary>
  /// Runs a paged GET for a table. The URL, by-id flag and JSON path come from the select field
  /// built by SelectQueryBuilder, or from the 'rows@next' value when a later page is fetched.
  /// </summary>
  internal class SelectRows : CommandBase, ICommand {
    public void Execute(IRequestContext a)
    {
      T(a);

      string table = K.EK("Table");

      int limit = -1;

      if (!StringUtil.Lk(K.EK("Limit")))
      {
        limit = int.Parse(K.EK("Limit"));
      }

      string nextOffset = "0";

      string url = "";

      // selectParts is always taken from the select field, even when the URL itself comes from
      // 'rows@next', so indices 1 and 2 below are read on every page.
      string[] selectParts = StringUtil.Li(K.EK("SMARTSHEET_SELECT"), "|");

      string[] nextParts = null;

      // When 'rows@next' is present, its first '|' part is used as the whole URL and P is not
      // prefixed.
      if (!StringUtil.Lk(k.tx("rows@next")))
      {
        nextParts = StringUtil.Li(k.tx("rows@next"), "|");

        nextOffset = nextParts[1];

        url = nextParts[0];
      }
      else
      {
        selectParts = StringUtil.Li(K.EK("SMARTSHEET_SELECT"), "|");

        // Index 0 is the relative path that BuildSelect put first.
        url = P + selectParts[0];
      }

      W.OU("query:table", table);

      W.OU("sysresults", "TRUE");

      W.OU("connectionobject", m.EK("connectionobject"));

      // The column list is fetched only after query:table, sysresults and connectionobject are
      // written to W.
      IRecord[] columns = k.Ub(new TableColumnsOperationDefault(), W);

      for (int index = 0; index < columns.Length; index++)
      {
        string key = columns[index].EK("key");

        string aggregate = columns[index].EK("other:aggregate");

        // Each column with an aggregate path adds one entry to two '#' lists. RequestExecutor
        // pairs them by index: path i goes with column name i.
        if (!StringUtil.Lk(aggregate))
        {
          W.OU("aggregatexpaths#", aggregate);

          W.OU("aggregatenames#", columns[index].EK("columnname"));
        }

      }

      // BuildSelect writes exactly 'true' or 'false' here, and isById is written only for 'true'.
      if (selectParts[1].Equals("true"))
      {
        W.OU("isById", "true");
      }

      string relativePath = selectParts[2];

      string jsonPath = "";

      // A JSON path chosen by BuildUrl takes priority. Otherwise the 'relativexpath' value is
      // used.
      if (!StringUtil.Lk(relativePath))
      {
        jsonPath = relativePath;
      }
      else
      {
        jsonPath = k.tx("relativexpath");
      }

      string elementMap = k.tx("elementmap");

      W.OU("elementMap", elementMap);

      W.OU("jsonPath", jsonPath);

      W.OU("url", url);

      // resultsSoFar '0' and limit '-1' make RequestExecutor.CheckPaging's test pass on every
      // call.
      W.OU("resultsSoFar", "0");

      W.OU("limit", "-1");

      W.OU("requesttype", "GET");

      k.UE(new RequestExecutor(), W);
    }

    public string Describe()
    {
      TextBuilder builder = new TextBuilder();
      builder.bt("<rsb:info                     desc='Executes a request against Hubspot.'>");
      builder.bt("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      builder.bt("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      builder.bt("</rsb:info>");
      string info = builder.ToString();
      return info;
    }

  }

  /// <summary>
  /// Value provider that forwards both field listing and value lookup to a single
  /// SelectQueryBuilder instance.
  /// </summary>
  internal class SelectProvider : ValueProviderBase {
    /// <summary>
    /// One builder is kept for the provider's lifetime, so its QueryParameters, byId and jsonPath
    /// fields carry over between calls until BuildSelect resets them.
    /// </summary>
    private SelectQueryBuilder builder = new SelectQueryBuilder();


    public override ItemList<string> GetFieldNames()
    {
      ItemList<string> names = builder.GetFieldNames();

      return names;
    }

    public override string ResolveValue(string name, RequestInput input)
    {
      string value = builder.ResolveValue(name, input);

      return value;
    }

  }

  /// <summary>
  /// Checks connectivity with a plain GET on P + 'sheets', with an empty JSON path.
  /// </summary>
  internal class TestConnection : CommandBase, ICommand {
    public void Execute(IRequestContext a)
    {
      T(a);

      W.OU("requesttype", "GET");

      W.OU("url", P + "sheets");

      W.OU("jsonPath", "");

      a.Ub(new RequestExecutor(), W);
    }

    public string Describe()
    {
      string info = "";

      return info;
    }

  }

  /// <summary>
  /// Execute only runs T(a) and sends no request.
  /// </summary>
  internal class EmptyCommand : CommandBase, ICommand {
    public void Execute(IRequestContext a)
    {
      T(a);
    }

    public string Describe()
    {
      TextBuilder builder = new TextBuilder();
      builder.bt("<rsb:info                     desc='Executes a request against Hubspot.'>");
      builder.bt("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      builder.bt("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      builder.bt("</rsb:info>");
      string info = builder.ToString();
      return info;
    }

  }

  /// <summary>
  /// Static connector settings. The static constructor registers ProviderFactory and maps operation
  /// names to command types before any member is first used.
  /// </summary>
  internal class ConnectorConfig {
    public static bool IsVerbose = false;

    public static bool IsEnabled = true;

    public static string[] ExcludedColumns = null;

    public static string[] RequiredParams = new string[0];

    public static TypeRegistry<string, Type> OperationTypes = new TypeRegistry<string, Type>();

    public static TypeRegistry<string, Type>  LegacyOperationTypes = null;

    public static SettingsMap ConnectionSettings = new SettingsMap();

    /// <summary>
    /// Three settings strings go into ConnectionSettings. Two operation names map to SelectRows and
    /// TestConnection, and a third maps to EtradeOperationCommand.
    /// </summary>
    static ConnectorConfig() {
      ProviderRegistry.o(new ProviderFactory());

      ConnectionSettings.m("UseOAuth=*");

      ConnectionSettings.m("UseOAuthForSchemaQuery=true");

      ConnectionSettings.m("HasEmbeddedOAuthToken=True");

      OperationTypes.W("MELMETRO.SMARTSHEETADOOPS.SELECT", typeof(SelectRows));

      OperationTypes.W("MELMETRO.ETRADEADOOPS.EXECUTEOPERATION", typeof(EtradeOperationCommand));

      OperationTypes.W("MELMETRO.SMARTSHEETADOOPS.TESTCONNECTION", typeof(TestConnection));
    }
  }

  /// <summary>
  /// Builds the select value 'path?query|byIdFlag|jsonPath' from the resolved resource, its
  /// conditions and its page size. byId and jsonPath are side results that BuildUrl and ResolvePath
  /// leave in fields for BuildSelect to read.
  /// </summary>
  internal class SelectQueryBuilder : QueryBuilderBase {
    public ItemList<QueryParam> QueryParameters;

    public override ItemList<string> GetFieldNames()
    {
      ItemList<string> names = base.GetFieldNames();

      // Adds the select field name to the base names so that ResolveValue is asked for it.
      names.Add("SMARTSHEET_SELECT");

      return names;
    }

    public override string ResolveValue(string name, RequestInput input)
    {
      string value = BuildSelect(name, input);

      bool e = value != null && value.Length > 0;

      // BuildSelect returns '' for any other field name, so those names fall through to the base
      // builder.
      if (!e)
      {
        value = base.ResolveValue(name, input);
      }

      return value;
    }

    private string BuildSelect(string name, RequestInput input)
    {
      string select = "";

      // input.u is tried through four lookups in turn, and the first non-null result is used.
      ResourceInfo resource = input.u.R();

      if (resource == null)
      {
        resource = input.u.c();
        if (resource == null)
        {
          resource = input.u.o();
          if (resource == null)
          {
            resource = input.u.h();
          }
        }
      }

      if (StringHelper.o(name, "SMARTSHEET_SELECT"))
      {
        // Both fields are reset first because they outlive the call, and BuildUrl and ResolvePath
        // only ever set them.
        byId = false;

        jsonPath = "";

        select = BuildUrl(resource, input);

        if (byId)
        {
          select += "|true";
        }
        else
        {
          select += "|false";
        }

        // Example: path 'sheets/5/rows/7', byId true and an empty jsonPath give
        // 'sheets/5/rows/7|true|', which is three parts for SelectRows.
        select = select + "|" + jsonPath;
      }

      return select;
    }

    private string BuildUrl(ResourceInfo resource, RequestInput input)
    {
      // QueryParameters is rebuilt on each call. Condition columns are added to it as parameters,
      // and ResolvePath later moves any that fill a path placeholder out of it.
      QueryParameters = new ItemList<QueryParam>();

      int pageSize = resource.O;

      // A page size of -1 asks for everything with includeAll=true. Any other value, such as 100,
      // becomes pageSize=100.
      if (!(pageSize == -1))
      {
        QueryParameters.Add(new QueryParam("pageSize", string.Concat(pageSize)));
      }
      else
      {
        QueryParameters.Add(new QueryParam("includeAll", "true"));
      }

      if (resource.bej != null)
      {
        AddConditionParameters(resource.bej, input.s);
      }

      // The key column is the 'key' of the first record in input.p. If input.p is empty it stays
      // ''.
      ItemList<IRecord> keys = input.p;

      string keyColumn = "";

      if (keys.c() > 0)
      {
        keyColumn = keys.j(0).EK("key");
      }

      int idCount = 0;

      foreach (QueryParam parameter in QueryParameters)
      {
        if (StringUtil.LJ(parameter.Name, keyColumn))
        {
          idCount++;
        }
      }

      // Two parameters that match the key column would need two id placeholders in a single path,
      // so this case is rejected before any path is resolved.
      if (idCount > 1)
      {
        throw ErrorMessages.CreateError("500", "Cannot filter by multiple Ids");
      }

      if (StringUtil.LJ(resource.H, "columns"))
      {
        QueryParameters.Add(new QueryParam("include", "filters"));
      }
      else if (StringUtil.LJ(resource.H, "discussions"))
      {
        QueryParameters.Add(new QueryParam("include", "comments,attachments "));
      }
      else if (StringUtil.LJ(resource.H, "home"))
      {
        QueryParameters.Add(new QueryParam("include", "ownerInfo,source"));
      }
      else if (StringUtil.LJ(resource.H, "workspaces"))
      {
        QueryParameters.Add(new QueryParam("loadAll", "true"));

        QueryParameters.Add(new QueryParam("include", "ownerInfo,source"));
      }
      else if (StringUtil.LJ(resource.H, "comments"))
      {
        // The jsonPath checks below look at condition parameters added above, so they must run
        // after AddConditionParameters. Each one selects the array to read when a container
        // template, such as a group or workspace, will be used.
        if (HasParameter("discussionid"))
        {
          jsonPath = "comments";
        }
      }
      else if (StringUtil.LJ(resource.H, "users"))
      {
        if (HasParameter("groupid"))
        {
          jsonPath = "members";
        }
      }
      else if (StringUtil.LJ(resource.H, "templates"))
      {
        if (!(!HasParameter("workspaceid") && !HasParameter("folderid")))
        {
          jsonPath = "templates";
        }
      }
      else if (StringUtil.LJ(resource.H, "folders"))
      {
        if (HasParameter("workspaceid"))
        {
          jsonPath = "folders";
        }
      }
      else if (StringUtil.LJ(resource.H, "sheets"))
      {
        // Either a folder or a workspace id sends the request through a container template, where
        // sheets are listed under 'sheets'.
        if (!(!HasParameter("folderid") && !HasParameter("workspaceid")))
        {
          jsonPath = "sheets";
        }

        QueryParameters.Add(new QueryParam("include", "discussions,attachments,format,filters,ownerInfo,source"));
      }
      else if (StringUtil.LJ(resource.H, "attachments"))
      {
        if (HasParameter("commentid"))
        {
          jsonPath = "attachments";
        }
      }

      String url = ResolvePath(resource.H);

      return url;
    }

    /// <summary>
    /// Compares name with each current parameter name through StringUtil.LJ and returns on the
    /// first match.
    /// </summary>
    private bool HasParameter(string name)
    {
      foreach (QueryParam parameter in QueryParameters)
      {
        if (StringUtil.LJ(parameter.Name, name))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Walks the condition tree, adding one parameter for each '=' leaf. Only And joins and '='
    /// comparisons are allowed, and anything else throws a 500 error.
    /// </summary>
    private void AddConditionParameters(Condition condition, ItemList<ValueItem> values)
    {
      if (condition is CompositeCondition)
      {
        CompositeCondition composite = (CompositeCondition)condition;

        // The left side is walked before the operator is checked, so its parameters are already
        // added when a non-And join throws.
        AddConditionParameters(composite.C, values);

        if (composite.N != LogicalOperator.And) 
        {
          String code = "500";

          String message = "Operator {0} not supported";

          throw ErrorMessages.CreateError(code, message, composite.N);
        }

        AddConditionParameters(composite.v, values);

      }
      else
      {
        SimpleCondition simple = (SimpleCondition)condition;

        String column = simple.L.I;

        String op = simple.bes;

        String value = GetConditionValue(simple, values);

        // Example: SheetId = 5 adds the parameter SheetId=5, and ResolvePath later matches it to
        // '{sheetid}'.
        if (op.Equals("="))
        {
          QueryParameters.Add(new QueryParam(column, value));
        }
        else
        {
          String code = "500";

          String message = "Operator {0} not supported";

          throw ErrorMessages.CreateError(code, message, op);
        }
      }
    }

    private static string GetConditionValue(SimpleCondition condition, ItemList<ValueItem> values)
    {
      string
        value = "";

      // When bet.OJ() holds and values exist, the value is looked up in values by bet.I. A missing
      // item or a null W leaves ''.
      if (condition.bet.OJ() && values != null)
      {
        ValueItem
          item = ValueResolver.u(values, condition.bet.I);

        if (item != null && item.W != null)
        {
          value = string.Concat(item.W);
        }
      }
      else
      {
        value = condition.bet.I;
      }

      // Every value, literal or looked up, passes through StringUtil.Lo before it is used in a
      // path or query.
      string encoded = StringUtil.Lo(value);

      return encoded;
    }

    /// <summary>
    /// Joins the remaining parameters as name=value pairs with '&amp;' after a '?'. With no
    /// parameters it returns ''. Example: includeAll=true and include=filters give
    /// '?includeAll=true&amp;include=filters'.
    /// </summary>
    private string BuildQueryString()
    {
      string query = "";

      int count = QueryParameters.c();

      if (count > 0)
      {
        query += "?";
      }

      for (int index = 0; index < count; index++)
      {
        string pair = QueryParameters.j(index).Name + "=" + QueryParameters.j(index).Value;

        if (index == count - 1)
        {
          query += pair;

          continue;
        }

        query = query + pair + "&";
      }

      return query;
    }

    /// <summary>
    /// Tries each template in order. The first one left with no braces after substitution wins, and
    /// byId becomes true only if that template ended in '{id}'.
    /// </summary>
    private string ResolvePath(String table)
    {
      string
        path = "";

      string[]
        templates = GetPathTemplates(table);

      for (int index = 0; index < templates.Length; index++)
      {
        path = templates[index];

        bool
          endsWithId = false;

        if (StringHelper.R(path, path.Length - 4, path.Length) == "{id}")
        {
          endsWithId = true;
        }

        ItemList<QueryParam>
          used = new ItemList<QueryParam>();

        // position advances only when nothing is removed, because Remove moves the next parameter
        // into the current slot.
        for (int position = 0; position < QueryParameters.c(); )
        {
          QueryParam
            parameter = QueryParameters.j(position);

          string
            placeholder = "{" + parameter.Name.ToLower() + "}";

          if (path.IndexOf(placeholder) != -1)
          {
            path = path.Replace(placeholder, parameter.Value);

            used.Add(parameter);

            // A parameter used in the path is taken out of the query string, so the same value is
            // not sent twice.
            QueryParameters.Remove(parameter);
          }
          else
          {
            position++;
          }
        }

        if (path.IndexOf('{') == -1 && path.IndexOf('}') == -1)
        {
          byId = endsWithId;

          break;
        }

        // The template still has braces, so the parameters it used are put back, at the end of the
        // list, before the next template is tried. Example for 'rows' with SheetId=5:
        // 'sheets/5/rows/{id}' fails and 'sheets/5' succeeds with byId false.
        foreach (QueryParam restored in used)
        {
          QueryParameters.Add(restored);
        }
      }

      // This throws when even the last template keeps a placeholder. An unknown table has no
      // templates, so path stays '' and only the query string is returned.
      if (path.IndexOf('{') != -1 && path.IndexOf('}') != -1)
      {
        throw ErrorMessages.CreateError("500", "Not enough parameters in the condition");
      }

      String url = path + BuildQueryString();

      return url;
    }

    /// <summary>
    /// Templates run from most specific to the least, with '{id}' forms first and a
    /// placeholder-free fallback last where one exists. Example: sheets with FolderId=3 skips
    /// 'sheets/{id}' and resolves 'folders/3'.
    /// </summary>
    public static string[] GetPathTemplates(string table)
    {
      string[] templates;
      if (StringUtil.LJ(table, "cellhistory"))
        templates = new string[] { "sheets/{sheetid}/rows/{rowid}/columns/{columnid}/history" };
      else if (StringUtil.LJ(table, "comments"))
        templates = new string[] { "sheets/{sheetid}/comments/{id}", "sheets/{sheetid}/discussions/{discussionid}" };
      else if (StringUtil.LJ(table, "attachments"))
        templates = new string[] { "sheets/{sheetid}/attachments/{id}", "sheets/{sheetid}/discussions/{discussionid}/attachments", "sheets/{sheetid}/rows/{rowid}/attachments", "sheets/{sheetid}/comments/{commentid}", "sheets/{sheetid}/attachments" };
      else if (StringUtil.LJ(table, "cells"))
        templates = new string[] { "sheets/{sheetid}/rows/{rowid}" };
      else if (StringUtil.LJ(table, "columns"))
        templates = new string[] { "sheets/{sheetid}/columns/{id}", "sheets/{sheetid}/columns" };
      else if (StringUtil.LJ(table, "discussions"))
        templates = new string[] { "sheets/{sheetid}/discussions/{id}", "sheets/{sheetid}/rows/{rowid}/discussions", "sheets/{sheetid}/discussions" };
      else if (StringUtil.LJ(table, "rows"))
        templates = new string[] { "sheets/{sheetid}/rows/{id}", "sheets/{sheetid}" };
      else if (StringUtil.LJ(table, "sheets"))
        templates = new string[] { "sheets/{id}", "folders/{folderid}", "workspaces/{workspaceid}", "reports/{reportid}", "sheets" };
      else if (StringUtil.LJ(table, "contacts"))
        templates = new string[] { "contacts/{id}", "contacts" };
      else if (StringUtil.LJ(table, "favorites"))
        templates = new string[] { "favorites" };
      else if (StringUtil.LJ(table, "users"))
        templates = new string[] { "users/{id}", "groups/{groupid}", "users" };
      else if (StringUtil.LJ(table, "folders"))
        templates = new string[] { "folders/{id}", "workspaces/{workspaceid}", "home/folders" };
      else if (StringUtil.LJ(table, "groups"))
        templates = new string[] { "groups/{id}", "groups" };
      else if (StringUtil.LJ(table, "reports"))
        templates = new string[] { "reports/{id}", "workspaces/{workspaceid}", "folders/{folderid}", "reports" };
      else if (StringUtil.LJ(table, "workspaces"))
        templates = new string[] { "workspaces/{id}", "workspaces" };
      else if (StringUtil.LJ(table, "templates"))
        templates = new string[] { "workspaces/{workspaceid}", "folders/{folderid}", "templates/{templatetype}", "templates" };
      else if (StringUtil.LJ(table, "serverinformation"))
        templates = new string[] { "serverinfo" };
      else if (StringUtil.LJ(table, "home"))
        templates = new string[] { "home" };
      else if (StringUtil.LJ(table, "shares"))
        templates = new string[] { "sheets/{sheetid}/shares/{shareid}", "workspaces/{workspaceid}/shares/{shareid}", "sheets/{sheetid}/shares", "workspaces/{workspaceid}/shares" };
      else
        templates = new string[0];

      return templates;
    }

    /// <summary>
    /// Name and value of one query or path parameter. The value is put into the URL exactly as
    /// stored.
    /// </summary>
    public sealed class QueryParam {
      public string Name;

      public string Value;

      public QueryParam(string name, string value)
      {
        Name = name;

        Value = value;
      }
    }

    /// <summary>
    /// Set by ResolvePath and read by BuildSelect right after BuildUrl returns.
    /// </summary>
    private bool byId = false;

    /// <summary>
    /// Set by BuildUrl for container lookups. When left empty, SelectRows falls back to
    /// 'relativexpath'.
    /// </summary>
    private string jsonPath = "";
  }

  sealed internal class ProviderFactory : ProviderFactoryBase {
    public override ValueProviderBase CreateProvider()
    {
      ValueProviderBase provider = new SelectProvider();

      return provider;
    }

  }

  /// <summary>
  /// Runs the HTTP request described by the context keys url, requesttype, postdata, limit,
  /// resultsSoFar, isById, elementMap and jsonPath, and hands the response to JsonResultBuilder.
  /// The paging and result callbacks come back to this instance.
  /// </summary>
  internal class RequestExecutor : ICommand, IPagingHandler, IResultHandler {
    internal HttpClientWrapper httpClient;

    internal JsonResultBuilder jsonHandler;

    /// <summary>
    /// -1 means no limit.
    /// </summary>
    internal int pageLimit = -1;

    internal int requestCount = 0;

    internal int resultsSoFar = 0;

    public static string JsonContentType = "application/json";

    /// <summary>
    /// Counts calls and runs context.tE() while requests plus earlier results stay within
    /// pageLimit. Example: pageLimit 3 and resultsSoFar 0 allow calls 1 to 3, and call 4 skips it.
    /// </summary>
    public void CheckPaging(IRequestContext context)
    {
      requestCount++;

      if (requestCount + resultsSoFar <= pageLimit || pageLimit == -1)
      {
        context.tE();
      }
    }

    public void Execute(IRequestContext context)
    {
      LanguageService languageService = (LanguageService)context.tg("language.service");

      IRecord _connection = languageService.tt("_connection");

      httpClient = new HttpClientWrapper(context.tU());

      httpClient.B(JsonContentType);

      // The access token comes from the '_connection' record of the language service and is passed
      // with the 'Bearer ' prefix.
      httpClient.s("Bearer " + _connection.EK("oauthaccesstoken"));

      string url = context.tx("url");

      string requesttype = context.tx("requesttype");

      string respStr = "";

      bool isById = false;

      // SelectRows only ever writes 'true' here, and this check does not compare the value.
      if (!StringUtil.Lk(context.tx("isById")))
      {
        isById = true;
      }

      jsonHandler = new JsonResultBuilder(context);

      NameValueList elementMappings = new NameValueList();

      // '/json' stays the path for by-id GETs and for POST, PUT and DELETE, because only a list
      // GET takes jsonPath from the context.
      string path = "/json";

      string _elementMap = "";

      if (requesttype.Equals("GET"))
      {
        if (!StringUtil.Lk(context.tx("limit")))
        {
          pageLimit = int.Parse(context.tx("limit"));
        }

        if (!StringUtil.Lk(context.tx("resultsSoFar")))
        {
          resultsSoFar = int.Parse(context.tx("resultsSoFar"));
        }

        respStr = httpClient.W(url);

        // A single JSON object is wrapped in brackets, so it is handled like a one-element array.
        if (respStr.Trim()[0] == '{')
        {
          respStr = "[" + respStr + "]";
        }

        // The builder is given this instance, so CheckPaging and OnResult here receive its
        // callbacks.
        jsonHandler.Q(this);

        jsonHandler.X(false);

        jsonHandler.cmn = true;

        jsonHandler.c("json");

        NameValueList aggregates = new NameValueList();

        // Walks the paired '#' lists that SelectRows wrote, index by index, so path i is always
        // matched with column name i.
        for (int index = 0; index < context.tL("aggregatexpaths"); index++)
        {
          aggregates.m(context.UO("aggregatexpaths", index), context.UO("aggregatenames", index));
        }

        jsonHandler.p(aggregates);

        if (!isById)
        {
          _elementMap = context.tx("elementMap");

          // The four paging fields under the element map prefix are given fixed __name__ keys.
          elementMappings.m(_elementMap + "pageNumber", "__pageNumber__");

          elementMappings.m(_elementMap + "pageSize", "__pageSize__");

          elementMappings.m(_elementMap + "totalCount", "__totalCount__");

          elementMappings.m(_elementMap + "totalPages", "__totalPages__");

          path = context.tx("jsonPath");
        }
      }
      else if (requesttype.Equals("POST"))
      {
        httpClient.F(JsonContentType);

        httpClient.v(context.tx("postdata"));

        respStr = httpClient.h(url);
      }
      else if (requesttype.Equals("PUT"))
      {
        httpClient.F(JsonContentType);

        httpClient.v(context.tx("postdata"));

        httpClient.c(url);

        respStr = httpClient.F();
      }
      else if (requesttype.Equals("DELETE"))
      {
        respStr = httpClient.R(url);
      }

      if (!isById)
      {
        ItemList<String> jsonPaths = new ItemList<String>();

        // jsonPath may list several paths joined by ';', and each one is prefixed with the element
        // map. Example: prefix 'x/' and 'a;b' give 'x/a' and 'x/b'.
        String[] arr = StringUtil.Li(path, ";");

        foreach (string s in arr)
        {
          jsonPaths.Add(_elementMap + s);
        }

        jsonHandler.J(respStr, elementMappings, jsonPaths, true);
      }
      else
      {
        jsonHandler.D(respStr, path);
      }
    }

    public string Describe()
    {
      TextBuilder builder = new TextBuilder();
      builder.bt("<rsb:info                     desc='Executes a request against Hubspot.'>");
      builder.bt("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      builder.bt("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      builder.bt("</rsb:info>");
      string info = builder.ToString();
      return info;
    }

    public void OnResult(IRecord a)
    {
    }
  }

  /// <summary>
  /// Runs the OAuth token exchange and saves the resulting tokens to the context.
  /// </summary>
  internal class OAuthAuthorizer : ICommand {
    public string Describe()
    {
      string info = "";

      return info;
    }

    /// <summary>
    /// Configures a client from the context values version, access_token_url, authorize_url,
    /// callbackurl and scope, plus fixed success and failure messages.
    /// </summary>
    public static OAuthClient CreateAuthenticator(IRequestContext a)
    {
      OAuthClient client = OAuthClient.hi(a);

      client.B(a.tx("version"));

      client.h(a.tx("access_token_url"));

      client.s(a.tx("authorize_url"));

      client.hk("Etrade Authorization Successful!");

      client.hW("Etrade Authorization Failed!");

      client.k(a.tx("callbackurl"));

      NameValueList parameters = new NameValueList();

      parameters.m("scope", a.tx("scope"));

      client.hh(parameters);

      client.hO("shouldEncryptSecret");

      return client;
    }

    /// <summary>
    /// Writes the three token outputs. string.Concat turns a null refresh token or expiry into ''.
    /// </summary>
    public static void SaveTokens(IRequestContext context, OAuthClient client)
    {
      context.UP("OAuthAccessToken", client.R());

      context.UP("OAuthRefreshToken", string.Concat(client.Z().o("refresh_token")));

      context.UP("ExpiresIn", string.Concat(client.Z().o("expires_in")));

      context.tE();
    }

    public void Execute(IRequestContext context)
    {
      OAuthClient client = CreateAuthenticator(context);

      string authMode = context.tx("AuthMode");

      // Any AuthMode other than 'WEB', including an empty one, passes 1 to OAuthHelper.L, and
      // 'WEB' passes 0.
      if (StringUtil.Lk(authMode) || !StringUtil.LJ(authMode, "WEB"))
      {
        OAuthHelper.L(client, context, true, 1);
      }
      else
      {
        OAuthHelper.L(client, context, true, 0);
      }

      SaveTokens(context, client);
    }
  }

  internal class OAuthLoginUrl : ICommand {
    public string Describe()
    {
      string info = "";

      return info;
    }

    /// <summary>
    /// Builds the login URL and writes it to the 'url' output. scope and grant_type are added only
    /// when set, and grant_type goes in as response_type.
    /// </summary>
    public void Execute(IRequestContext a)
    {
      OAuthClient client = OAuthClient.hi(a);

      client.B(a.tx("version"));

      client.s(a.tx("authorize_url"));

      if (!StringUtil.Lk(a.tx("scope")))
      {
        client.Z().m("scope", a.tx("scope"));
      }

      if (!StringUtil.Lk(a.tx("grant_type")))
      {
        client.Z().m("response_type", a.tx("grant_type"));
      }

      string loginUrl = OAuthHelper.I(client, a, true);

      a.UP("url", loginUrl);

      a.tE();
    }
  }

  /// <summary>
  /// Exchanges the context's refresh_token and saves the results through
  /// OAuthAuthorizer.SaveTokens, so refreshed tokens land under the same keys as the first
  /// authorization.
  /// </summary>
  internal class OAuthTokenRefresh : ICommand {
    public void Execute(IRequestContext context)
    {
      OAuthClient client = OAuthClient.hi(context);

      client.hO("shouldEncryptSecret");

      client.j("refresh");

      client.hp(context.tx("refresh_token"));

      OAuthHelper.L(client, context, true, 0);

      OAuthAuthorizer.SaveTokens(context, client);
    }

    public string Describe()
    {
      string info = "";

      return info;
    }

  }

  /// <summary>
  /// Error factory for this connector. Message templates are registered by their English text, and
  /// the throw sites supply the {0} argument, such as the unsupported operator.
  /// </summary>
  internal class ErrorMessages : ErrorFormatterBase {
    private TypeRegistry<string, String> messages = null;

    protected internal ErrorMessages()
    {
      messages = new TypeRegistry<string, String>();

      messages.W("Column {0} is required", "");

      messages.W("Operator {0} not supported", "");
    }

    public string LocalizeMessage(string code, string message)
    {
      string result = message;

      // Only codes equal to ErrorFactory.L are looked up in messages, and every other message is
      // returned unchanged.
      if (code.Equals(ErrorFactory.L))
      {
        string localized = messages.T(message);

        if (localized != null)
        {
          result = localized;
        }
      }

      return result;
    }

    public static ConnectorException CreateError(string code, string message, params object[] args)
    {
      ConnectorException error = ErrorFactory.A(Instance, code, message, args);

      return error;
    }

    /// <summary>
    /// A single shared instance is passed to ErrorFactory.A on every CreateError call.
    /// </summary>
    public static ErrorMessages Instance = new ErrorMessages();
  }
}
