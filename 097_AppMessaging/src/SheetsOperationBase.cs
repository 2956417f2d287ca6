/*
 * Shared helpers for the spreadsheet operations. Lookups fetch the spreadsheets feed and a
 * spreadsheet's worksheets feed and match entries by exact title. Builders produce Atom XML for
 * row, cell, batch-update and worksheet entries, and converters map between column letters and
 * numbers. Lookups chain: a missing feedlink is resolved by the spreadsheet-name search, and that
 * result is fetched to find the named worksheet. ResolveCellsFeedUrl also stores the matched
 * worksheet's counts and edit link in instance fields, so they reflect the last call on this
 * object.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Xml.Serialization;
namespace App.Messaging {
internal class SheetsOperationBase : ConnectorBase {
/// <summary>
/// RowCount, ColumnCount and EditUrl are set by ResolveCellsFeedUrl from the matched worksheet
/// entry and are left unchanged when no entry matches.
/// </summary>
public string RowCount = null;
public string ColumnCount = null;
public string EditUrl = null;
public SheetsOperationBase () {}
/// <summary>
/// AtomNamespace, GsxNamespace, GsNamespace and BatchNamespace supply the xmlns declarations of the
/// builders below, while BuildWorksheetEntryXml writes its namespaces as literals instead.
/// </summary>
public static string AtomNamespace = "http://www.w3.org/2005/Atom";
public static string GsxNamespace = "http://schemas.google.com/spreadsheets/2006/extended";
public static string GsNamespace = "http://schemas.google.com/spreadsheets/2006";
public static string BatchNamespace = "http://schemas.google.com/gdata/batch";
public static string GsxNamespaceDeclaration = "<ns prefix='gsx' name='http://ns.example/ns?GoogleOpsEx/v2/' />";
public static string FeedsBaseUrl = "https://spreadsheets.google.com/feeds/";
public static string ServiceName = "wise";
/// <summary>
/// Fetches the spreadsheets feed and scans entries 1 to count, since XPath positions start at 1.
/// Each exact, case-sensitive title match overwrites result, so the last matching spreadsheet wins
/// and "" is returned when none match.
/// </summary>
protected internal string FindSpreadsheetUrlByName (OperationContext context, string authToken) {
string name = context.we("name");
string url = FeedsBaseUrl + "spreadsheets/private/full";
string response = n(ConnectorBase.o, null, authToken, url, "3.0");
string result = "";
AtomFeedReader reader = new AtomFeedReader(context, response);
int count = reader.H("/feed/entry");
for (int index = 1;index <= count; index++) {
 string title = reader.F("/feed/entry[" + index + "]/title", (string) null);
 bool matches = title.Equals(name);
 if (matches) {
  result = reader.F("/feed/entry[" + index + "]/content", "src");
 }
}
return result;
}
/// <summary>
/// Returns the content src of the worksheet entry matched by sheetname. AddRowOperation and
/// FindRowEditUrl use this value as the worksheet's list feed URL.
/// </summary>
protected internal string GetWorksheetUrl (OperationContext context, string authToken) {
string url = FindWorksheetEntryUrl(context, authToken, false);
return url;
}
/// <summary>
/// Starts from feedlink and falls back to the name search; if that also yields nothing, the empty
/// value is returned at once without another request. The worksheets feed is then scanned for
/// titles equal to sheetname, with the last match winning. returnId chooses the entry's id over its
/// content src.
/// </summary>
protected internal string FindWorksheetEntryUrl (OperationContext context, string authToken, bool returnId) {
string feedLink = FormatHelpers.ll(context.we("feedlink"), "");
bool isEmpty = FormatHelpers.jY(feedLink);
if (isEmpty) {
 feedLink = FindSpreadsheetUrlByName(context, authToken);
 isEmpty = FormatHelpers.jY(feedLink);
 if (isEmpty) {
  return feedLink;
 }
}
string response = n(ConnectorBase.o, null, authToken, feedLink, "3.0");
string result = "";
string sheetName = context.we("sheetname");
AtomFeedReader reader = new AtomFeedReader(context, response);
int count = reader.H("/feed/entry");
for (int index = 1;index <= count; index++) {
 string title = reader.F("/feed/entry[" + index + "]/title", (string) null);
 bool matches = title.Equals(sheetName);
 if (matches) {
  if (returnId) {
   result = reader.F("/feed/entry[" + index + "]/id", (string) null);
  } else {
   result = reader.F("/feed/entry[" + index + "]/content", "src");
  }
 }
}
return result;
}
/// <summary>
/// Runs the same lookup as FindWorksheetEntryUrl but returns the matched worksheet's cells feed
/// link. As a side effect it stores that worksheet's row count, column count and edit link in the
/// fields.
/// </summary>
protected internal string ResolveCellsFeedUrl (OperationContext context, string authToken) {
string feedLink = FormatHelpers.ll(context.we("feedlink"), "");
bool isEmpty = FormatHelpers.jY(feedLink);
if (isEmpty) {
 feedLink = FindSpreadsheetUrlByName(context, authToken);
 isEmpty = FormatHelpers.jY(feedLink);
 if (isEmpty) {
  return feedLink;
 }
}
string response = n(ConnectorBase.o, null, authToken, feedLink, "3.0");
string result = "";
string sheetName = context.we("sheetname");
AtomFeedReader reader = new AtomFeedReader(context, response);
int count = reader.H("/feed/entry");
for (int index = 1;index <= count; index++) {
 string title = reader.F("/feed/entry[" + index + "]/title", (string) null);
 bool matches = title.Equals(sheetName);
 if (matches) {
  result = reader.F("/feed/entry[" + index + "]/link[@rel='http://schemas.google.com/spreadsheets/2006#cellsfeed']", "href");
  RowCount = reader.F("/feed/entry[" + index + "]/gs:rowCount", (string) null);
  ColumnCount = reader.F("/feed/entry[" + index + "]/gs:colCount", (string) null);
  EditUrl = reader.F("/feed/entry[" + index + "]/link[@rel='edit']", "href");
 }
}
return result;
}
/// <summary>
/// Builds the list feed URL from id, or from the worksheet lookup when jY(id) holds, and requests
/// one entry starting at the row number, which acts as a 1-based start index. For row 3 the query
/// is "?start-index=3&amp;max-results=1&amp;orderby=". The loop keeps the last entry's edit href,
/// or "" when the feed has no entries.
/// </summary>
protected internal string FindRowEditUrl (OperationContext context, string authToken) {
string id = context.we("id");
string url = "";
bool isEmpty = FormatHelpers.jY(id);
if (isEmpty) {
 url = GetWorksheetUrl(context, authToken);
} else {
 url = id.Replace("/worksheets/", "/list/") + "/private/full";
}
string result = "";
url = url + "?start-index=" + context.we("row") + "&max-results=1&orderby=";
string response = this.D(ConnectorBase.o, null, authToken, url);
AtomFeedReader reader = new AtomFeedReader(context, response);
int count = reader.H("/feed/entry");
for (int index = 1;index <= count; index++) {
 result = reader.F("/feed/entry[" + index + "]/link[@rel='edit']", "href");
}
return result;
}
/// <summary>
/// Writes one gsx element per key, named by the key and holding its value, inside an entry whose
/// default namespace is Atom. Both key and value pass through jI, so key "price" with value 5 gives
/// &lt;gsx:price&gt;5&lt;/gsx:price&gt;.
/// </summary>
public string BuildRowEntryXml (QueryParameters values) {
XmlBuilder builder = new XmlBuilder();
builder.wN("<?xml version='1.0' encoding='UTF-8'?>");
builder.wN("<entry " + " xmlns='" + AtomNamespace + "' xmlns:gsx='" + GsxNamespace + "'" + ">");
KeyEnumerator keys = values.A();
while (keys.wC()) {
 string key = (string) keys.wq();
 builder.wN("<gsx:" + FormatHelpers.jI(key) + ">" + FormatHelpers.jI(values.l(key).ToString()) + "</gsx:" + FormatHelpers.jI(key) + ">");
}
builder.wN("</entry>");
string xml = builder.ToString();
return xml;
}
/// <summary>
/// The cell URL serves both as the entry id and as its edit link href, and the gs:cell element
/// carries row, col and inputValue as attributes.
/// </summary>
public string BuildCellEntryXml (string cellUrl, string column, string row, string inputValue) {
XmlBuilder builder = new XmlBuilder();
builder.wN("<?xml version='1.0' encoding='UTF-8'?>");
builder.wN("<entry " + " xmlns='" + AtomNamespace + "' xmlns:gs='" + GsNamespace + "'" + ">\n");
builder.wN("<id>");
builder.wN(FormatHelpers.jI(cellUrl));
builder.wN("</id>\n");
builder.wN("<link rel=\"edit\" type=\"application/atom+xml\" href=\"" + FormatHelpers.jI(cellUrl) + "\"/>\n");
builder.wN("<gs:cell" +  " row='" + FormatHelpers.jI(row) + "'" + " col='" + FormatHelpers.jI(column) + "'" + " inputValue='" + FormatHelpers.jI(inputValue) + "'" + "/>\n");
builder.wN("</entry>\n");
string xml = builder.ToString();
return xml;
}
/// <summary>
/// Each element of cells is a QueryParameters holding row, col and value strings. Its URL is
/// feedUrl plus "/R{row}C{col}", so row "2", col "3" gives ".../R2C3" and the batch id "Row2
/// Column3". Row and column go into batch:id and gs:cell as given, and only the URLs and value pass
/// through jI. Every entry is an update, and the feed id is feedUrl itself.
/// </summary>
public string BuildBatchUpdateXml (string feedUrl, CellCollection cells) {
XmlBuilder builder = new XmlBuilder();
builder.wN("<?xml version='1.0' encoding='UTF-8'?>");
builder.wN("<feed" + " xmlns='" + AtomNamespace + "' xmlns:batch='" + BatchNamespace + "' xmlns:gs='" + GsNamespace + "'" + ">");
builder.wN("<id>");
builder.wN(FormatHelpers.jI(feedUrl));
builder.wN("</id>");
for (int index = 0;index < cells.j(); index++) {
 QueryParameters cell = (QueryParameters) cells.H(index);
 string row = (string) cell.l("row");
 string column = (string) cell.l("col");
 string value = (string) cell.l("value");
 string cellUrl = feedUrl + "/R" + row + "C" + column;
 builder.wN("<entry>");
 builder.wN("<batch:id>Row" + row + " Column" + column + "</batch:id>");
 builder.wN("<batch:operation type=\"update\"/>");
 builder.wN("<id>");
 builder.wN(FormatHelpers.jI(cellUrl));
 builder.wN("</id>");
 builder.wN("<link rel=\"edit\" type=\"application/atom+xml\" href=\"");
 builder.wN(FormatHelpers.jI(cellUrl));
 builder.wN("\"/>");
 builder.wN("<gs:cell" + " row='" + row + "'" + " col='" + column + "'" + " inputValue='" + FormatHelpers.jI(value) + "'" + "/>\n");
 builder.wN("</entry>");
}
builder.wN("</feed>");
string xml = builder.ToString();
return xml;
}
/// <summary>
/// The title element is written only on the hasTitle branch, while the rowCount and colCount
/// elements are always written.
/// </summary>
public string BuildWorksheetEntryXml (string title, string rowCount, string columnCount) {
XmlBuilder builder = new XmlBuilder();
builder.wN("<entry " + "xmlns=\"http://www.w3.org/2005/Atom\""
 + " " + "xmlns:gs=\"http://schemas.google.com/spreadsheets/2006\"" + ">");
bool hasTitle = !FormatHelpers.jY(title);
if (hasTitle) {
 builder.wN("<title>" + FormatHelpers.jI(title) + "</title>");
}
builder.wN("<gs:rowCount>" + FormatHelpers.jI(rowCount) + "</gs:rowCount>");
builder.wN("<gs:colCount>" + FormatHelpers.jI(columnCount) + "</gs:colCount>");
builder.wN("</entry>");
string xml = builder.ToString();
return xml;
}
/// <summary>
/// Concatenates every digit in the array wherever it appears, then parses the result, so "R12C3"
/// gives 123, not 12. With no digits, int.Parse receives "" and throws FormatException; a digit run
/// beyond int range throws OverflowException.
/// </summary>
public int ParseDigits (char[] characters) {
string digits = "";
for (int index = 0;index < characters.Length; index++) {
 bool isDigit = Char.IsDigit(characters[index]);
 if (isDigit) {
  digits = digits + characters[index];
 }
}
int number = int.Parse(digits);
return number;
}
/// <summary>
/// Reads letters as a base-26 number with A=1 and assumes uppercase, since 'A' is 65. "C" gives 3
/// and "AA" gives 1*26+1 = 27. Non-letters are skipped, so "AA12" also gives 27.
/// </summary>
public int ColumnLettersToNumber (char[] characters) {
int[] values = new int[characters.Length];
int result = 0;
int count = 0;
for (int index = 0;index < characters.Length; index++) {
 bool isLetter = Char.IsLetter(characters[index]);
 if (isLetter) {
  values[count] = ((int) characters[index]) - 64;
  count++;
 }
}
for (int position = 0;position < count; position++) {
 result = result + values[position] * (int) System.Math.Pow(26, count - (position + 1));
}
int number = result;
return number;
}
/// <summary>
/// A zero-based inverse of the letters: the input is incremented first, so 0 gives "A", 25 gives
/// "Z" and 26 gives "AA". That is one less than ColumnLettersToNumber returns for the same letters,
/// and -1 or below gives an empty string.
/// </summary>
public string NumberToColumnLetters (int number) {
StringBuilder letters = new StringBuilder();
number++;
while (number > 0) {
 letters.Insert(0, (char) (65 + (number - 1) % 26));
 number = (number - 1) / 26;
}
string result = letters.ToString();
return result;
}
}
}
