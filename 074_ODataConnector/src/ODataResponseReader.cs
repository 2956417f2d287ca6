/*
 * Turns an OData response body, in Atom/XML or JSON, into rows on the action context.
 * ProcessPayload picks the format from its second argument, reads key and expand settings from the
 * context, then passes this handler and the body to XmlScanner or JsonReader. Callbacks track a
 * '/'-joined currentPath and gather text into currentValue, and when a property ends they write
 * keyed values into currentRow. Finished rows are held in a list and handed to new context rows,
 * together with any count, only after parsing succeeds. Failures are stored in error and rethrown,
 * with any service error text, once parsing ends.
 */
using System;
using System.Data.Odbc;

namespace ODataConnector {
internal class ODataResponseReader : ODataService, IXmlHandler, IJsonHandler {
// Fields
private String[] expandedNames;
internal XmlParser XmlScanner = new XmlParser();
internal JsonTokenizer JsonReader = new JsonTokenizer();
private String payloadFormat = "";
/// <summary>
/// Text of the property being read; for a collection property it accumulates a JSON list or XML
/// element markup until AddProperty closes it.
/// </summary>
private String currentValue = "";
/// <summary>
/// Path where entries begin, such as /feed/entry or /json/d/results; link and properties paths are
/// checked relative to it.
/// </summary>
private String entryPath = "";
private String currentPath = "";
/// <summary>
/// Path of the current property container; GetPropertyName builds names from the part of the path
/// below it.
/// </summary>
private String propertiesPath = "";
private String propertyType = "";
private String inlineName = "";
/// <summary>
/// Read under the name "null" at each XML element start; the value "true" makes AddProperty skip
/// the value.
/// </summary>
private String nullAttribute = "";
private String inlineProperty = "";
/// <summary>
/// Key URL built in AddProperty as tableHref(key=value,...); on the JSON path ")" is added when the
/// entry is committed.
/// </summary>
private String entryId = "";
private String tableHref = "";
/// <summary>
/// Service error text, one line per message part; when set, it is thrown in preference to the
/// stored exception.
/// </summary>
private String errorMessage = "";
/// <summary>
/// Path of the open collection property; while it is nonempty, element values are appended instead
/// of replacing currentValue.
/// </summary>
private String collectionPath = "";
private DescriptionBuilder inlineBuffer = new DescriptionBuilder();
private Exception error = null;
/// <summary>
/// True from the XML properties container start until the m:properties end; depth and propertyName
/// are tracked only during this span.
/// </summary>
private bool inProperties = false;
/// <summary>
/// Set once an entry has content, so the next entry start or the end of parsing commits the row.
/// </summary>
private bool hasPendingEntry = false;
private bool inInline = false;
/// <summary>
/// True after a JSON property name has been written into inlineBuffer and before that property
/// ends; a nested name seen in this state opens a new object.
/// </summary>
private bool propertyOpen = false;
/// <summary>
/// -1 means no count was seen; a value of 0 or more is written to every output row as odata:count.
/// </summary>
private int totalCount = -1;
/// <summary>
/// Names of enclosing inline JSON properties, so that their ends close the matching object with
/// "},".
/// </summary>
private EntryEnumerable<String> inlineStack = new EntryEnumerable<String>();
/// <summary>
/// Filled only when keynames and keytypes have the same number of entries; keyTypes holds the type
/// at the same index.
/// </summary>
private EntryEnumerable<String> keyNames = new EntryEnumerable<String>();
private EntryEnumerable<String> keyTypes = new EntryEnumerable<String>();
/// <summary>
/// Property names declared with a #Collection(...) type, added by SetPropertyType.
/// </summary>
private EntryEnumerable<String> collectionNames = new EntryEnumerable<String>();
public bool IsRootFeed = false;
public bool IsCollectionRoot = false;
public String FormatName = "";
/// <summary>
/// Completed rows, handed to the context only after parsing ends without error.
/// </summary>
private EntryEnumerable<ConnectionInfo> rows = new EntryEnumerable<ConnectionInfo>();
private ConnectionInfo currentRow = null;
/// <summary>
/// -1 outside properties, 0 for a direct property and higher for nested ones, whose names are
/// joined with '_'.
/// </summary>
private int depth = -1;
private String propertyName = "";
// Constructors
public ODataResponseReader(ActionContext a) {
this.Context = a;
this.currentRow = this.Context.TW();
}
// Methods
public void ProcessPayload(String str,String str2) {
this.tableHref = this.Context.TJ( "tablehref");
if( !PayloadUtil.IB( this.tableHref) && this.tableHref.EndsWith( "/")) {
this.tableHref = StringUtil.H( this.tableHref, 0, this.tableHref.Length - 1);
}
// A second argument containing "json" in any letter case selects JSON; null or any other value
// selects XML.
if( str2 != null && str2.ToLower().Contains( "json")) {
this.payloadFormat = "JSON";
}
else {
this.payloadFormat = "XML";
}
if( this.payloadFormat.ToUpper().Equals( "XML") == false) {
if( this.payloadFormat.Equals( "JSON") == false) {
throw new ScriptException( "500", "Formats other than XML, Atom, or JSON are not supported at this time.");
}
else {
if( this.FormatName.Equals( "")) {
this.FormatName = "json";
}
if( !PayloadUtil.IB( this.Context.TJ( "keynames"))) {
String[] keyNameArray = PayloadUtil.XH( this.Context.TJ( "keynames"), ',');
String[] keyTypeArray = PayloadUtil.XH( this.Context.TJ( "keytypes"), ',');
// When the two lists differ in length, both key lists stay empty, so no entry id is ever built.
if( keyNameArray.Length == keyTypeArray.Length) {
for( int index = 0; index < keyNameArray.Length; ++index) {
this.keyNames.Add( keyNameArray[index]);
this.keyTypes.Add( keyTypeArray[index]);
}
}
}
if( !PayloadUtil.IB( this.Context.TJ( "expand"))) {
String jsondocument = this.Context.TJ( "expand");
// Each pass rebuilds the text from the part before '(' and, when ')' is not the last character,
// the part after ')'; the loop ends once no '(' remains beyond position 0.
while( jsondocument.IndexOf( '(') > 0) {
String str3 = StringUtil.H( jsondocument, 0, jsondocument.IndexOf( '('));
String str4 = "";
int closeIndex = jsondocument.IndexOf( ')');
if( closeIndex > str3.Length && closeIndex < jsondocument.Length - 1) {
str4 = StringUtil.H( jsondocument, closeIndex + 1, jsondocument.Length);
}
jsondocument = str3 + str4;
}
this.expandedNames = PayloadUtil.XH( jsondocument, ',');
}
else {
this.expandedNames = new String[ 0];
}
this.JsonReader.a( this);
this.JsonReader.V( false);
this.JsonReader.w( str);
// An entry still pending at the end of JSON input is committed here, after its id has been closed
// with ")".
if( this.hasPendingEntry) {
if( !PayloadUtil.IB( this.entryId)) {
this.entryId = this.entryId + ")";
AddValue( "entry", "id", this.entryId);
this.entryId = "";
}
CommitRow();
}
if( this.error != null) {
// Collected service text takes priority; otherwise a ScriptException passes through unchanged and
// any other exception is wrapped with code "500".
if( !PayloadUtil.IB( this.errorMessage)) {
throw new ScriptException( "500", this.errorMessage);
}
if( this.error is ScriptException) {
throw ( ScriptException) this.error;
}
else {
throw new ScriptException( "500", PayloadUtil.Vk( this.error));
}
}
}
}
else {
if( this.FormatName.Equals( "")) {
this.FormatName = "xml";
}
this.XmlScanner.m( this);
this.XmlScanner.Y( false);
this.XmlScanner.N( false);
this.XmlScanner.hf( str);
if( this.hasPendingEntry) {
CommitRow();
}
if( this.error != null) {
if( !PayloadUtil.IB( this.errorMessage)) {
throw new ScriptException( "500", this.errorMessage);
}
if( this.error is ScriptException) {
throw ( ScriptException) this.error;
}
else {
throw new ScriptException( "500", PayloadUtil.Vk( this.error));
}
}
}
// Reached only when both parse paths finished without error; each stored row gets odata:count
// whenever a count was parsed.
for( int index = 0; index < this.rows.X(); ++index) {
ConnectionInfo propertyblock = this.Context.TD();
propertyblock.gM( this.rows.m( index));
if( this.totalCount >= 0) {
propertyblock.kg( "odata:count", this.totalCount + "");
}
this.Context.Tg();
}
return;
}

public void OnDocumentType(String str) {
return;
}

public void OnComment(String str) {
return;
}

public void OnEntityReference(int i,String str) {
return;
}

public void OnAttributeList(String str,String[] strArray) {
return;
}

public void OnWhitespace(String str) {
return;
}

public void OnPropertyName(String str) {
return;
}

public void OnCharacters(String str) {
return;
}

public void OnProcessingInstruction(String str,String str2) {
return;
}

public void OnNamespaceDeclaration(String str,String str2) {
return;
}

public void OnStartElement(String str,String str2,String str3,bool flag) {
// Inside properties, depth counts the nesting and nested names are joined with '_': Address
// followed by City gives Address_City.
if( this.inProperties == false) {
this.currentPath = this.currentPath + "/" + this.StripPrefix( str3);
}
else {
this.currentPath = this.currentPath + "/" + this.StripPrefix( str3);
this.depth++;
if( this.depth > 0) {
this.propertyName = this.propertyName + "_" + this.StripPrefix( str3);
}
else {
this.propertyName = this.StripPrefix( str3);
}
}
// Any of these error message paths marks the response as failed; OnValueBytes collects the message
// text.
if( this.currentPath.Equals( "/error/message") || this.currentPath.Equals( "/error/innererror/message") || this.currentPath.Equals( "/entry/content/properties/error/message") || this.currentPath.Equals( "/entry/content/properties/error/innererror/message")) {
if( this.error == null) {
this.error = new Exception();
}
}
// Outside a collection, each element starts with empty text; inside one, element values keep
// accumulating.
if( this.collectionPath.Equals( "")) {
this.currentValue = "";
}
// An Atom next link is stored in the meta group as nextpage on the current row.
if( this.currentPath.Equals( "/feed/link") && this.XmlScanner.hp( "rel").Equals( "next") && !PayloadUtil.IB( this.XmlScanner.hp( "href"))) {
AddValue( "meta", "nextpage", PayloadUtil.Ir( this.XmlScanner.hp( "href")));
}
else {
// A new entry first commits the previous one and then records this entry's etag attribute.
if( this.currentPath.Equals( "/feed/entry") || this.currentPath.Equals( "/entry") || this.currentPath.Equals( "/inline/feed/entry") || this.currentPath.Equals( "/inline/entry")) {
this.entryPath = this.currentPath;
if( this.hasPendingEntry) {
this.CommitRow();
this.hasPendingEntry = false;
}
this.AddValue( "entry", "entry@etag", this.XmlScanner.hp( "etag"));
}
}
if( !PayloadUtil.IB( this.entryPath)) {
// A link's title names the inline content that may follow, and an inline element under the link
// starts copying raw markup into inlineBuffer.
if( this.currentPath.Equals( this.entryPath + "/link")) {
this.inlineName = this.XmlScanner.hp( "title");
}
else {
if( this.currentPath.Equals( this.entryPath + "/link/inline")) {
this.inInline = true;
}
}
if( this.inInline) {
this.AppendStartTag( str3);
}
// The first properties container found under an entry sets propertiesPath, and the XML path never
// clears it afterwards.
if( this.propertiesPath.Equals( "") && (this.currentPath.Equals( this.entryPath + "/content/properties") || this.currentPath.Equals( this.entryPath + "/properties"))) {
this.propertiesPath = this.currentPath;
}
if( this.currentPath.Equals( this.propertiesPath)) {
this.inProperties = true;
}
else {
if( this.inProperties && !str3.Equals( "m:properties")) {
// A typed property records its type, and whether it is a collection, through SetPropertyType;
// untyped properties default to Edm.String.
if( !PayloadUtil.IB( this.XmlScanner.hp( "type"))) {
SetPropertyType( str3, this.XmlScanner.hp( "type"));
}
else {
this.propertyType = "Edm.String";
}
}
}
// A collection property opens its accumulator: "[" when FormatName is json, otherwise a d: element
// that carries the collection type.
if( this.collectionNames.Contains( str3)) {
this.collectionPath = this.currentPath;
if( this.FormatName.Equals( "json")) {
this.currentValue = this.currentValue + "[";
}
else {
this.currentValue = this.currentValue + "<d:" + this.StripPrefix( str3) + " m:type=\"#Collection(" + this.propertyType + ")\">\r\n";
}
}
}
// Read on every start, so AddProperty sees the null flag of the element that started most
// recently.
this.nullAttribute = this.XmlScanner.hp( "null");
return;
}

public void OnEndElement(String str,String str2,String str3,bool flag) {
// Values are written when elements close: a closing collection flushes its accumulated list, and a
// simple property is added unless ContainsTrueValue returns true or a collection is open.
if( this.inProperties && !str3.Equals( "m:properties")) {
if( !PayloadUtil.IB( this.collectionPath) && this.currentPath.Equals( this.collectionPath)) {
this.collectionPath = "";
AddProperty( str3);
}
else {
if( this.ContainsTrueValue( this.XmlScanner) == false && this.collectionPath.Equals( "")) {
AddProperty( this.propertyName);
}
}
}
this.currentPath = StringUtil.H( this.currentPath, 0, this.currentPath.LastIndexOf( '/'));
// Direct children of an entry, such as its id, are stored in the entry group under the closing
// element's name.
if( this.currentPath.Equals( "/feed/entry") || this.currentPath.Equals( "/entry") || this.currentPath.Equals( "/inline/feed/entry") || this.currentPath.Equals( "/inline/entry")) {
this.AddValue( "entry", str3, this.currentValue);
}
else {
// Int32.Parse throws on text that is not numeric, and this method does not catch the exception.
if( StringUtil.F( str3, "m:count")) {
this.totalCount = Int32.Parse( this.currentValue);
}
else {
// An entry closing at feed or root level marks the row as pending; it is committed at the next
// entry start or after parsing.
if( this.currentPath.Equals( "/feed") || this.currentPath.Equals( "") || this.currentPath.Equals( "/inline/feed") || this.currentPath.Equals( "/inline")) {
if( str3.Equals( "entry")) {
this.hasPendingEntry = true;
}
}
}
}
// Reverses the name and depth bookkeeping done in OnStartElement; the m:properties end leaves
// properties mode.
if( this.inProperties) {
if( this.depth > 0) {
this.propertyName = StringUtil.H( this.propertyName, 0, this.propertyName.LastIndexOf( '_'));
}
else {
this.propertyName = "";
}
this.depth--;
if( str3.Equals( "m:properties")) {
this.inProperties = false;
}
}
// Every end tag is echoed into the inline copy; the m:inline end stores the buffer in the odata
// group under "Inline" plus the link title, then resets the inline state.
if( this.inInline) {
this.inlineBuffer.gL( "</" + str3 + ">");
if( str3.Equals( "m:inline")) {
AddValue( "", "Inline" + this.StripPrefix( this.inlineName), this.inlineBuffer.ToString());
this.inlineName = "";
this.inlineBuffer.S( 0);
this.inInline = false;
}
}
return;
}

public void OnNumber(int i,String str) {
return;
}

public void OnNumberNamed(String str,int i,String str2) {
return;
}

public void OnIntegerValue(int i,String str) {
return;
}

public void OnStringValue(String str,String str2) {
return;
}

public void OnBooleanArray(String str,bool[] blArray) {
return;
}

public void OnNamespaceAttribute(String str,String str2,String str3,String str4,String str5,bool flag) {
return;
}

public void OnLiteral(String str,int i,String str2) {
return;
}

public void OnPropertyStart(String str) {
// A '/' inside a JSON name becomes '_', so the name stays a single path segment.
if( str.IndexOf( '/') == -1) {
this.currentPath = this.currentPath + "/" + str;
}
else {
this.currentPath = this.currentPath + "/" + str.Replace( '/', '_');
}
// Either JSON error wrapper marks the response as failed, and OnValueBytes collects its message
// text.
if( this.currentPath.Equals( "/json/odata.error") || this.currentPath.Equals( "/json/error")) {
if( this.error == null) {
this.error = new Exception();
}
}
// Outside collections, each property start discards the text of the previous property.
String entryName = this.GetPropertyName();
if( this.collectionNames.Contains( entryName) == false) {
this.currentValue = "";
}
// Verbose wrappers (/json/d, /json/d/results) and /json/value mark where entries are found.
if( this.currentPath.Equals( "/json/d/results") || this.currentPath.Equals( "/json/d") || this.currentPath.Equals( "/json/value")) {
this.entryPath = this.currentPath;
}
else {
// For a root feed or collection without a wrapper, the top-level object holds the properties
// itself.
if( (this.IsRootFeed || this.IsCollectionRoot) && this.currentPath.Equals( "/json") && this.entryPath.Length < this.currentPath.Length) {
this.entryPath = "/";
this.propertiesPath = "/json";
}
else {
// A path exactly one segment below entryPath is a new entry; array items have empty names, so
// items in /json/value give /json/value/ as the properties container.
if( !this.entryPath.Equals( "") && this.currentPath.LastIndexOf( '/') == this.entryPath.Length) {
if( !this.IsRootFeed && !this.IsCollectionRoot || !this.currentPath.StartsWith( this.entryPath)) {
this.propertiesPath = this.currentPath;
}
else {
this.propertiesPath = this.entryPath;
}
// An empty-named start is the next array item, so the previous entry's id is closed with ")" and
// that entry is committed.
if( this.hasPendingEntry && str.Equals( "")) {
if( !PayloadUtil.IB( this.entryId)) {
this.entryId = this.entryId + ")";
AddValue( "entry", "id", this.entryId);
this.entryId = "";
}
this.CommitRow();
this.hasPendingEntry = false;
}
}
else {
// Only the first collection property opens an accumulator; its item values are added to it until
// the property ends.
if( this.collectionNames.Contains( str) && this.collectionPath.Equals( "")) {
this.collectionPath = this.currentPath;
if( this.FormatName.Equals( "json")) {
this.currentValue = this.currentValue + "[";
}
else {
this.currentValue = this.currentValue + "<d:" + str + " m:type=\"#Collection(" + this.propertyType + ")\">\r\n";
}
}
else {
// A direct property listed in expand starts capturing its JSON text into inlineBuffer.
if( this.currentPath.Equals( this.propertiesPath + "/" + str) && !PayloadUtil.IB( str)) {
if( this.IsExpanded( str)) {
this.inlineBuffer.gL( "");
this.inInline = true;
this.inlineName = str;
}
}
else {
// During capture, JSON is rebuilt from events: array items open "{", a name seen while another
// property is open opens a nested object and pushes the outer name, and other names are written as
// "name": .
if( this.inInline) {
if( str.Equals( "")) {
this.inlineBuffer.gL( "{\r\n");
this.propertyOpen = false;
}
else {
if( !PayloadUtil.IB( this.inlineProperty) && this.propertyOpen) {
this.inlineBuffer.gL( "{\r\n\"" + str + "\": ");
this.inlineStack.u( this.inlineProperty, this.inlineStack.X());
this.inlineProperty = str;
}
else {
// A verbose inline feed is reshaped so that "d" holds an object containing the results array.
if( str.Equals( "results") && this.inlineBuffer.ToString().Equals( "{\r\n\"d\" : [\r\n")) {
this.inlineBuffer.S( 0);
this.inlineBuffer.gL( "{\r\n\"d\" : { \"results\": [\r\n");
}
else {
if( this.inlineBuffer.u() == 12 && this.inlineBuffer.ToString().Equals( "{\r\n\"d\" : [\r\n")) {
this.inlineBuffer.S( 0);
this.inlineBuffer.gL( "");
}
this.inlineBuffer.gL( "\"" + str + "\": ");
}
this.inlineProperty = str;
this.propertyOpen = true;
}
}
}
}
}
}
}
}
return;
}

public void OnPropertyEnd(String str) {
this.propertyOpen = false;
String entryName = this.GetPropertyName();
// Scalar text goes through Unquote; a collection accumulator is left exactly as it was built.
if( !PayloadUtil.IB( this.currentValue) && !this.collectionNames.Contains( entryName)) {
this.currentValue = this.Unquote( this.currentValue);
}
// A next link that does not start with "http" is prefixed with BaseUrl before it is stored as meta
// nextpage.
if( this.currentPath.Equals( "/json/d/__next") || this.currentPath.Equals( "/json/odata.nextLink") || this.currentPath.Equals( "/json/@odata.nextLink")) {
if( !this.currentValue.ToLower().StartsWith( "http")) {
this.currentValue = this.BaseUrl + this.currentValue;
}
AddValue( "meta", "nextpage", this.currentValue);
}
else {
// Int32.Parse throws on a count that is not an integer, and this method does not catch the
// exception.
if( this.currentPath.Equals( "/json/d/__count") || this.currentPath.Equals( "/json/@odata.count")) {
this.totalCount = Int32.Parse( this.currentValue);
}
}
// Only the first id per entry is kept; HasEntryId looks up "entry:id" through the context.
if( this.currentPath.Equals( this.propertiesPath + "/__metadata/uri") || this.currentPath.Equals( this.propertiesPath + "/__metadata/id") || this.currentPath.Equals( this.propertiesPath + "/@odata.id")) {
if( !this.HasEntryId()) {
AddValue( "entry", "id", this.currentValue);
}
}
else {
if( this.currentPath.Equals( this.propertiesPath + "/__metadata/etag") || this.currentPath.Equals( "/json/d/@odata.etag") || this.currentPath.Equals( this.propertiesPath + "/@odata.etag")) {
AddValue( "entry", "entry@etag", this.currentValue);
}
else {
// Properties anywhere below propertiesPath are flushed when they end with content; the text null,
// empty arrays and @odata.type annotations are skipped, and the entry becomes pending.
if( !this.propertiesPath.Equals( "") && !str.Equals( "") && StringUtil.H( this.currentPath, 0, this.currentPath.LastIndexOf( '/')).StartsWith( this.propertiesPath)) {
if( !PayloadUtil.IB( this.currentValue) && this.currentValue.Equals( "null") == false && this.currentValue.Equals( "[]") == false && !str.EndsWith( "@odata.type")) {
FlushProperty();
this.hasPendingEntry = true;
}
}
}
}
// In captured JSON, array items and pushed nested objects close with "},", and the expanded
// property itself closes in a form that matches how it opened before being stored as odata Inline
// plus its name.
if( this.inInline) {
if( this.inlineBuffer.u() == this.inlineBuffer.P( ",") + 1) {
this.inlineBuffer.S( this.inlineBuffer.u() - 1);
this.inlineBuffer.gL( "\r\n");
}
if( str.Equals( "")) {
this.inlineBuffer.gL( "},");
}
else {
if( this.inlineStack.X() > 0 && str.Equals( this.inlineStack.E())) {
this.inlineStack.d( this.inlineStack.X() - 1);
this.inlineBuffer.gL( "},");
}
else {
// The closing must mirror the opening written in OnPropertyStart: the results wrapper needs "]",
// then "}" twice; a plain "d" array needs "]" and "}"; anything else needs two braces.
if( str.Equals( this.inlineName) && this.currentPath.Equals( this.propertiesPath + "/" + str)) {
if( this.inlineBuffer.ToString().StartsWith( "{\r\n\"d\" : { \"results\": [\r\n")) {
this.inlineBuffer.gL( "]\r\n}");
this.inlineBuffer.gL( "\r\n}");
}
else {
if( this.inlineBuffer.ToString().StartsWith( "{\r\n\"d\" : [\r\n")) {
this.inlineBuffer.gL( "]\r\n}");
}
else {
this.inlineBuffer.gL( "}\r\n}");
}
}
AddValue( "", "Inline" + this.inlineName, this.inlineBuffer.ToString());
this.inlineName = "";
this.inlineBuffer.S( 0);
this.inInline = false;
}
else {
this.inlineBuffer.gL( ",");
}
}
}
}
// Leaving an open collection's path, or a property whose end name equals the derived name, clears
// both the accumulator and collectionPath.
if( (!this.collectionNames.Contains( entryName) && this.currentPath.Equals( this.collectionPath)) || str.Equals( entryName)) {
this.currentValue = "";
this.collectionPath = "";
}
this.currentPath = StringUtil.H( this.currentPath, 0, this.currentPath.LastIndexOf( '/'));
return;
}

public void OnValueBytes(byte[] array) {
try {
if( this.error == null) {
// Inline capture takes the text directly and skips all value handling below.
if( this.inInline) {
this.inlineBuffer.gL( PayloadUtil.Xy( array, this.Charset));
}
else {
if( this.currentValue != null) {
// For JSON, collection items become a list (json FormatName) or m:element lines; other values have
// any /Date(...)/ form converted by ConvertDate.
if( this.payloadFormat.Equals( "JSON")) {
String entryName = this.GetPropertyName();
if( this.collectionNames.Contains( entryName)) {
String entryValue = PayloadUtil.Xy( array, this.Charset);
if( !entryValue.Equals( "null")) {
if( this.FormatName.Equals( "json")) {
// A length above 1 means the list already holds more than its "[", so a comma is needed: "["
// followed by 1 and 2 gives "[1,2".
if( this.currentValue.Length > 1) {
this.currentValue = this.currentValue + ",";
}
this.currentValue = this.currentValue + entryValue;
}
else {
entryValue = this.TrimQuotes( PayloadUtil.IZ( entryValue));
if( entryValue.StartsWith( "/Date(") && entryValue.EndsWith( ")/")) {
entryValue = this.ConvertDate( entryValue);
}
this.currentValue = this.currentValue + "  <m:element>" + PayloadUtil.Is( entryValue) + "</m:element>\r\n";
}
}
}
else {
String entryValue = this.TrimQuotes( PayloadUtil.IZ( PayloadUtil.Xy( array, this.Charset)));
if( entryValue.StartsWith( "/Date(") && entryValue.EndsWith( ")/")) {
entryValue = this.ConvertDate( entryValue);
}
this.currentValue = this.currentValue + entryValue;
// An @odata.type annotation sets the type used by the next AddProperty, and it may also mark the
// property as a collection.
if( entryName.EndsWith( "@odata.type")) {
this.SetPropertyType( entryName, entryValue);
}
}
return;
}
else {
// XML collections take values only from element children, whose derived names end in _element; any
// other text inside is ignored.
if( !PayloadUtil.IB( this.collectionPath)) {
String entryName = this.GetPropertyName();
if( entryName.EndsWith( "_element")) {
if( this.FormatName.Equals( "json")) {
String entryValue = PayloadUtil.Ir( PayloadUtil.Xy( array, this.Charset));
if( this.currentValue.Length > 1) {
this.currentValue = this.currentValue + ",";
}
this.currentValue = this.currentValue + PayloadUtil.IL( entryValue);
}
else {
this.currentValue = this.currentValue + "  <m:element>" + PayloadUtil.Xy( array, this.Charset) + "</m:element>\r\n";
}
}
}
else {
this.currentValue = this.currentValue + PayloadUtil.Ir( PayloadUtil.Xy( array, this.Charset));
}
return;
}
}
}
}
else {
// Once a response is marked as failed, values stop being collected, and text at these message
// paths is appended to errorMessage, one line per part.
if( this.currentPath.Equals( "/json/odata.error/message/value") || this.currentPath.Equals( "/json/odata.error/innererror/value") || this.currentPath.Equals( "/json/error/message") || this.currentPath.Equals( "/json/error/innererror/value") || this.currentPath.Equals( "/json/odata.error/innererror/message") || this.currentPath.Equals( "/error/message") || this.currentPath.Equals( "/error/innererror/message") || this.currentPath.Equals( "/entry/content/properties/error/message") || this.currentPath.Equals( "/entry/content/properties/error/innererror/message")) {
if( !PayloadUtil.IB( PayloadUtil.Xy( array, this.Charset))) {
if( this.payloadFormat.Equals( "JSON")) {
this.errorMessage = this.errorMessage + this.Unquote( PayloadUtil.IZ( PayloadUtil.Xy( array, this.Charset))) + "\r\n";
this.error = new Exception();
}
else {
this.errorMessage = this.errorMessage + PayloadUtil.Ir( PayloadUtil.Xy( array, this.Charset)) + "\r\n";
this.error = new Exception();
}
}
}
}
}
catch( Exception ex) {
// A failure clears the partial value, and the stored error blocks later adds and commits.
this.currentValue = "";
this.error = ex;
}
return;
}

private void AddValue(String str,String str2,String str3) {
try {
if( this.error == null) {
str2 = this.StripPrefix( str2);
str2 = PayloadUtil.If( str2);
// Keys have the form group:name# with the name's prefix stripped; the other branch uses "odata" as
// the group.
if( PayloadUtil.IB( str) == false) {
this.currentRow.kg( str + ":" + str2 + "#", str3);
}
else {
this.currentRow.kg( "odata:" + str2 + "#", str3);
}
}
}
catch( Exception ex) {
this.error = ex;
}
return;
}

private bool HasEntryId() {
bool flag1;
bool flag = false;
try {
// Any exception from the lookup is treated as no id being present.
if( this.Context.TD().gx( "entry:id") > 0) {
flag = true;
}
}
catch( Exception) {
}
flag1 = flag;
return flag1;
}

private void CommitRow() {
try {
if( this.error == null) {
// The finished row is kept in the local list, and a new one is taken from the context for the next
// entry.
this.rows.Add( this.currentRow);
this.currentRow = this.Context.TW();
}
}
catch( Exception ex) {
this.error = ex;
}
return;
}

private void FlushProperty() {
AddProperty( "");
return;
}

private void AddProperty(String str) {
// Values flagged null by the XML attribute, or empty values, are skipped; currentValue is cleared
// in both cases.
if( !this.nullAttribute.ToLower().Equals( "true") && PayloadUtil.IB( this.currentValue) == false) {
if( str.Equals( "")) {
str = this.GetPropertyName();
}
String entryValue = this.currentValue;
// Collections are closed here: a JSON list left as "[]", or an XML wrapper containing no
// m:element, becomes null.
if( this.collectionNames.Contains( str)) {
if( this.FormatName.Equals( "json")) {
entryValue = entryValue + "]";
if( entryValue.Equals( "[]")) {
entryValue = null;
}
}
else {
entryValue = entryValue + "</d:" + this.StripPrefix( str) + ">";
if( entryValue.IndexOf( "<m:element>") == -1) {
entryValue = null;
}
}
}
else {
// Date types are reformatted; a failure records a ScriptException naming the property, which
// ProcessPayload throws after parsing.
if( this.propertyType.Equals( "Edm.DateTime") || this.propertyType.Equals( "Edm.DateTimeOffset")) {
try {
entryValue = this.FormatDateTime( this.currentValue);
}
catch( Exception) {
this.error = new ScriptException( "datetime", "Unable to determine the DateTime value of " + str + ". The value returned was: " + this.currentValue);
}
}
}
// propertyType is cleared, so a type never carries over to the next property.
this.AddValue( "properties", str, entryValue);
this.propertyType = "";
// Key properties also extend entryId with OData literal forms: Edm.Int64 gets an "l" suffix,
// Edm.Guid is wrapped as guid'...', and Int32, Int16 and Boolean stay bare.
if( this.keyNames.Contains( str)) {
String edmType = this.keyTypes.m( this.keyNames.IndexOf( str));
if( !edmType.Equals( "Edm.Int32") && !edmType.Equals( "Edm.Int16") && !edmType.Equals( "Edm.Boolean")) {
if( edmType.Equals( "Edm.Int64")) {
this.currentValue = PayloadUtil.IW( this.currentValue) + "l";
}
else {
if( edmType.Equals( "Edm.Decimal")) {
this.currentValue = PayloadUtil.IW( this.currentValue) + "m";
}
else {
if( edmType.Equals( "Edm.Double")) {
this.currentValue = PayloadUtil.IW( this.currentValue) + "d";
}
else {
if( edmType.Equals( "Edm.Single") || edmType.Equals( "Edm.Float")) {
this.currentValue = PayloadUtil.IW( this.currentValue) + "f";
}
else {
if( edmType.Equals( "Edm.Binary")) {
this.currentValue = "X'" + PayloadUtil.IW( this.currentValue) + "'";
}
else {
if( edmType.Equals( "Edm.Guid")) {
this.currentValue = "guid'" + PayloadUtil.IW( this.currentValue) + "'";
}
else {
if( edmType.Equals( "Edm.DateTime")) {
this.currentValue = "datetime'" + PayloadUtil.IW( this.currentValue) + "'";
}
else {
if( edmType.Equals( "Edm.Time")) {
this.currentValue = "time'" + PayloadUtil.IW( this.currentValue) + "'";
}
else {
if( edmType.Equals( "Edm.DateTimeOffset")) {
this.currentValue = "datetimeoffset'" + PayloadUtil.IW( this.currentValue) + "'";
}
else {
if( edmType.StartsWith( "Edm.Geography")) {
this.currentValue = "geography'" + PayloadUtil.IW( this.currentValue) + "'";
}
else {
if( edmType.Equals( "Edm.String")) {
this.currentValue = "'" + PayloadUtil.IW( this.currentValue) + "'";
}
}
}
}
}
}
}
}
}
}
}
}
// The first key opens "tableHref(name=value", and each later key adds ",name=value".
if( this.entryId.Equals( "")) {
this.entryId = this.tableHref;
this.entryId = this.entryId + "(" + PayloadUtil.IW( str) + "=" + this.currentValue;
}
else {
this.entryId = this.entryId + "," + PayloadUtil.IW( str) + "=" + this.currentValue;
}
}
}
this.currentValue = "";
return;
}

/// <summary>
/// Rebuilds the start tag with every attribute of the current element, each value placed between
/// double quotes.
/// </summary>
private void AppendStartTag(String str) {
this.inlineBuffer.gL( "<" + str);
for( int i = 0; i < this.XmlScanner.V(); i++) {
this.inlineBuffer.gL( " " + this.XmlScanner.j( i) + "=\"" + this.XmlScanner.B( i) + "\"");
}
this.inlineBuffer.gL( ">");
return;
}

/// <summary>
/// Cuts at the last colon, so a name containing several colons keeps only its final part.
/// </summary>
private String StripPrefix(String input) {
String entryName = input;
if( entryName.IndexOf( ':') != -1) {
return StringUtil.o( entryName, entryName.LastIndexOf( ':') + 1);
}
else {
return entryName;
}
}

private String Unquote(String input) {
String entryValue = input;
if(( entryValue.IndexOf( '"') == 0) && ( entryValue.IndexOf( '"') == entryValue.Length - 1)) {
return StringUtil.H( entryValue, 1, entryValue.Length - 1);
}
else {
return entryValue;
}
}

private bool IsExpanded(String s) {
bool flag = false;
s = s.ToLower();
// Case-insensitive exact match against expandedNames; the first hit ends the search.
for( int index = 0; index < this.expandedNames.Length; ++index) {
if( this.expandedNames[index].ToLower().Equals( s)) {
flag = true;
break;
}
}
bool flag1 = flag;
return flag1;
}

private String ConvertDate(String s) {
String str = TextDecoder.Il( s).Iw( "");
return str;
}

private void SetPropertyType(String s,String s1) {
// A type starting with "#Collection(" records the property name, taken before any '@', as a
// collection and keeps the inner type.
if( s1.IndexOf( "#Collection(") == 0) {
s1 = StringUtil.H( s1, 12, s1.Length - 1);
if( s.IndexOf( '@') > 0) {
s = StringUtil.H( s, 0, s.IndexOf( '@'));
}
if( this.collectionNames.Contains( s) == false) {
this.collectionNames.Add( s);
}
}
// A type name without a dot gets the "Edm." prefix, so "Int32" becomes "Edm.Int32".
if( s1.IndexOf( '.') == -1) {
s1 = "Edm." + s1;
}
this.propertyType = s1;
return;
}

private String GetPropertyName() {
String str = "";
// Returns "" unless currentPath lies strictly below propertiesPath; otherwise it builds a
// '_'-joined name and trims trailing underscores.
if( this.currentPath.StartsWith( this.propertiesPath) && this.currentPath.Length > this.propertiesPath.Length) {
str = PayloadUtil.S( StringUtil.o( this.currentPath, this.propertiesPath.Length + 1), "/", "_");
while( str.IndexOf( '_') == str.Length - 1) {
str = StringUtil.H( str, 0, str.Length - 1);
}
}
String str1 = str;
return str1;
}
}
}
