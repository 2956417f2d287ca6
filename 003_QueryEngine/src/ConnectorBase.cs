/*
 * Shared setup and helpers for the command classes. Initialize must run first: it stores the
 * context, casts the connection and query settings, creates Request once and copies the connection
 * parameters and ApiKey into it, and builds Paginator only for aggregate, select, count and
 * distinct queries. ResolveRepeatXpath, MapFields and AppendQueryParameter then help subclasses
 * fill the request and map result names to columns.
 */
namespace QueryEngine {
internal class ConnectorBase {
/// <summary>
/// Ignores table and reads the xpath input from Context, so Initialize must have run; /json is used
/// when Hs holds for that input.
/// </summary>
public string ResolveRepeatXpath(string table) {
  string xpath = default(string);
  bool isEmpty = default(bool);
  isEmpty = MetadataHelper.Hs(Context.GetText("xpath"));
  if (!isEmpty) {
  xpath = Context.GetText("xpath");
  } else {
  xpath = "/json";
  }

  return  xpath;
}

/// <summary>
/// A second call reuses the existing Request. When parseQuery is true, the query is present and
/// Query.f() is false, any operation outside IsSupportedOperation's four throws MetadataException
/// and leaves Paginator unset.
/// </summary>
protected internal void Initialize(IHostContext context, bool parseQuery) {
  Context = context;
  Connection = (ITableStore)context.GetSetting("connection");
  QueryOperator operation = default(QueryOperator);
  bool skip = default(bool);
  skip = false == (Request  == null);
  if (!skip) {
  Request = context.CreateRequest();
  }
  ConnectionParams.AddConnectionParams(context, Request);
  MetadataHelper.z(context.GetRequest(), Request, false);
  Query = (CacheQuery)context.GetSetting("query");
  Request.SetParameter("ApiKey", Connection.GetStringSetting("ApiKey"));
  skip = !parseQuery || Query  == null || Query .f() ;
  if (!skip) {
  operation = Query .y();
  skip = !IsSupportedOperation(operation );
  if (!skip) {
  Paginator = new SearchQueryBuilder(Query .T());
  } else {
  throw new MetadataException("", "Unsupported operation");
  }
  }
}

private static bool IsSupportedOperation(QueryOperator operation) {
  bool supported = default(bool);
  bool matches = default(bool);
  matches = operation  == QueryOperator.Aggregate || operation  == QueryOperator.Select || operation  == QueryOperator.Count || operation  == QueryOperator.Distinct;
  if (!matches) {
  supported = false;
  } else {
  supported = true;
  }

  return  supported;
}

/// <summary>
/// Maps each column's lowercased attribute value to its name, skipping columns where Hs holds for
/// the value or HX matches it against the name; for example, value Headline on column Title gives
/// headline → Title.
/// </summary>
public ColumnOptions MapFields(IHostContext context, string attribute, string table) {
  ColumnInfo[] columns = null;
  columns = IntParser.C(context, table);
  ColumnOptions map = default(ColumnOptions);
  map = new ColumnOptions();
  foreach (ColumnInfo column in columns) {
  string name = column.x();
  bool skip = MetadataHelper.Hs(column.T(attribute)) || MetadataHelper.HX(column.T(attribute), name);
  if (!skip) {
  map.r(column.T(attribute).ToLower(), name);
  }
  }
  return  map;
}

/// <summary>
/// quoteMode 1 adds single quotes, 2 adds double quotes, and any other value leaves the text bare.
/// An existing name= pair keeps its key, and its value up to the next &amp; or the end of the URL
/// is replaced; otherwise the pair is appended after &amp; when the URL has ?, or after ? when it
/// does not. Example: (x?offset=10&amp;q=a, offset, 20, 0) replaces 10 with 20 passed through
/// MetadataHelper.HP.
/// </summary>
public static string AppendQueryParameter(string url, string name, string value, int quoteMode) {
  int start = default(int), end = default(int);
  string current = default(string);
  string prefix = default(string);
  bool found = default(bool);
  found = quoteMode  == 1;
  if (found) {
  value = "'" + value + "'";
  }
  found = quoteMode  == 2;
  if (found) {
  value = '"' + value + '"';
  }
  found = url.Contains(name + "=");
  if (found) {
  start = url.IndexOf(name + "=") + name.Length + 1;
  end = 0;
  for (int index = start; index < url.Length; index++) {
  if (url[index] == '&') {
  end = index;
  break;
  }
  }
  found = end == 0;
  if (found) {
  end = url.Length;
  }
  current = StringUtil2.q(url, start, end);
  url = MetadataHelper.j(url, name + "=" + current, name + "=" + MetadataHelper.HP(value));
  } else {
  found = url.Contains("?");
  if (found) {
  prefix =    url;
  string[] parts =  new string[5];
  parts[0] = prefix;
  parts[1] = "&";
  parts[2] = name;
  parts[3] = "=";
  parts[4] = MetadataHelper.HP(value);
  url = string.Concat(parts);
  } else {
  prefix =    url;
  string[] parts =  new string[5];
  parts[0] = prefix;
  parts[1] = "?";
  parts[2] = name;
  parts[3] = "=";
  parts[4] = MetadataHelper.HP(value);
  url = string.Concat(parts);
  }

  }
  return  url;
}

/// <summary>
/// Created by Initialize only while null; subclasses add their own parameters before handing it on.
/// </summary>
protected internal IRequestParameters Request = null;

protected internal IRequestParameters ResponseHeaders = null;

protected internal IHostContext Context = null;

protected internal ITableStore Connection = null;

protected internal CacheQuery Query = null;

/// <summary>
/// Set only when Initialize accepts a parsed query's operation; null otherwise.
/// </summary>
protected internal SearchQueryBuilder Paginator = null;
}
}
