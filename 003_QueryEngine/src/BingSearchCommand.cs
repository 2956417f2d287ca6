/*
 * Runs one request for the search connector and turns its JSON reply into rows. Execute reads url,
 * limit, resultsSoFar and the table name from the host context, sends the request only for GET,
 * and hands the body to the parser object after passing this instance to parser.I. The search
 * table's body is parsed four times, once per section path, and sectionRowCount and parser.s() are
 * reset between passes; other tables use the XPathsN inputs. HandlePaging checks the running total
 * against limit and MaxResults, may write a rows@next marker in the form SelectCommand.Execute
 * reads, and calls Finish for rows within range.
 */
using System;

namespace QueryEngine {
internal class BingSearchCommand :  IValueReader,IQueryExecutor2,IResultHandler {
/// <summary>
/// Created anew by each Execute; HandlePaging reads parser.s().h() from it, so Execute must run
/// before HandlePaging.
/// </summary>
private Rq parser;

/// <summary>
/// Counts HandlePaging calls within the current section and is reset before each section, while
/// rowCount keeps counting across all of them.
/// </summary>
private int sectionRowCount;

/// <summary>
/// Sends only when MetadataHelper.HX matches method against "get", and then returns the reply of
/// http.l(url); otherwise it returns an empty string. A MetadataException from the call is rethrown
/// as one with code 500 and the text of http.s().
/// </summary>
private string SendRequest(Rv http, string url, string method) {
  string response = "";
  string result = default(string);
  try
  {
  bool skip = false;
  skip = !MetadataHelper.HX(method, "get");
  if (!skip) {
  response = http.l(url);
  }

  }
  catch (MetadataException)
  {
  throw new MetadataException("500", http.s());
  }
  result = response;
  return  result;
}

/// <summary>
/// Calls whose running total rowCount + resultsSoFar exceeds a set limit (-1 means none) or
/// MaxResults produce no output. The search tables base the marker on sectionRowCount and write it
/// only in the WebPages section or the websearch table; other tables base it on rowCount and write
/// it only at row 100.
/// </summary>
public void HandlePaging(IHostContext context) {
  this.rowCount++;
  bool condition = false;
  condition = !MetadataHelper.HX(tableName, "search") && !MetadataHelper.HX(tableName, "websearch");
  if (!condition) {
  sectionRowCount++;
  // Example: with limit 10 and resultsSoFar 8, rowCount 1 and 2 pass, while at rowCount 3 the
  // total 11 exceeds 10 and the call ends without Finish.
  condition = this.rowCount + this.resultsSoFar > this.limit && this.limit != -1 || this.rowCount + this.resultsSoFar > MaxResults;
  if (!condition) {
  condition = parser.s().h() != sectionRowCount || !MetadataHelper.HX(this.searchType, "WebPages") && !MetadataHelper.HX(tableName, "websearch");
  if (!condition) {
  // With limit -1 this test always passes; with a positive limit it passes only while the total is
  // below it, and limit 0 never passes. Example: websearch, limit 50, resultsSoFar 0, rowCount =
  // sectionRowCount = h() = 20 stores url|20.
  condition = (this.limit <= 0 || this.rowCount + this.resultsSoFar >= this.limit) && !(this.limit == -1);
  if (!condition) {
  condition = parser.s().h() == 0;
  if (!condition) {
  // Overwrites any earlier marker; SelectCommand turns the stored count into the offset parameter
  // of the next URL.
  context.SetText(nextPageKey, url + "|" + (sectionRowCount + this.resultsSoFar));
  }
  }
  }
  condition = this.limit <= -1 || !(this.rowCount + this.resultsSoFar > this.limit);
  if (!condition) {
  return;
  }
  condition = !MetadataHelper.HX(tableName, "search");
  if (!condition) {
  context.GetParameters().SetParameter("SearchType", this.searchType);
  }
  context.Finish();
  }
  } else {
  condition = this.rowCount + this.resultsSoFar > this.limit && this.limit != -1 || this.rowCount + this.resultsSoFar > MaxResults;
  if (!condition) {
  condition = !(parser.s().h() == this.rowCount);
  if (!condition) {
  // Example: limit -1, resultsSoFar 200, rowCount 100 and h() equal to 100 store url|300; with
  // limit -1 a marker is written at row 100 only.
  condition = (this.limit <= 0 || this.rowCount + this.resultsSoFar >= this.limit) && (this.limit != -1 || this.rowCount > 100);
  if (!condition) {
  condition = !(this.rowCount == 100);
  if (!condition) {
  context.SetText(nextPageKey, url + "|" + (this.rowCount + this.resultsSoFar));
  }
  }
  }
  condition = this.limit <= -1 || !(this.rowCount + this.resultsSoFar > this.limit);
  if (!condition) {
  return;
  }
  context.Finish();
  }
  }
}

/// <summary>
/// -1 by default, meaning no limit; replaced by the limit input when one is given.
/// </summary>
private int limit = -1;

/// <summary>
/// Incremented on every HandlePaging call and never reset, so for the search table it spans all
/// four sections.
/// </summary>
private int rowCount = 0;

private int resultsSoFar = 0;

private string url = "";

private string searchType = "";

private SequenceView<string[]> results = new SequenceView<string[]>();

/// <summary>
/// The same key SelectCommand.Execute reads to resume paging.
/// </summary>
private string nextPageKey = "rows@next";

/// <summary>
/// requesttype must be set, since Equals is called on it; for any type other than GET, no request
/// is sent, the parser is not configured and it receives an empty body.
/// </summary>
public void Execute(IHostContext context) {
  Rv http = new Rv(context.GetRequest());
  http.n(JsonContentType);
  this.url = context.GetText("url");
  tableName = context.GetText("query:table");
  sectionRowCount = 0;
  http.l("Ocp-Apim-Subscription-Key", context.GetText("ApiKey"));
  string requestType = null;
  requestType = context.GetText("requesttype");
  string response = null;
  response = "";
  this.parser = new Rq(context);
  bool condition = false;
  condition = requestType.Equals("GET");
  if (condition) {
  condition = !MetadataHelper.Hs(context.GetText("limit"));
  if (condition) {
  // int.Parse throws FormatException when limit is not a whole number.
  this.limit = int.Parse(context.GetText("limit"));
  }
  condition = !MetadataHelper.Hs(context.GetText("resultsSoFar"));
  if (condition) {
  this.resultsSoFar = int.Parse(context.GetText("resultsSoFar"));
  }
  response = this.SendRequest(http, this.url, "GET");
  // A single JSON object is wrapped in brackets, so the parser always gets an array; an empty or
  // all-whitespace reply makes the [0] index throw IndexOutOfRangeException.
  condition = response.Trim()[0] == '{';
  if (condition) {
  response = "[" + response + "]";
  }
  this.parser.I(this);
  this.parser.l(false);
  this.parser.Q = true;
  this.parser.D("json");
  ColumnOptions aggregates = new ColumnOptions();
  for (int index = 0; index < context.GetCount("aggregatexpaths"); index++) {
  aggregates.r(context.GetTextAt("aggregatexpaths", index).ToLower(), context.GetTextAt("aggregatenames", index).ToLower());
  }
  this.parser.a(aggregates);
  }
  int xpathIndex = 1;
  condition = MetadataHelper.HX(tableName, "search");
  if (!condition) {
  ResultList<string> xpaths = null;
  xpaths = new ResultList<string>();
  // Reads XPaths1, XPaths2 and so on until Hs holds for the next one, so a gap ends the list.
  while (!MetadataHelper.Hs(context.GetText("XPaths" + xpathIndex)))
  {
  xpaths.Add(context.GetText("XPaths" + xpathIndex));
  xpathIndex++;
  }

  this.parser.g(response, null, xpaths, true);
  } else {
  ResultList<string> sections = null;
  sections = new ResultList<string>();
  sections.Add("/json/images/value");
  this.searchType = "Images";
  this.parser.g(response, null, sections, true);
  sectionRowCount = 0;
  this.parser.s().Clear();
  sections = new ResultList<string>();
  sections.Add("/json/videos/value");
  this.searchType = "Videos";
  this.parser.g(response, null, sections, true);
  sectionRowCount = 0;
  this.parser.s().Clear();
  sections = new ResultList<string>();
  sections.Add("/json/news/value");
  this.searchType = "News";
  this.parser.g(response, null, sections, true);
  sectionRowCount = 0;
  this.parser.s().Clear();
  sections = new ResultList<string>();
  sections.Add("/json/webPages/value");
  // WebPages comes last and is the only section in which HandlePaging can write a marker for the
  // search table.
  this.searchType = "WebPages";
  this.parser.g(response, null, sections, true);
  }

}

private string tableName = "";

public void ProcessBatch(ResultList<IRequestParameters> batch) {}

public string GetDescription() {
  SqlBuilder info = new SqlBuilder();
  info.eW("<rsb:info                     desc='Executes a request against Bing.'>");
  info.eW("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
  info.eW("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
  info.eW("</rsb:info>");
  return info.ToString();
}

public void ApplyResult(IRequestParameters result) {}

/// <summary>
/// Caps rowCount + resultsSoFar at 1000 whatever the limit is.
/// </summary>
private static int MaxResults = 1000;

public static readonly string JsonContentType = "application/json";
public static int DefaultTimeout = 15;
}
}
