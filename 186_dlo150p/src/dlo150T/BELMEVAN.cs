/*
 * Runs a worksheet row query in one of two ways, chosen in oC by the visapilink input. On the
 * list-feed path, QueryListFeed settles on a feed URL from listfeed, rowid, id or the lookup e,
 * and adds paging, sort and filter parameters. It then passes this to the request call, and S
 * pushes each chunk of kind 1 through the SKB buffer into the GGC reader configured with etag,
 * rowlink and rowid mappings. dG reshapes a row's id and column-order attributes. On the
 * visualization path, QueryVisualization sends the query to that link, rewrites the reply with
 * QuoteJsonKeys, loads it into the yh parser and emits one result per table row.
 */
using System;
using System.Xml.XPath;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using dlo150T;

namespace dlo150T { 
internal class BELMEVAN : GFN, yU, NV, pZ { 
/// <summary>
/// If SKh.KO accepts visapilink, the list feed is queried. Otherwise QueryVisualization runs only
/// when KO rejects query, and QueryException is thrown when KO accepts it.
/// </summary>
public void oC ( SaO input ) { 
 
string  query; 
string  visApiLink; 
string  auth; 
  
 if (SKh . m ()) { 
SKh . Fs (input, null); 
} 
 ((SLy)this).C = input; 
 
query = input.ph ("query"); 
visApiLink = input.ph ("visapilink"); 
auth = this.l (input, GFN.O); 
 
 if (SKh . KO (visApiLink)) { 
QueryListFeed (input, query, auth); 
} else { 
 if (! SKh . KO (query)) { 
QueryVisualization (input, visApiLink, query, auth); 
} else { 
throw GFM . e ("QueryException", "The query string must be specified while visapilink is specified."); 
} 
} 
 
} 
  
/// <summary>
/// The feed URL is picked by precedence: listfeed first, then rowid, then id rewritten to its list
/// path, and last the result of e for the name, sheetname and feedlink inputs.
/// </summary>
private void QueryListFeed ( SaO input , string query , string auth ) { 
 
string  name; 
string  sheetName; 
string  reverse; 
string  orderBy; 
string  maxResults; 
string  start; 
string  id; 
string  rowId; 
string  listFeed; 
string  feedLink; 
string  feedUrl; 
 
  
name = input.ph ("name"); 
sheetName = input.ph ("sheetname"); 
reverse = input.ph ("reverse").ToLower (); 
orderBy = input.ph ("orderby"); 
maxResults = input.ph ("maxresults"); 
start = input.ph ("start"); 
id = input.ph ("id"); 
rowId = SKh . Fq (input.ph ("rowid"), ""); 
listFeed = input.ph ("listfeed"); 
feedLink = input.ph ("feedlink"); 
 
feedUrl = ""; 
 
 if (! SKh . KO (listFeed)) { 
feedUrl = listFeed; 
}else{ 
 if (! SKh . KO (rowId)) { 
feedUrl = rowId; 
}else{ 
 if (! SKh . KO (id)) { 
// An id ending in /worksheets/K/W becomes /list/K/W/private/full.
feedUrl = id.Replace ("/worksheets/", "/list/") + "/private/full"; 
}else{ 
 // The lookup through e is reached only when KO rejects sheetname and also rejects name or
 // feedlink.
 if (SKh . KO (sheetName) || (SKh . KO (name) && SKh . KO (feedLink))) { 
throw GFM . e ("QueryException", "You must specify (a) listfeed, (b) row Id, (c) Id, (d) both the name and sheetname, or (e) sheetname and feedlink."); 
}else{ 
feedUrl = e (input, auth); 
 // An unresolved lookup is reported as a missing spreadsheet or worksheet rather than sent as an
 // empty URL.
 if (SKh . KO (feedUrl)) { 
throw GFM . e ("QueryException", "The specified spreadsheet or worksheet cannot be found."); 
} 
} 
} 
} 
} 
 
 // The query string is added only while KO accepts rowid, so a URL taken from rowid is sent as
 // given. start and reverse are always added; orderby, max-results and sq are added only when KO
 // rejects them. Every value passes through SKh.Kg first.
 if (SKh . KO (rowId)) { 
feedUrl = feedUrl + "?start-index=" + SKh . Kg (start) + "&reverse=" + SKh . Kg (reverse); 
 if (! SKh . KO (orderBy)) { 
feedUrl = feedUrl + "&orderby=" + SKh . Kg (orderBy); 
} 
 if (! SKh . KO (maxResults)) { 
feedUrl = feedUrl + "&max-results=" + SKh . Kg (maxResults); 
} 
 if (! SKh . KO (query)) { 
feedUrl = feedUrl + "&sq=" + SKh . Kg (query); 
} 
} 
  
// The reader and buffer must exist before the request below, because S uses both as soon as data
// arrives.
reader  = new GGC (input); 
reader.H (this); 
reader.a (true); 
 
SJC  mappings = new SJC ();
// The three entry values map to the etag, rowlink and rowid outputs. While KO accepts the rowid
// input, paths are rooted at /feed/entry; otherwise they are rooted at /entry.
mappings.e ((SKh . KO (input.ph ("rowid")) ? "/feed" : "") + "/entry@etag", "etag");
mappings.e ((SKh . KO (input.ph ("rowid")) ? "/feed" : "") + "/entry/link@href", "rowlink");
mappings.e ((SKh . KO (input.ph ("rowid")) ? "/feed" : "") + "/entry/id'", "rowid");  
reader.a (mappings, (SKh . KO (input.ph ("rowid")) ? "/feed" : "") + "/entry", true); 
reader.e (true); 
 
buffer  = new SKB (); 
  
// this is passed as the last argument. Within this class the reader is fed only in S, which also
// records failures in error.
this.i (SNM . k, null, auth, feedUrl, "3.0", this); 
 
 // A Sah caught in S does not stop the request; it is kept in error and rethrown here, before
 // reader.O runs.
 if (error != null) { 
throw error; 
} 
reader.O (); 
 
} 
 
/// <summary>
/// The row gets ggl:rowid in place of ggl:id when KO rejects ggl:id. Each xml:repeatelementorder
/// value starting with gsx: is appended to ggl:columnorder through SIR.t, at the index just past
/// its first colon: 4 for gsx:price. pG is called after these changes.
/// </summary>
public void dG ( SaO input ) { 
 
Sxh  row = input.dM (); 
 
 if (! SKh . KO (row.GetAttr ("ggl:id"))) { 
row.SetAttr ("ggl:rowid" , row.GetAttr ("ggl:id")); 
row.ClearAttrs ("ggl:id"); 
} 
 
int  i = 0; 
while (i < row.GetAttrCount ("xml:repeatelementorder")) { 
 
 if (row.GetAttr ("xml:repeatelementorder", i).StartsWith ("gsx:") ) { 
string  element = row.GetAttr ("xml:repeatelementorder", i); 
row.AppendAttr ("ggl:columnorder" , SIR . t (element, element.IndexOf (":") + 1)); 
} 
i++; 
} 
input.pG (); 
 
} 
 
/// <summary>
/// The query goes through Kg as the tq parameter of the visualization link and is fetched with g.
/// Nothing is emitted when KO accepts the response.
/// </summary>
private void QueryVisualization ( SaO input , string visApiLink , string query , string auth ) { 
string  url; 
url = visApiLink + "&tq=" + SKh.Kg (query); 
 
string  response; 
response = g (SNM . k, null, auth, url); 
 
 if (! SKh . KO (response)) { 
response = SIR . R (response, 39, response.Length - 2); 
string  jsonText; 
jsonText = QuoteJsonKeys (response); 
 
// Any exception while parsing or emitting, including the status error raised below, is rethrown as
// an SKO with the raw response appended after a line break.
try { 
this.parser = new yh (); 
this . parser . a (true); 
this . parser . y ("CacheContent=true"); 
this . parser . y ("ReturnRawString=false"); 
this . parser . l (jsonText); 
string  status; 
// When SIR.c matches status against error, the first entry's message and detailed_message form the
// SKO text. Parser paths count items from 1, hence the c + 1 indexes below.
status = ReadJsonValue ("/json/", "status"); 
 if (SIR . c (status, "error")) { 
string  message; 
string  detail; 
message = ReadJsonValue ("/json/errors/[1]/", "message"); 
detail = ReadJsonValue ("/json/errors/[1]/", "detailed_message"); 
throw new SKO (message + ": " + detail); 
} 
this . parser . B ("/json/table/cols/"); 
SID  ids; 
ids = new SID (); 
int  colCount; 
colCount = this . parser . i (); 
string [] labels;
labels = new string[colCount]; 
// Labels lose all spaces before use in gsx: names, so Unit Price becomes UnitPrice. ids collects
// id:label pairs, each followed by a comma and a space.
for (int  c =0; c < colCount; c++) { 
labels[c] = ReadJsonValue ("/json/table/cols/[" + (c + 1) + "]/", "label").Replace (" ", ""); 
ids.Xp (ReadJsonValue ("/json/table/cols/[" + (c + 1) + "]/", "id") + ":" + labels[c] + ", "); 
} 
string  columnIds;
 // The end index ids.a() - 2 lines up with the two separator characters written after the last
 // pair. With no columns, the range 0 to 0 is used instead.
 if (ids.a () > 0) {
columnIds = SIR . g (ids, 0, ids.a () - 2); 
} else {
columnIds = SIR . g (ids, 0, 0); 
}
this . parser . B ("/json/table/rows/"); 
int  rowCount; 
rowCount = this . parser . i (); 
// Each column takes the formatted value f and falls back to the raw v when KO accepts f. Every
// column is emitted as gsx:label even when KO accepts its value, but only values KO rejects join
// content, as in A:5, B:x.
for (int  r =0; r < rowCount; r++) { 
SID  content; 
content = new SID (); 
for (int  c =0; c < labels.Length; c++) { 
string  value; 
value = ReadJsonValue ("/json/table/rows/[" + (r + 1) + "]/c/[" + (c + 1) + "]/","f"); 
 if (SKh . KO (value)) { 
value = ReadJsonValue ("/json/table/rows/[" + (r + 1) + "]/c/[" + (c + 1) + "]/","v"); 
} 
 if (! SKh . KO (value)) { 
content.Xp (labels[c] + ":" + value + ", "); 
} 
input.EA ("gsx:" + labels[c], value);  
} 
input.EA ("columnids", columnIds);  
string  contentText;
 if (content.a () > 0) {
contentText = SIR . g (content, 0, content.a () - 2); 
} else {
contentText = SIR . g (content, 0, 0); 
}
input.EA ("content", contentText);  
// Each row is handed to base.O with a title numbered from 1, after its gsx:, columnids and content
// values are set.
base.O ("Google worksheet query result " + (r + 1), null); 
} 
} catch (System.Exception ex) { 
throw new SKO (ex.Message + "\r\n" + response); 
} 
} 
} 
  
/// <summary>
/// Moves the parser to path plus name and reads the value there. If either call throws, the empty
/// string is returned, which lets a missing f fall back to v in the caller.
/// </summary>
private string ReadJsonValue ( string path , string name ) { 
string  value; 
value = ""; 
try { 
this.parser.B (path + name); 
value = this.parser.c (); 
} catch (System.Exception) { 
} 
string  result;
result = value; 
return result; 
} 
  
/// <summary>
/// Single quotes become double quotes, and [, becomes [ followed by an empty string and a comma, so
/// an array that opens with an empty slot gets a value. The parts SKh.FK gives for the comma each
/// go through AppendQuotedKey and are joined again with commas.
/// </summary>
private string QuoteJsonKeys ( string text ) { 
SID  sb; 
sb = new SID (); 
string [] parts;
parts = SKh . FK (text.Replace ("'", "\"").Replace ("[,", "[\"\","), ","); 
this.AppendQuotedKey (sb, parts[0]); 
for (int  i =1; i < parts.Length; i++) { 
sb.Xp (","); 
this.AppendQuotedKey (sb, parts[i]); 
} 
string  result;
result = sb.ToString (); 
return result; 
} 
  
private void AppendQuotedKey ( SID sb , string part ) { 
 
 // A part that KO accepts adds nothing, though the caller has already written the comma before it.
 if (SKh . KO (part)) { 
return ; 
} 
int  colon; 
int  quote; 
colon = part.IndexOf (":"); 
quote = part.IndexOf ("\""); 
 
 // A part holds an unquoted key when its first colon is past index 0 and no double quote comes
 // before it. The leading run of bracket characters is written first, and the slice from the first
 // non-bracket up to the colon is wrapped in double quotes. For {table:{cols: the key starts at
 // index 1 and the colon sits at 6, giving {"table": and a recursive call on {cols:, which gives
 // {"cols":. A part such as "A" is appended unchanged.
 if (colon > 0 && (quote < 0 ? true : quote > colon)) { 
for (int  i =0; i < colon; i++) { 
 if (this.IsBracket (part[i]) == false) { 
sb.Xp (SIR . R (part, 0, i)).Xp ("\"").Xp (SIR . R (part, i, colon)).Xp ("\"").Xp (":"); 
this.AppendQuotedKey (sb, SIR . t (part, colon + 1)); 
break; 
} 
} 
 
} else { 
sb.Xp (part); 
} 
} 
  
/// <summary>
/// True for exactly four characters: { } [ and ].
/// </summary>
private bool IsBracket ( char  c ) {
bool  result;
char  ch = c;
switch (ch) {
case '{': 
result = true; 
break; 
case '}': 
result = true; 
break; 
case '[': 
result = true; 
break; 
case ']': 
result = true; 
break; 
default: result = false ; 
break; 
} 
return result; 
} 
  
/// <summary>
/// These members have empty bodies; among the callbacks here, only S acts on what it receives.
/// </summary>
public void GL ( int  code , string  text ) { 
} 
  
public void GW ( string  name , int  code , string  text ) { 
} 
  
public void GM ( int  code , string  text ) { 
} 
  
public void on ( int  code ) { 
} 
  
public void GC ( int  code , string  text ) { 
} 
  
public void Gz ( string  name , string  value ){ 
} 
  
public void rb ( string  text , bool [] flags ) { 
} 
  
public void h ( byte [] data , string  name , string  value , string  text , bool [] flags ) { 
} 
  
public void oY ( string  text ) { 
} 
  
public void o ( string  first , string  second , string  third , string  fourth , string  fifth , bool  flag ) { 
} 
  
public void oW ( int  code ) { 
} 
  
public void GF ( string  name , int  code , string  text ) { 
} 
  
/// <summary>
/// Only chunks of kind 1 are used: each goes into buffer through N, and the buffer's B result is
/// handed to reader.B. Other kinds are ignored. A Sah is kept in error instead of propagating, for
/// QueryListFeed to rethrow after the request.
/// </summary>
public void S ( int  kind , long offset , int  length , byte [] data ) { 
 
 if (kind == 1) { 
try { 
buffer.N (data); 
reader.B (buffer.B ()); 
} catch (Sah ex) { 
error = ex; 
} 
} 
 
} 
  
/// <summary>
/// Builds the operation's description markup, listing inputs and then outputs, with shared SNM and
/// GFN fragments spliced in between.
/// </summary>
public string uQ () { 
SID  info; 
info = new SID (); 
info.Xp ("<rsb:info desc=\'Query rows in a Google worksheet.\'>"); 
info.Xp (SNM.V); 
info.Xp (GFN.t); 
info.Xp (SNM.m); 
info.Xp (SNM.T); 
info.Xp (SNM.csw); 
info.Xp (SNM.csz); 
info.Xp (SNM.cta); 
info.Xp ("<input name=listfeed      desc=\'The listfeed of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. If you know the listfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.\'/>"); 
info.Xp ("<input  name=name         desc=\'The spreadsheet name.\' />");
info.Xp ("<input  name=sheetname    desc=\'The worksheet name.\'  default=\'sheet1\' />");
info.Xp ("<input  name=id           desc=\'The ID of the worksheet that you are searching. This can be obtained from the googleSheetListWorksheets operation. If you know the feed link, enter it to avoid the extra trips to the server. If left empty, both the spreadsheet and worksheet names or visapilink are required.\'/>"); 
info.Xp ("<input  name=rowid        desc=\'The ID of the row in the worksheet that you are searching.\'/>");
info.Xp ("<input  name=visapilink   desc=\'The Google visualization API link for the worksheet. This can be obtained from the googleSheetListWorksheets operation. If visapilink is specified, you can query sheets by similar SQL language and the query string must be specified.\'/>");
info.Xp ("<input  name=query        desc=\'The query string that specifies the columns to query, the binary operators and the values. Supported binary operators include; &apos;=&apos;, &apos;&lt;&gt;&apos;, &apos;&lt;&apos;, &apos;&gt;&apos;, &apos;and&apos; and &apos;or&apos;. Leave it empty to get all rows. If visapilink is specified. This must be specified and you can query sheets by similar SQL language. e.g. \"select *\", \"select A, B where A = 100\". You can get columns by specifying column id, e.g. \"A\", \"B\", \"C\", \"D\"... or \"*\". More language detail you can obtain from \"http://code.google.com/apis/chart/interactive/docs/querylanguage.html\".\' />"); 
info.Xp ("<input  name=start        desc=\'The index of the first result to return.\' default=\'1\' />"); 
info.Xp ("<input  name=reverse      desc=\'Enter &apos;TRUE&apos; if you want results sorted in descending order by row number. Otherwise, they will be returned in ascending order.\' default=\'FALSE\' values=\'FALSE,TRUE\' />"); 
info.Xp ("<input  name=orderby      desc=\'Enter column name if you want results ordered by that column. By default, results are returned in the same order as they appear in the worksheet.\' />"); 
info.Xp (SNM.G); 
info.Xp ("<output name=content      desc=\'The contents of the row (expect the first column).\'/>"); 
info.Xp ("<output name=rowlink      desc=\'The link for the particular row. This can be used for updating/deleting the row.\'/>"); 
info.Xp ("<output name=title        desc=\'The contents of the first column of the row.\'/>"); 
info.Xp ("<output name=updated      desc=\'Date and time the row was last updated.\'/>"); 
info.Xp ("<output name=columnids    desc=\'Each column id and column label [id:label]. This only be output when the visapilink is specified.\'/>"); 
info.Xp ("<output name=columnOrder# desc=\'List of columns in order that the appear in the spreadsheet.\' />"); 
info.Xp ("<output name=gsx:*        desc=\'Other output determined by the column headers in the worksheet.\'/>"); 
info.Xp ("</rsb:info>"); 
string  result;
result = info.ToString (); 
return result; 
} 
 
public static string cur = "sheetquery";
 
/// <summary>
/// buffer and reader are created anew by each QueryListFeed call and used by S. error holds the Sah
/// that S caught, and parser is replaced on each visualization query.
/// </summary>
private SKB  buffer = null; 
private GGC  reader = null; 
private Sah  error = null; 
private yh  parser; 
} 
} 
