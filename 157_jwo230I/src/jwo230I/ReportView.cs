/*
 * Turns report definitions into table and column metadata and turns query prompts into request
 * parameters. DNS streams an XML report listing through its callback methods and emits one table
 * row per report it can build a URL for. DNw looks a single report up by name, loads its XSD, and
 * uses DNP to walk the schema types into column rows that carry XPaths. DNA reads WHERE-clause
 * comparisons on prompt pseudo-columns and turns them into encoded parameters. Metadata keys
 * written here (other:XPath, other:IsAggregate, other:PromptName, other:PromptType,
 * other:PromptOptional) are read back by DNA and DNo, so their names must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace jwo230I {
/// <summary>
/// Builds the columns of one report view: it finds the report by table name, downloads its schema,
/// and emits one context row per derived column.
/// </summary>
internal class DNw : DNT, bP {
private bool expandIdTypes;
private bool expandSubrepeats;
private Egx<DIw> columns;
private fgH<string, DMI> types;
public void xw(fbM context) {
jw(context);
base.s = context;
string tableName = context.dT("TableName");
// Both flags are passed to the builder, and expandSubrepeats also decides whether DUK.R adds its
// columns ahead of the schema-derived ones.
this.expandIdTypes = DUq.l(this.A);
this.expandSubrepeats = DUq.e(this.A);
fIq[] reports;
try {
reports = this.A.iL(null, "Reports", tableName);
} catch (System.Exception ex) {
throw DND.D(ex);
}
// Only the first matching report is used; any later matches are ignored.
if (reports.Length == 0) {
throw DND.H("No report found with the name: {0}.", tableName);
}
string reportUrl = reports[0].Lr("other:ReportURL");
if (Hw.Fe(reportUrl)) {
throw DND.H("Report view [{0}] did not set a report URL.", tableName);
}
string reportNamespace = reports[0].Lr("other:ReportURN");
Dc request = this.H(reportUrl, true, null);
DE stream = new DE(request);
Do reader = new Do();
string content;
try {
content = reader.M(stream);
} catch (System.Exception ex) {
string message = Hw.ayh(reader.Y(), Hw.ta(ex));
// A "not found" message is treated as a report that exists but cannot be read. Instead of failing,
// the method emits one placeholder string column named error_reading_report so the table still has
// a schema, and returns early.
if (message.Contains("not found")) {
wD logger = this.A.Aj();
if (logger != null) {
logger.L(2, "Workday", "Error reading report [{0}] with namespace {1}. Workday says this report exists but it is inaccessible.", tableName, reportNamespace);
}
context.FE("ColumnName", "error_reading_report");
context.FE("DataTypeName", "string");
context.FE("TableName", reports[0].n());
context.FE("BaseSchemaName", reports[0].k());
context.FE("BaseCatalogName", reports[0].t());
context.jL();
return ;
}
throw new wv("Workday", message, ex);
} finally {
// Runs on every path, including the early return for an inaccessible report.
stream.X();
}
DMH schemaSet = new DMH();
// The resolver answers every lookup with the report namespace, so all schema references resolve to
// that one namespace.
DNH resolver = new DNH(reportNamespace);
DMY loader = new DMY(context, resolver, schemaSet);
loader.U(content, reportNamespace);
this.columns = new Egx<DIw>();
if (this.expandSubrepeats) {
DUK.R(context, this.columns);
}
this.types = schemaSet.g(reportNamespace).C();
// Data columns come from the type named "<namespace>:Report_EntryType" and prompt columns from
// "<namespace>:Report_ParametersType"; both lookups are cast to DME.
DME entryType = (DME)this.types.t(reportNamespace + ":Report_EntryType");
DNP builder = new DNP(base.s, this.types, this.columns);
builder.SetExpandIdTypes(this.expandIdTypes);
builder.SetExpandSubrepeats(this.expandSubrepeats);
builder.Build(entryType);
DME parametersType = (DME)this.types.t(reportNamespace + ":Report_ParametersType");
// Prompt columns are appended after all data columns, so they appear last.
AddPromptColumns(parametersType);
fgH<string, string> usedNames = new fgH<string, string>();
Dfl<DIw> enumerator = this.columns.I();
try {
while (enumerator.MoveNext()) {
DIw column = enumerator.get_Current();
// Each name goes through DgP.I together with a map shared by the whole loop, so the result can
// depend on the names already emitted.
string columnName = DgP.I(usedNames, column.Kx("ColumnName"));
// The column's values are copied into the row first; ColumnName and the three table identity
// fields are then overwritten.
Hw.kB(column, context.jP(), false);
context.FE("ColumnName", columnName);
context.FE("TableName", reports[0].n());
context.FE("BaseSchemaName", reports[0].k());
context.FE("BaseCatalogName", reports[0].t());
context.jL();
}
} finally {
if (enumerator != null) {
enumerator.Dispose();
}
}
}
/// <summary>
/// Adds one pseudo-column per parameter element, named "&lt;element&gt;_Prompt". These columns
/// carry no XPath, so DNA.H never maps them to response data; they only receive WHERE-clause
/// values. Example: an element Organization whose type ends in ObjectType and whose K is
/// "unbounded" becomes Organization_Prompt, typed string, with PromptType multipleid.
/// </summary>
private void AddPromptColumns(DME parametersType) {
System.Collections.IEnumerator enumerator = parametersType.D.GetEnumerator();
try {
while (enumerator.MoveNext()) {
DMI element = (DMI)enumerator.Current;
// Elements whose type name ends in ObjectType become ID prompts of type string; every other
// element keeps its declared type name as both its data type and its prompt type.
bool isObject = (!Hw.Fe(element.C)) && element.C.EndsWith("ObjectType");
bool isMultiple = Hw.HY(element.K, "unbounded");
// DNA.O later demands a value for each prompt whose PromptOptional is not true.
bool isOptional = Hw.HY(element.Q, "0");
DIw column = base.s.jv();
column.vL("ColumnName", element.d + "_Prompt");
column.vL("Description", "Pseudo-column used to provide values to the " + element.d + " prompt");
column.vL("other:PromptName", element.d);
column.vL("other:PromptOptional", isOptional ? "true" : "false");
if (isObject) {
column.vL("DataTypeName", "string");
column.vL("other:PromptType", isMultiple ? "multipleid" : "singleid");
} else {
column.vL("DataTypeName", element.C);
column.vL("other:PromptType", element.C);
}
this.columns.Add(column);
}
} finally {
System.IDisposable disposable = enumerator as System.IDisposable;
if (disposable != null) {
disposable.Dispose();
}
}
}
public string PB() {
string a = null;
return a;
}
}

/// <summary>
/// Schema resolver: TT and Nq return the report namespace whatever is asked, and the other members
/// return null, zero or false.
/// </summary>
internal sealed class DNH : DNq {
private readonly string reportNamespace;
public DNH(string reportNamespace) {
this.reportNamespace = reportNamespace;
}
public string TT(string name) {
string result = this.reportNamespace;
return result;
}
public string Nq() {
string result = this.reportNamespace;
return result;
}
public int Ni() {
int result = 0;
return result;
}
public string NA() {
string result = null;
return result;
}
public string NG() {
string result = null;
return result;
}
public Dc Nx() {
Dc result = null;
return result;
}
public void Tw(System.Exception ex) {
}
public bool NP() {
bool result = false;
return result;
}
}

/// <summary>
/// Walks a report's complex type and adds a column for each attribute and leaf element, building a
/// dotted column name and an XPath in parallel. Both are extended before a member is handled and
/// cut back afterwards, so every sibling starts from the same prefix.
/// </summary>
internal sealed class DNP {
private fbM context;
private fgH<string, DMI> types;
private DDv columnName;
private TA xpath;
private Egx<DIw> columns;
private bool expandIdTypes;
private bool expandSubrepeats;
public DNP(fbM context, fgH<string, DMI> types, Egx<DIw> columns) {
this.context = context;
this.types = types;
this.columnName = new DDv();
this.xpath = new TA(new Hf());
this.columns = columns;
}
public void SetExpandIdTypes(bool value) {
this.expandIdTypes = value;
}
public void SetExpandSubrepeats(bool value) {
this.expandSubrepeats = value;
}
public void Build(DME entryType) {
// Every XPath is rooted at /Report_Data/Report_Entry, the same entry path DNS uses for the
// listing.
this.xpath.C("/Report_Data/Report_Entry");
this.AddComplexType(entryType, "", false);
}
/// <summary>
/// When addValue is set, a column for the element's own text is added under the element's own name
/// and path; AddElements sets it for subrepeats whose type has only a "type" attribute.
/// </summary>
private void AddComplexType(DME type, string subrepeat, bool addValue) {
this.AddAttributes(type, subrepeat);
this.AddElements(type, subrepeat);
if (addValue) {
this.AddColumn("string", false, subrepeat);
}
}
private void AddAttributes(DME type, string subrepeat) {
// The saved length lets columnName.Q(length) cut the name back to the parent prefix after each
// member.
int length = this.columnName.b();
System.Collections.IEnumerator enumerator = type.K.GetEnumerator();
try {
while (enumerator.MoveNext()) {
DMI attribute = (DMI)enumerator.Current;
// A dot is added only when there is a parent prefix. Example: attribute "id" under element
// "Worker" gives the column "Worker.id".
if (length > 0) {
this.columnName.Kh(".");
}
this.columnName.Kh(attribute.d);
this.xpath.O(attribute.d);
string dataType = attribute.C;
// MoneyType becomes decimal. A simple type whose own base is a simple type with prefix "xs" keeps
// attribute.g. Any other simple type becomes string, and in all other cases the declared name is
// kept.
if (dataType.Equals("MoneyType")) {
dataType = "decimal";
} else if (attribute.N is DMf) {
DMf simpleType = (DMf)attribute.N;
if (simpleType.N is DMf && simpleType.m.Equals("xs")) {
dataType = attribute.g;
} else {
dataType = "string";
}
}
this.AddColumn(dataType, false, subrepeat);
this.xpath.y();
this.columnName.Q(length);
}
} finally {
System.IDisposable disposable = enumerator as System.IDisposable;
if (disposable != null) {
disposable.Dispose();
}
}
}
private void AddElements(DME type, string subrepeat) {
int length = this.columnName.b();
System.Collections.IEnumerator enumerator = type.D.GetEnumerator();
try {
while (enumerator.MoveNext()) {
DMI element = (DMI)enumerator.Current;
bool isUnbounded = Hw.HY(element.K, "unbounded");
DME complexType = this.FindComplexType(element);
bool isComplex = (complexType != null) && (!Hw.HY(element.C, "MoneyType"));
if (length > 0) {
this.columnName.Kh(".");
}
this.columnName.Kh(element.d);
this.xpath.n(element.d);
// ID expansion applies only when it is enabled and the complex type's name ends in ObjectIDType
// with exactly one attribute, named "type". Each enumeration value of that attribute then gets its
// own column. Example: Worker_Reference with the values Employee_ID and WID yields
// Worker_Reference.Employee_ID with XPath ending Worker_Reference[@type=Employee_ID], and likewise
// for WID.
bool isIdType = (this.expandIdTypes) && (complexType != null) && complexType.d.EndsWith("ObjectIDType") && complexType.K.H() == 1 && complexType.K.S(0).d.Equals("type");
DMf idType = null;
if (isIdType) {
idType = this.FindSimpleType(complexType.K.S(0));
}
// An ID type with no enumeration values falls through to the unbounded, complex or leaf branches.
if (idType != null && idType.s.H() > 0) {
System.Collections.IEnumerator valueEnumerator = idType.s.GetEnumerator();
try {
while (valueEnumerator.MoveNext()) {
string value = (string)valueEnumerator.Current;
string predicate = "[@" + complexType.K.S(0).d + "=" + value + "]";
DIw column = this.AddColumn("string", false, subrepeat);
column.vL("ColumnName", this.columnName.ToString() + "." + value);
column.vL("other:XPath", this.xpath.ToString() + predicate);
}
} finally {
System.IDisposable valueDisposable = valueEnumerator as System.IDisposable;
if (valueDisposable != null) {
valueDisposable.Dispose();
}
}
} else if (isUnbounded) {
// An unbounded complex element becomes a subrepeat only at the top level, and its label is the
// repeating element's XPath. Inside a subrepeat, the subrepeat string is non-empty, so nested
// repeats collapse into one aggregate string column.
if ((this.expandSubrepeats) && (complexType != null) && Hw.Fe(subrepeat)) {
this.AddComplexType(complexType, this.xpath.ToString(), this.HasOnlyTypeAttribute(complexType));
} else {
this.AddColumn("string", true, subrepeat);
}
} else if (isComplex) {
this.AddComplexType(complexType, subrepeat, false);
} else {
string dataType = element.C;
if (dataType.Equals("MoneyType")) {
dataType = "decimal";
} else if ((element.N is DMf) || (!element.V.Equals("xsd"))) {
dataType = "string";
}
this.AddColumn(dataType, false, subrepeat);
}
this.xpath.y();
this.columnName.Q(length);
}
} finally {
System.IDisposable disposable = enumerator as System.IDisposable;
if (disposable != null) {
disposable.Dispose();
}
}
}
/// <summary>
/// Takes the current name and XPath, so callers must extend both first; the ID branch overwrites
/// both values after the call.
/// </summary>
private DIw AddColumn(string dataType, bool isAggregate, string subrepeat) {
DIw column = this.context.jv();
column.vL("ColumnName", this.columnName.ToString());
column.vL("DataTypeName", dataType);
column.vL("other:XPath", this.xpath.ToString());
column.vL("other:IsAggregate", isAggregate ? "true" : "false");
DIw result;
if (!Hw.Fe(subrepeat)) {
column.vL("other:Subrepeat", subrepeat);
}
this.columns.Add(column);
result = column;
return result;
}
/// <summary>
/// True only for a type with no child elements and exactly one attribute, named "type".
/// </summary>
private bool HasOnlyTypeAttribute(DME type) {
bool result;
if (type.D.H() != 0) {
result = false;
} else if (type.K.H() != 1) {
result = false;
} else {
DMI attribute = type.K.S(0);
if (!attribute.d.Equals("type")) {
result = false;
} else {
result = true;
}
}
return result;
}
/// <summary>
/// Uses the inline type when it is a DME. With no inline type, it looks up "&lt;b&gt;:&lt;g&gt;" in
/// the type map; an inline type of any other kind gives null.
/// </summary>
private DME FindComplexType(DMI element) {
DME result;
if (element.N is DME) {
result = (DME)element.N;
} else if (element.N == null) {
string key = element.b + ":" + element.g;
if (this.types.ContainsKey(key) && (this.types.t(key) is DME)) {
result = (DME)this.types.t(key);
} else {
result = null;
}
} else {
result = null;
}
return result;
}
private DMf FindSimpleType(DMI attribute) {
DMf result;
if (attribute.N is DMf) {
result = (DMf)attribute.N;
} else if (attribute.N == null) {
string key = attribute.b + ":" + attribute.g;
if (this.types.ContainsKey(key) && (this.types.t(key) is DMf)) {
result = (DMf)this.types.t(key);
} else {
result = null;
}
} else {
result = null;
}
return result;
}
}

/// <summary>
/// Lists reports by streaming the listing XML from CustomReportURL through callback methods. A
/// takes raw bytes and passes them to the decoder, um(char[]) feeds the decoded characters to the
/// parser, and uT receives each parsed Report_Entry row. After the stream ends, the collected
/// reports are emitted, filtered by table name.
/// </summary>
internal class DNS : DNT, bP, Dx, YT, Yj {
private qP errorText;
private System.Exception error;
private HD decoder;
private TT parser;
private string raasUrl;
private string tableName;
private fgH<string, DIw> reports;
public void xw(fbM context) {
jw(context);
base.s = context;
string reportUrl = base.A.AP("CustomReportURL");
this.raasUrl = this.U();
// The URL must start with the RaaS base URL, because BuildReportUrl builds each report's URL from
// that same base.
if (!reportUrl.StartsWith(this.raasUrl)) {
throw DND.H("CustomReportURL does not look like a report. {0} must start with RaaS API URL {1}.", reportUrl, this.raasUrl);
}
string token = this.Y.Kx("token");
if (Hw.Fe(token)) {
throw DND.H("No access token could be found. Please set InitiateOAuth=GETANDREFRESH or provide an OAuthAccessToken.");
}
this.tableName = context.dT("TableName");
Dc request = this.H(reportUrl, false, null);
DE stream = new DE(request);
stream.X(this);
this.decoder = new HD("utf-8", this);
this.parser = new TT(context);
this.parser.U(this);
// These map listing paths to the value names that uT reads; OwnerIDs and OwnerTypes are paired by
// index.
DfU mappings = new DfU();
mappings.g("/Report_Data/Report_Entry/Report_Name", "Report");
mappings.g("/Report_Data/Report_Entry/Web_Service_Namespace", "Namespace");
mappings.g("/Report_Data/Report_Entry/Brief_Description", "BriefDesc");
mappings.g("/Report_Data/Report_Entry/Report_Owner/ID", "OwnerIDs");
mappings.g("/Report_Data/Report_Entry/Report_Owner/ID@type", "OwnerTypes");
this.parser.iF(mappings);
this.parser.V(false);
this.parser.C("/Report_Data/Report_Entry");
this.reports = new fgH<string, DIw>();
try {
stream.H();
} catch (System.Exception ex) {
// Only the first exception is kept, so one already stored by a callback wins over the one thrown
// by H.
if (this.error == null) {
this.error = ex;
}
} finally {
stream.X();
}
string message = null;
// Error text from a non-zero status and the exception message are joined; any non-empty result
// throws wv, chained to the exception when there is one.
if (this.errorText != null) {
message = this.errorText.D();
}
if (this.error != null) {
message = Hw.ayh(message, Hw.ta(this.error));
}
if (!Hw.Fe(message)) {
if (this.error != null) {
throw new wv("Workday", message, this.error);
}
throw new wv("Workday", message);
}
fgH<string, string> usedNames = new fgH<string, string>();
string[] keys = Hw.U<string, DIw>(this.reports, true);
for (int i = 0; i < keys.Length; i++) {
string key = keys[i];
DIw report = this.reports.t(key);
// Null entries mark URLs that several listing rows produced; they are skipped.
if (report == null) {
continue;
}
string name = DgP.I(usedNames, report.Kx("TableName"));
// An empty table name emits every report; otherwise only those whose unique name matches it under
// Hw.HY.
if ((Hw.Fe(this.tableName)) || Hw.HY(name, this.tableName)) {
context.jP().Kc(false);
Hw.kB(report, context.jP(), false);
context.FE("TableName", name);
context.jL();
}
}
}
public string PB() {
string a = null;
return a;
}
/// <summary>
/// Only the first non-zero code is recorded. Once errorText exists, A sends later body bytes into
/// it instead of the decoder, so the error body becomes part of the message. Example: code 404 with
/// "Not Found" starts the text "[404] Not Found".
/// </summary>
public void uu(int code, string description) {
if (code != 0 && this.errorText == null) {
this.errorText = new qP();
try {
this.errorText.k("[").k(code.ToString()).k("] ").k(description);
} catch (wv) {
}
}
}
public void A(int kind, byte[] buffer, int offset, int count) {
// After an error, all further bytes are dropped.
if (this.error != null) {
return ;
}
if (this.errorText != null) {
try {
this.errorText.I(buffer, offset, offset + count);
} catch (wv) {
}
} else {
try {
this.decoder.b(buffer, offset, count);
} catch (System.Exception ex) {
this.error = ex;
}
}
}
public void um(char[] buffer, int offset, int count) {
this.parser.ui(buffer, offset, count);
}
/// <summary>
/// Turns a report name into a URL segment. It prefixes XMLNAME_ when the first character is neither
/// a letter nor '_', keeps letters, digits, '_', '-' and '.', replaces any other character with
/// '_', and returns null for a non-ASCII letter or digit. Example: "9 Box Grid" becomes
/// "XMLNAME_9_Box_Grid", giving raasUrl/owner/XMLNAME_9_Box_Grid with both segments escaped by
/// Hw.FX.
/// </summary>
private string BuildReportUrl(string reportName, string owner) {
DDv builder = new DDv();
char first = reportName[0];
if (first != '_' && !char.IsLetter(first)) {
builder.Kh("XMLNAME_");
}
for (int i = 0; i < reportName.Length; i++) {
char c = reportName[i];
bool isLetterOrDigit = char.IsLetterOrDigit(c);
if (isLetterOrDigit && c > '\u007f') {
return null;
}
bool isValid = isLetterOrDigit || c == '_' || c == '-' || c == '.';
if (isValid) {
builder.Kh(c);
} else {
builder.Kh('_');
}
}
string url = this.raasUrl + "/" + Hw.FX(owner) + "/" + Hw.FX(builder.ToString());
return url;
}
/// <summary>
/// Rows with no namespace, no System_User_ID owner or no buildable URL are dropped. When a URL
/// repeats, its entry is replaced by null, so no report with that URL is listed.
/// </summary>
public void uT(fbM row) {
DIw values = row.jP();
string ns = values.Kx("Namespace");
if (Hw.Fe(ns)) {
return ;
}
string reportName = values.Kx("Report");
string owner = null;
// The first owner ID whose paired type matches System_User_ID is used.
for (int i = 0; i < values.KP("OwnerIDs"); i++) {
string ownerType = values.vv("OwnerTypes", i);
if (!Hw.HY(ownerType, "System_User_ID")) {
continue;
}
owner = values.vv("OwnerIDs", i);
break;
}
if (Hw.Fe(owner)) {
return ;
}
string url = this.BuildReportUrl(reportName, owner);
if (Hw.Fe(url)) {
return ;
}
if (this.reports.ContainsKey(url)) {
this.reports.xK(url, null);
return ;
}
string description = Hw.ayh(values.Kx("BriefDesc"), "This report did not provide a description");
DIw report = base.s.jv();
report.vL("TableName", reportName);
report.vL("other:ReportURL", url);
report.vL("other:ReportURN", ns);
report.vL("Description", description);
report.vL("TableType", "VIEW");
report.vL("BaseCatalogName", base.A.Ao());
report.vL("BaseSchemaName", "Reports");
this.reports.xK(url, report);
}
public void um(int code, string text) {
}
public void B(string name, int index, string value) {
}
public void ui(int code, string text) {
}
public void uq(string name, string value) {
}
public void d(int code, string name, string value) {
}
public void uA(string name, bool[] flags) {
}
public void i(string first, string second, string third, string fourth, string fifth, bool flag) {
}
public void A(byte[] buffer, string first, string second, string third, bool[] flags) {
}
public void Z(string text) {
}
public void um(int code) {
}
public void h(int code) {
}
public void K(string name, int index, string value) {
}
}

internal class DNA {
private KI table;
private Egx<string> parameters;
private fgH<string, string> promptNames;
private fgH<string, string> promptValues;
public DNA(KI table) {
this.table = table;
this.parameters = new Egx<string>();
this.promptNames = new fgH<string, string>();
this.promptValues = new fgH<string, string>();
}
public void I(ERU expression) {
if (expression is EcI) {
EcI condition = (EcI)expression;
// Only AND nodes are descended into; prompts under any other condition kind are ignored.
if (condition.U() == EUY.And) {
this.I(condition.e());
this.I(condition.S());
}
} else if (expression is Ecf) {
Ecf comparison = (Ecf)expression;
Eow op = comparison.J();
EcU column;
ERU value;
if (comparison.H() is EcU) {
column = (EcU)comparison.H();
value = comparison.V();
} else if (comparison.V() is EcU) {
column = (EcU)comparison.V();
value = comparison.H();
} else {
return;
}
// Column-to-column comparisons are skipped, and non-prompt columns are left alone.
if (!(value is EcU)) {
Ezf info = this.table.k(column.X());
bool isPrompt = !Hw.Fe(info.Lr("other:PromptName"));
if (!isPrompt) {
return;
}
string promptName = info.Lr("other:PromptName");
string promptType = info.Lr("other:PromptType");
int dataType = info.y();
// Each prompt may be set only once per query; a second comparison on the same prompt throws.
if (this.promptNames.ContainsKey(promptName)) {
throw DND.H("Prompt [{0}] has already been given a value in this query.", info.e());
}
if (op != Eow.Equal && op != Eow.In) {
throw DND.H("Prompt [{0}] does not support the {1} operator.", info.e(), Ecf.b(op));
}
// A list is accepted only with IN on a multipleid prompt; a list compared with Equal returns
// without adding anything.
if (value is Eco) {
if (op != Eow.In) {
return;
}
if (!Hw.HY(promptType, "multipleid")) {
throw DND.H("Prompt [{0}] does not support the {1} operator.", info.e(), Ecf.b(op));
}
DDv ids = new DDv();
Eco list = (Eco)value;
string lastId = null;
ERU[] items = list.f();
for (int i = 0; i < items.Length; i++) {
ERU item = items[i];
ENj literal = item.sm();
// Null and empty items are skipped, and IDs containing '!' are rejected because '!' joins the IDs.
// Example: IN ('a1', '', 'b2') gives "a1!b2" under "<prompt>!WID", and 'b2' is recorded as the
// prompt value.
if ((literal == null) || (literal.n() == ENb.Null)) {
continue;
}
string id = literal.H("");
if (Hw.Fe(id)) {
continue;
} else if (id.Contains("!")) {
throw DND.H("Prompt [{0}] requires an ID value, but [{1}] is not a valid Workday ID.", info.e(), id);
}
lastId = id;
if (ids.b() > 0) {
ids.Kh("!");
}
ids.Kh(id);
}
if (Hw.Fe(lastId)) {
throw DND.H("Could not find any valid ID values in prompt [{0}] list.", info.e());
}
this.parameters.Add(Hw.FX(promptName + "!WID") + "=" + Hw.FX(ids.ToString()));
this.promptNames.xK(promptName, promptName);
this.promptValues.xK(info.e(), lastId);
} else {
if (comparison.J() != Eow.Equal) {
throw DND.H("Prompt [{0}] does not support the {1} operator.", info.e(), Ecf.b(op));
}
ENj literal = value.sm();
if ((literal == null) || (literal.n() == ENb.Null)) {
return;
}
string name = promptName;
string text;
// ID prompts get "!WID" appended to the parameter name. Other values are formatted by column data
// type: 6 and 5 with the two DNg patterns, 3 as "1" or "0", and anything else as plain text.
if (Hw.HY("singleid", promptType) || Hw.HY("multipleid", promptType)) {
text = literal.H("");
if (Hw.Fe(text) || text.Contains("!")) {
throw DND.H("Prompt [{0}] requires an ID value, but [{1}] is not a valid Workday ID.", info.e(), text);
}
name = promptName + "!WID";
} else if (dataType == 6) {
text = ww.e(literal.H("")).@is(DNg.B);
} else if (dataType == 5) {
text = ww.e(literal.H("")).@is(DNg.t);
} else if (dataType == 3) {
text = (Hw.Hs(literal.H(""), false)) ? "1" : "0";
} else {
text = literal.H("");
}
this.parameters.Add(Hw.FX(name) + "=" + Hw.FX(text));
this.promptNames.xK(promptName, promptName);
this.promptValues.xK(info.e(), text);
}
}
}
}
public Egx<string> O() {
// Meant to run after I. It throws for the first non-optional prompt column that received no value,
// and otherwise returns the accumulated parameters.
for (int i = 0; i < this.table.O(); i++) {
Ezf column = this.table.t(i);
bool isPrompt = (!Hw.Fe(column.Lr("other:PromptName")));
if (!isPrompt) {
continue;
}
bool isOptional = Hw.Hs(column.Lr("other:PromptOptional"), true);
if (isOptional) {
continue;
}
string promptName = column.Lr("other:PromptName");
if (!this.promptNames.ContainsKey(promptName)) {
throw DND.H("Prompt [{0}] is required, but no valid value was found in the query.", column.e());
}
}
Egx<string> result = this.parameters;
return result;
}
/// <summary>
/// Maps only columns whose IsAggregate flag equals the argument and that have an XPath, so prompt
/// pseudo-columns are never included.
/// </summary>
public DfU H(bool aggregate) {
DfU mappings = new DfU();
for (int i = 0; i < this.table.O(); i++) {
Ezf column = this.table.t(i);
bool isAggregate = Hw.Hs(column.Lr("other:IsAggregate"), false);
if (isAggregate != aggregate) {
continue;
}
string xpath = column.Lr("other:XPath");
if ((Hw.Fe(xpath))) {
continue;
}
mappings.g(xpath, column.e());
}
DfU result = mappings;
return result;
}
public fgH<string, string> I() {
fgH<string, string> result = this.promptValues;
return result;
}
}

internal class DNg {
public DNg() {
}
/// <summary>
/// Pattern for a date alone; B adds the time and a zone offset.
/// </summary>
public static string t = "yyyy-MM-dd";
public static string B = "yyyy-MM-dd'T'HH:mm:ssZ";
}
internal class DNx {
public DNx() {
}
}

/// <summary>
/// Rules for the Reports table: FL accepts only column references, the other expression checks all
/// return false, and Tj selects prompt columns.
/// </summary>
internal class DNo : DNY {
public DNo() : base("Reports") {
}
protected internal override bool FL(ERN node) {
bool result = (node is EcU);
return result;
}
protected internal override bool FB(ERU expression) {
bool result = false;
return result;
}
protected internal override bool Fd(ERU expression) {
bool result = false;
return result;
}
protected internal override bool Fo(ERU expression) {
bool result = false;
return result;
}
protected internal override bool Fs(ERz expression) {
bool result = false;
return result;
}
protected internal override bool FE(EUU expression) {
bool result = false;
return result;
}
/// <summary>
/// Returns 100 for multipleid prompts, 1 for other prompts when g is true, and -1 for non-prompt
/// columns or when g is false.
/// </summary>
protected internal override int TK(Ezf column) {
string promptType = column.Lr("other:PromptType");
int result;
if (Hw.Fe(promptType)) {
result = -1;
} else if (Hw.HY(promptType, "multipleid")) {
result = 100;
} else if (this.g) {
result = 1;
} else {
result = -1;
}
return result;
}
protected internal override bool Tj(Ezf column) {
string promptType = column.Lr("other:PromptType");
bool result = (!Hw.Fe(promptType));
return result;
}
}

internal class DNR : DNT, bP {
public string PB() {
string a = null;
return a;
}
/// <summary>
/// A non-empty rows@next value is parsed as an offset with Hw.Hg, which defaults to 0, and passed
/// to S when d.jT() is true; otherwise Q is called. With no next-page value, a new DNc is passed to
/// D and S starts at 0.
/// </summary>
public void xw(fbM context) {
jw(context);
this.t();
string nextPage = context.dT("rows@next");
int offset;
if (!Hw.Fe(nextPage)) {
offset = Hw.Hg(nextPage, 0);
if (this.d.jT()) {
this.S(offset);
} else {
Q();
}
} else {
this.D(new DNc());
this.S(0);
}
}
}
}
