/*
 * Runs a select over the Bing search tables. After ConnectorBase.Initialize, Execute builds the
 * request URL from the rows@next marker or from Paginator, and fills the parameters that
 * BingSearchCommand.Execute reads. It then invokes that command with itself as result handler.
 * ApplyResult writes the mirrored inputs and each mapped result column into the context and
 * finishes the row. Execute must run first, since it sets Selection and mirroredInputs.
 */
namespace QueryEngine {
internal class SelectCommand :  ConnectorBase,IValueReader,IResultHandler {
internal ColumnOptions Selection;

/// <summary>
/// Pairs of column name and input value, copied into every output row by ApplyResult.
/// </summary>
private SequenceView<string[]> mirroredInputs;

public void Execute(IHostContext context) {
  string nextPageKey = null;
  nextPageKey = "rows@next";
  mirroredInputs = new SequenceView<string[]>();
  Initialize(context, true);
  SelectQuery select = null;
  // Initialize also accepts aggregate, count and distinct queries, but this cast requires
  // Query.T() to be a SelectQuery, or it throws InvalidCastException.
  select = (SelectQuery)Query .T();
  string table = null;
  table = select.I().ToLower();
  int limit = 0;
  limit = select.E();
  DescriptorCollection descriptors = null;
  descriptors = IntParser.l(context, table);
  Paginator.SetResolver(descriptors);
  int resultsSoFar = 0;
  string url = null;
  url = "";
  bool hasNextPage = false;
  // BingSearchCommand writes this marker as url + "|" + count. The parts come from Hw with "|",
  // parts[1] must parse as an int, and the URL gets offset set to it; for example, a count of 50
  // gives offset=50.
  hasNextPage = !MetadataHelper.Hs(Context.GetText(nextPageKey));
  if (hasNextPage) {
  string[] parts = null;
  parts = MetadataHelper.Hw(Context.GetText(nextPageKey), "|");
  resultsSoFar = int.Parse(parts[1]);
  url = parts[0];
  url = AppendQueryParameter(url, "offset", "" + resultsSoFar, 0);
  } else {
  // Without a marker, the path and query from Paginator.Build are appended to the fixed v5.0 base.
  url = "https://api.cognitive.microsoft.com/bing/v5.0/" + Paginator.Build();
  }

  // These names are the ones BingSearchCommand.Execute reads; requesttype must be GET for a
  // request to be sent.
  Request.SetParameter("tablename", table);
  Request.SetParameter("query:table", table);
  Request.SetParameter("sysresults", "TRUE");
  Request.SetParameter("repeatElementXpath", ResolveRepeatXpath(table));
  Request.SetParameter("connectionobject", Connection.GetStringSetting("connectionobject"));
  Request.SetParameter("url", url);
  Request.SetParameter("resultsSoFar", "" + resultsSoFar);
  Request.SetParameter("limit", limit .ToString());
  Request.SetParameter("requesttype", "GET");
  ColumnInfo[] columns = null;
  columns = descriptors.GetAllDescriptors();
  // Keys are lowercased other:selectname values, and ApplyResult looks result names up among them.
  Selection = MapFields(Context, "other:selectname", table);
  foreach (ColumnInfo column in columns) {
  // A column is mirrored only when Hs holds for neither its input text nor its
  // other:IsMirrorOutput attribute.
  if (!(MetadataHelper.Hs(context.GetText(column.x())) || MetadataHelper.Hs(column.T("other:IsMirrorOutput"))))
  mirroredInputs.Add(new string[] { column.x(), context.GetText(column.x()) });
  }
  Context.InvokeWithHandler(new BingSearchCommand(), Request, this);
}

public string GetDescription() {
  SqlBuilder info = new SqlBuilder();
  info.eW("<rsb:info                     desc='Executes a request against Hubspot.'>");
  info.eW("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
  info.eW("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
  info.eW("</rsb:info>");
  return info.ToString();
}

/// <summary>
/// Writes the mirrored inputs first, then the first value of each result name found in Selection
/// under its mapped column, then calls Finish; names not in Selection are dropped.
/// </summary>
public void ApplyResult(IRequestParameters result) {
  for (int index = 0; index < mirroredInputs.r(); index++) {
  string[] entry = null;
  entry = mirroredInputs.T(index);
  Context.SetText(entry[0], entry[1]);
  }
  string[] names = null;
  names = result.GetNames();
  foreach (string name in names) {
  bool selected = false;
  selected = Selection.ContainsKey(name);
  if (selected) {
  Context.SetText((string)Selection.a(name), result.GetTextAt(name, 0));
  }
  }
  Context.Finish();
}
}
}
