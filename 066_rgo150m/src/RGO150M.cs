using System;

namespace rgo150m {
	/// <summary>
	/// Represents a container for the subscribe request.
	/// </summary>
	internal sealed class Xq : ICloneable {

/// <summary>
/// The request dedicated constructor.
/// </summary>
public Xq() {
L();
}

		private bool allCustomFields;

private Fu feedUrl = new Fu();

private Fu flowId = new Fu();

/// <summary>
/// Clear all data from the request object.
/// </summary>
public void L() {

allCustomFields = false;

feedUrl.I();

flowId.I();
}

/// <summary>
/// Gets the feedURL value.
/// </summary>
/// <returns>The feedURL value.</returns>
public string k() {
string result = feedUrl.W();
return result;
}

/// <summary>
/// Sets the feedURL value.
/// </summary>
/// <param name="value">The feed URL value.</param>
public void H(string value) {
feedUrl.y(value);
}

/// <summary>
/// Gets the flowID value.
/// </summary>
/// <returns>The flowID value.</returns>
public string D() {
string result = flowId.W();
return result;
}

/// <summary>
/// Sets the flowID value.
/// </summary>
/// <param name="value">The flow ID value.</param>
public void e(string value) {
flowId.y(value);
}

/// <summary>
/// Gets the allCustomFields value.
/// </summary>
/// <returns>The allCustomFields value.</returns>
public bool W() {
bool result = allCustomFields;
return result;
}

/// <summary>
/// Sets the allCustomFields value.
/// </summary>
/// <param name="value">The allCustomFields value.</param>
public void j(bool value) {
allCustomFields = value;
}		
		/// <summary>
		/// MemberwiseClone copies the field references, so the clone shares its Fu instances with
		/// the original.
		/// </summary>
		public object Clone() {
object result = MemberwiseClone();
return result;
}
}
	}

namespace rgo150m {
	/// <summary>
	/// Represents a container for the unsubscribe request.
	/// </summary>
	internal sealed class XF : ICloneable {

/// <summary>
/// The request dedicated constructor.
/// </summary>
public XF() {
u();
}

		private Fu feedUrl = new Fu();private Fu subscriptionId = new Fu();

/// <summary>
/// Clear all data from the request object.
/// </summary>
public void u() {

feedUrl.I();subscriptionId.I();
}

/// <summary>
/// Gets the feedURL value.
/// </summary>
/// <returns>The feedURL value.</returns>
public string T() {
string result = feedUrl.W();
return result;
}

/// <summary>
/// Sets the feedURL value.
/// </summary>
/// <param name="value">The feed URL value.</param>
public void H(string value) {
feedUrl.y(value);
}

/// <summary>
/// Gets the subscriptionID value.
/// </summary>
/// <returns>The subscriptionID value.</returns>
public string D() {
string result = subscriptionId.W();
return result;
}

/// <summary>
/// Sets the subscriptionID value.
/// </summary>
/// <param name="value">The subscription ID value.</param>
public void p(string value) {
subscriptionId.y(value);
}		
		public object Clone() {
object result = MemberwiseClone();
return result;
}
}
	}

namespace rgo150m {
	/// <summary>
	/// Represents a container for the getSubscriptions request.
	/// </summary>
	internal sealed class Xa : ICloneable {

/// <summary>
/// The request dedicated constructor.
/// </summary>
public Xa() {
T();
}

		private bool sortByPrimaryKey;

private Fu primaryKeyColumn = new Fu();

/// <summary>
/// Clear all data from the request object.
/// </summary>
public void T() {

sortByPrimaryKey = false;

primaryKeyColumn.I();
}

/// <summary>
/// Gets the primaryKeyColumn value.
/// </summary>
/// <returns>The primaryKeyColumn value.</returns>
public string c() {
string result = primaryKeyColumn.W();
return result;
}

/// <summary>
/// Sets the primaryKeyColumn value.
/// </summary>
/// <param name="value">The primary key column value.</param>
public void H(string value) {
primaryKeyColumn.y(value);
}

/// <summary>
/// Gets the SortByPrimaryKey value.
/// </summary>
/// <returns>The SortByPrimaryKey value.</returns>
public bool j() {
bool result = sortByPrimaryKey;
return result;
}

/// <summary>
/// Sets the SortByPrimaryKey value.
/// </summary>
/// <param name="value">The SortByPrimaryKey value.</param>
public void R(bool value) {
sortByPrimaryKey = value;
}		
		public object Clone() {
object result = MemberwiseClone();
return result;
}
}
	}

namespace rgo150m {
	/// <summary>
	/// Represents a container for the JSON object elements.
	/// </summary>
	internal sealed class XO : ICloneable {
		private int valueType;
private int valueFormat;

private Fu tokenName = new Fu();

private Fu tokenValue = new Fu();

private JM children = new JM();

private Fu tokenPath = new Fu();
/// <summary>
/// Initializes a new token.
/// </summary>
public XO()
{
Reset();
}

		private void Reset() {
tokenName.I();
tokenValue.I();
tokenPath.I();
children.Clear();
valueType = 0;
valueFormat = 0;
}

/// <summary>
/// Gets the Name value.
/// </summary>
/// <returns>The Name value.</returns>
public string H() {
string result = tokenName.W();
return result;
}

/// <summary>
/// Sets the Name value.
/// </summary>
/// <param name="value">The Name value to set.</param>
public int m(string value) {
int result = tokenName.y(value);
return result;
}

/// <summary>
/// Gets the Value value.
/// </summary>
/// <returns>The Value value.</returns>
public string F() {
string result = tokenValue.W();
return result;
}

/// <summary>
/// Gets the Value value as a boolean.
/// </summary>
/// <returns>The Value value.</returns>
public bool Q() {
// The value is compared as "true" after calling p, so the check depends on what p does to the
// case.
tokenValue.p();
bool flag = tokenValue.G("true");
if (flag) {
return true;
}
return false;
}

/// <summary>
/// Sets the Value value.
/// </summary>
/// <param name="value">The Value value to set.</param>
public void F(bool value) {
bool flag = !value;
if (!flag) {
H("true");
}
 else {
H("false");
}
}

/// <summary>
/// Sets the Value value.
/// </summary>
/// <param name="value">The Value value to set.</param>
public void H(string value) {
// Setting a non-empty value resets the type to scalar (0).
tokenValue.y(value);
bool flag = L(value) <= 0;
if (!flag) {
k(0);
}
}

/// <summary>
/// Gets the ValueType value.
/// </summary>
/// <returns>The ValueType value.</returns>
public int x() {
int result = valueType;
return result;
}

/// <summary>
/// Sets the ValueType value.
/// </summary>
/// <param name="value">The ValueType value to set.</param>
public int k(int value) {
valueType = value;
int result = 0;
return result;
}

		///<summary>
///Loads a JSON object from the specified field string.
///</summary>
///<param name="messageDoc">The message containing the field.</param>
///<param name="xPathName">The path to the field.</param>
public void u(vw messageDoc, string xPathName) {
// The children are cleared before loading, so reloading a token never duplicates them.
L();
messageDoc.YI(xPathName);
tokenPath.y(xPathName);
Fu pd;
XO yh;
// A node without children is a scalar; its value is unquoted and its type set to 0.
bool flag = messageDoc.L() > 0;
if (!flag) {
pd = new Fu();
m(messageDoc.s());
pd.y(messageDoc.z());
j(pd);
H(pd.W());
k(0);
}
 else {
Fu value;
value = new Fu();
int a = messageDoc.L();
m(messageDoc.s());
for (int i = 0; i < a; i++) {
yh = new XO();
value.y(xPathName);
value.F("/[");
value.u(i + 1);
value.F("]");
yh.u(messageDoc, value.W());
W(yh);
// The type becomes 2 (object) when the last child has a name and 1 (array) otherwise, because each
// pass overwrites the previous setting.
flag = L(yh.H()) <= 0;
if (!flag) {
k(2);
}
 else {
k(1);
}
}
}
}

/// <summary>
/// Saves a JSON object to the given string.
/// </summary>
/// <param name="buff">The output string.</param>
public void T(Fu buff) {
int name = tokenName.o();
bool flag = name <= 0;
if (!flag) {
buff.F("\"");
buff.F(H());
buff.F("\":");
}
// A leaf with an empty value is written by type: "" for 0, [] for 1, {} for 2.
flag = o() <= 0;
if (flag) {
flag = L(F()) <= 0;
if (!flag) {
// Format 0 quotes the value; any other format writes it raw, e.g. for numbers.
flag = valueFormat == 0;
if (flag) {
buff.F("\"");
buff.F(F());
buff.F("\"");
}
 else {
buff.F(F());
}
}
 else {
flag = x() == 0;
if (flag) {
buff.F("\"\"");
}
 else {
flag = x() == 1;
if (flag) {
buff.F("[]");
}
 else {
buff.F("{}");
}
}
}
}
 else {
int a = o();
bool isObject = false;
// Brackets are chosen from the first child only: a named first child gives an object, an unnamed
// one an array.
XO tok = u(0);
flag = L(tok.H()) <= 0;
if (!flag) {
isObject = true;
}
flag = isObject;
if (flag) {
buff.F("{\r\n");
}
 else {
buff.F("[\r\n");
}
for (int i = 0; i < a; i++) {
tok = u(i);
tok.T(buff);
flag = i == a - 1;
if (!flag) {
buff.F(",\r\n");
}
 else {
buff.F("\r\n");
}
}
flag = isObject;
if (flag) {
buff.F("}\r\n");
}
 else {
buff.F("]\r\n");
}
}
}

/// <summary>
/// Adds a string type token to the token list.
/// </summary>
/// <param name="name">The string name.</param>
/// <param name="value">The string value.</param>
public void H(string name, string value) {
XO token = new XO();
token.m(name);
token.H(value);
W(token);
}

/// <summary>
/// Adds a bool type token to the token list.
/// </summary>
/// <param name="name">The bool name.</param>
/// <param name="value">The bool value.</param>
public void c(string name, bool value) {
XO token = new XO();
token.m(name);
token.F(value);
W(token);
}		
		/// <summary>
		/// The clone gets its own child list and string holders, so changes to it leave the
		/// original unchanged.
		/// </summary>
		public object Clone() {
XO result = (XO)MemberwiseClone();
result.tokenName = new Fu();
result.tokenName.y(tokenName.W());
result.tokenValue = new Fu();
result.tokenValue.y(tokenValue.W());
result.tokenPath = new Fu();
result.tokenPath.y(tokenPath.W());
result.children = new JM();
for (int i = 0; i < o(); i++) {
result.children.Add(u(i).Clone());
}
return result;
}

/// <summary>
/// Adds a XO token to the array.
/// </summary>
/// <param name="tok">The token to add.</param>
public void W(XO tok) {
				children.Add(tok);
}

/// <summary>
/// Gets the token count.
/// </summary>
/// <returns>The count of the array.</returns>
public int o() {
int a = children.N();
return a;
}

		/// <summary>
/// Clears the token list.
/// </summary>
public void L() {
children.Clear();
}

/// <summary>
/// Gets an XO at the specified index.
/// </summary>
/// <param name="index">The 0 based index into the array.</param>
/// <returns>The object at the specified index.</returns>
public XO u(int index) {
XO result;
bool flag = index >= 0 && index < children.N();
if (!flag) {
result = null;
}
 else {
result = (XO)children.s(index);
}
return result;
}

		/// <summary>
/// Gets the length of a string, treating null as empty.
///</summary>
///<param name="value">the string to calculate</param>
///<returns>size</returns>
public static int L(string value) {
int result;
bool flag = value == null;
if (flag) {
result = 0;
}
 else {
result = value.Length;
}
return result;
}

/// <summary>
/// Removes the surrounding double quotes from the buffer.
///</summary>
///<param name="value">the buffer</param>
public static void j(Fu value) {
bool b = false;
bool flag = value.I("\"");
if (flag) {
value.D(1);
b = true;
}
// Both quotes are stripped only when the value starts and ends with one; after the leading quote
// is removed, a lone closing quote clears the buffer.
flag = !b || !value.e("\"");
if (!flag) {
flag = value.o() == 1;
if (flag) {
value.I();
}
 else {
value.c(0, value.o() - 1);
}
}
}
}
	}

namespace rgo150m {
	/// <summary>
	/// Represents the internal implementation of a rest client.
	/// </summary>
	internal sealed class XH : XS {
		/// <summary>
///Defines the type of rest request.
///</summary>
protected internal int h;

private vw jsonParser;
private int pagingStyle;

private Xw schemaCache = null;
private Fu resourceId = new Fu();

private Fu feedUrl = new Fu();

private Fu pageToken = new Fu();

private Fu itemsPath = new Fu();

private JM entryTokens = new JM();
		/// <summary>
///Initializes a new instance of a <see cref="XH"/> object.
///</summary>
///<param name="parentHandle">the parent object</param>
///<param name="stat">the statistics object</param>
///<param name="cache">the schema cache</param>
public XH(object parentHandle, object stat, Xw cache)
: base(parentHandle, stat) {
jsonParser = new vw(parentHandle, stat);
schemaCache = cache;
agf.y("application/json");
pagingStyle = 0;
// Items are read from this path by default, so paged responses are expected to list entries under
// an "items" array.
itemsPath.y("/json/items");
// Construction does not fail when the reset throws.
try {
ResetRequest();
}
 catch (Exception)
 {
}
		}

		private void ResetRequest() {
h = 2;
ResetParser();
resourceId.I();
feedUrl.I();
entryTokens.Clear();
pageToken.I();
}

/// <summary>
/// (Required) Sets the id for a resource.
/// </summary>
/// <param name="value">The id for a resource.</param>
public void m(string value) {
resourceId.y(value);
}

/// <summary>
/// Gets the id for a resource.
/// </summary>
/// <returns>The id associated with a resource.</returns>
public string L() {
string result = resourceId.W();
return result;
}

/// <summary>
/// Gets the base URL.
/// </summary>
/// <returns>The base URL.</returns>
public string F() {
string result = feedUrl.W();
return result;
}

/// <summary>
/// Sets the page token in the rest client.
/// </summary>
/// <param name="value">the page token supplied in the request.</param>
public void v(string value) {
pageToken.y(value);
}

/// <summary>
/// Gets the page token for the data feed.
/// </summary>
/// <returns>The next page token.</returns>
public string m() {
string result = pageToken.W();
return result;
}

/// <summary>
/// Sets the type of request to perform.
/// </summary>
/// <param name="value">The request type.</param>
public void D(int value) {
h = value;
}

public void e(string value) {
jsonParser.YI(value);
}

public string p() {
string result = jsonParser.Q();
return result;
}

public string I() {
string result = jsonParser.s();
return result;
}

public string e() {
string result = jsonParser.W();
return result;
}

public string N() {
string result = jsonParser.p();
return result;
}

public string T() {
string result = jsonParser.z();
return result;
}

public JM G() {
JM result = jsonParser.m();
return result;
}
public override void Kr() {
ResetRequest();
base.Kr();
}

		public void H(string value, JM attr, bool blankEtag) {
Fu scratch, outputStr;
// The caller is required to supply the target URL for an add.
bool flag = !(((XL)this).o(value) == 0);
if (!flag) {
throw new YM(601, "You must provide an URL when performing an Add.");
}
// A new entry can be added only while no ETag is held; calling g with -1 and blank set clears the
// ETag together with the entry tokens.
flag = age.o() == 0;
if (!flag) {
throw new YM(611, "The ETag value must be empty before creating a new entry. Set Index to -1 to clear existing entries.");
}
h = 0;
scratch = new Fu();
outputStr = new Fu();
// With blankEtag set, the attributes are appended to the URL before sending.
flag = !blankEtag;
if (!flag) {
m(value, outputStr, attr);
value = outputStr.W();
}
// The body is the current entry's tokens written out as a JSON object.
u(scratch);
h(value, 2, 2, scratch.W());
}

		public void s(JM attr, bool blankEtag) {
bool flag = resourceId.o() != 0 || (feedUrl.o() != 0);
if (!flag) {
throw new YM(601, "You must provide an URL when performing an Add.");
}
flag = age.o() == 0;
if (!flag) {
throw new YM(611, "The ETag value must be empty before creating a new entry. Set Index to -1 to clear existing entries.");
}
flag = !(feedUrl.o() == 0);
if (!flag) {
H(L(), attr, blankEtag);
}
 else {
H(feedUrl.W(), attr, blankEtag);
}
}

		public void E(string value, bool upload, JM attr, bool blankEtag) {
Fu scratch, outputStr;
bool flag = ((resourceId.o() != 0 || (feedUrl.o() != 0)) && ((XL)this).o(value) != 0);
if (!flag) {
throw new YM(601, "You must provide an URL when performing an Update.");
}
h = 0;
scratch = new Fu();
outputStr = new Fu();
flag = !blankEtag;
if (!flag) {
m(value, outputStr, attr);
value = outputStr.W();
}
u(scratch);
// An upload sends a different first request code (5 rather than 4); both pass 5 as the second
// code.
flag = !upload;
if (!flag) {
h(value, 5, 5, scratch.W());
}
 else {
h(value, 4, 5, scratch.W());
}
}

		public void f(bool upload, JM attr, bool blankEtag) {
Fu value;
bool flag = ((resourceId.o() != 0 || (feedUrl.o() != 0)));
if (!flag) {
throw new YM(601, "You must provide an URL when performing an Update.");
}
// The update target is taken from the current entry's "id" token, so an entry is required to be
// selected first.
flag = !(((XL)this).o(H("id")) == 0);
if (!flag) {
throw new YM(601, "Invalid entry index, can't get entry id.");
}
value = new Fu();
n(H("id"), value);
E(value.W(), upload, attr, blankEtag);
}

		public void l(JM attr, bool blankEtag) {
f(true, attr, blankEtag);
}
public void c() {
T(-1);
}

		public void T(int maxResults) {
JM blank;
blank = new JM();
T(blank, maxResults);
}

		public void T(JM attr, int maxResults) {
Fu scratch;
JM newAttr;
bool flag = (((XL)this).o(L()) != 0 || (feedUrl.o() != 0));
if (!flag) {
throw new YM(601, "URL is empty.");
}
h = 1;
scratch = new Fu();
// Style 1 returns a complete next-page URL, so it replaces the feed URL and no other attributes
// are added.
flag = pageToken.o() <= 0 || (pagingStyle != 1);
if (!flag) {
scratch.y(pageToken.W());
}
 else {
newAttr = new JM();
bool foundPageAttr = false;
bool foundMaxResultsAttr = false;
// Only style 0 sends the page token as a "pageToken" query attribute, and only style 0 uses
// "maxResults" rather than "top".
bool usePageToken = pagingStyle == 0;
String useAttr = (pagingStyle == 0 ? "maxResults" : "top");
for (int i = 0; i < attr.N(); i++) {
LX lf = (LX)attr.s(i);
flag = usePageToken && (n(lf.k(), "pageToken") == 0);
if (flag) {
foundPageAttr = true;
}
flag = (n(lf.k(), useAttr) == 0);
if (flag) {
foundMaxResultsAttr = true;
}
newAttr.Add(lf);
}
flag = usePageToken;
if (flag) {
// A "pageToken" attribute passed by the caller takes precedence over the stored token.
flag = foundPageAttr || !(pageToken.o() > 0);
if (!flag) {
LX token = new LX();
token.e("pageToken");
token.s(pageToken.W());
newAttr.Add(token);
}
}
// A negative maxResults, such as the -1 used by the parameterless overload, adds no page-size
// attribute.
flag = foundMaxResultsAttr || maxResults < 0;
if (!flag) {
LX ma = new LX();
ma.e(useAttr);
ma.H(maxResults);
newAttr.Add(ma);
}
// When the feed URL is set it is used in preference to the resource id.
flag = !(feedUrl.o() == 0);
if (!flag) {
m(L(), scratch, newAttr);
}
 else {
m(feedUrl.W(), scratch, newAttr);
}
}
h(scratch.W(), 1, 1, "");
}
		public override void KM() {
R(H("id"));
}

		public void R(string value) {
bool flag = (resourceId.o() != 0 || (feedUrl.o() != 0));
if (!flag) {
throw new YM(601, "You must provide an URL when performing an Delete.");
}
flag = !(((XL)this).o(value) == 0);
if (!flag) {
throw new YM(601, "Invalid entry index, can't get entry id.");
}
// Setting type 2 means the response to a delete is not parsed into entries.
h = 2;
Fu scratch;
scratch = new Fu();
n(value, scratch);
h(scratch.W(), 3, 6, "");
}

		public void o(string value) {
Fu scratch;
bool flag = (resourceId.o() != 0 || (feedUrl.o() != 0));
if (!flag) {
throw new YM(601, "You must provide an URL when performing get entry.");
}
h = 0;
scratch = new Fu();
n(value, scratch);
h(scratch.W(), 1, 1, "");
}

		protected internal override String P(Ye ycPrp) {
String result;
bool flag = !ycPrp.W("FeedURL");
if (!flag) {
flag = !ycPrp.j();
if (!flag) {
result = feedUrl.W();
}
 else {
feedUrl.y(ycPrp.H());
result = "";
}
}
 else
{
result = base.P(ycPrp);
}
return result;
}

		/// <summary>
		/// A non-null exception is rethrown as is when the response body is empty or the code is
		/// 301; any other code with a body is turned into a service error.
		/// </summary>
		protected internal override void i(YM exception, bool strip) {
Fu ps = new Fu();
c(ps);
bool flag = exception == null;
if (!flag) {
flag = ps.o() <= 0 || exception.a() == 301;
if (!flag) {
ThrowServiceError(ps);
}
 else {
throw exception;
}
}
// Successful responses are parsed only when strip is set.
flag = !strip;
if (!flag) {
ParseResponse(ps.W());
}
}
		public int s() {
int result = schemaCache.s();
return result;
}

		/// <summary>
		/// After the base handling, Z is given the schema cache's s() value.
		/// </summary>
		protected internal override void KA(int value) {
base.KA(value);
base.Z(s());
}
		private void ResetParser() {
jsonParser.T();
jsonParser.I(true);
// Without a schema cache the parser's L flag is set to true.
jsonParser.L(schemaCache != null ? !schemaCache.G() : true);
}

		/// <summary>
		/// The error message is read from "/json/error/message"; when that fails the raw response
		/// text is used instead.
		/// </summary>
		private void ThrowServiceError(Fu psrInput) {
Fu errMsg = new Fu();
ResetParser();
try {
jsonParser.Yn(psrInput.W());
}
 catch (Exception)
 {
// A body that is not JSON is reported with code 605 and the raw text.
throw new YM(605, psrInput.W());
}
try {
jsonParser.YI("/json/error/message");
errMsg.y(jsonParser.z());
XO.j(errMsg);
}
 catch (Exception)
 {
errMsg.W(psrInput.m());
}
bool flag = schemaCache == null;
if (!flag) {
schemaCache.I(errMsg);
}
// Authentication messages map to code 602 so they can be told apart from the generic 605 service
// error.
flag = !errMsg.kP("Invalid Credentials") && !errMsg.kP("Login Required");
if (!flag) {
throw new YM(602, errMsg.W());
}
throw new YM(605, errMsg.W());
}
		private void ParseResponse(string result) {
bool nextLink;
// A request type of 2 is the reset default and also what a delete sets, so such responses are
// never parsed into entries.
bool flag = h == 2;
if (!flag) {
// The current index and the entry list are cleared before parsing, so an empty body leaves no
// stale entries from the previous response.
base.M = -1;
base.x.a(0);
flag = result != null && ((XL)this).o(result) > 0;
if (flag) {
ResetParser();
jsonParser.Yn(result);
jsonParser.YI("/json");
flag = h == 0;
// A single-entry response (request type 0) treats the whole "/json" object as entry 0, not an
// items array.
if (flag) {
base.x.x("/json");
G(0);
Kr(0);
}
 else
{
string link = "";
// Paging style 1 reads "@odata.nextLink", 0 reads "nextPageToken" and 2 reads "cursor"; any other
// style leaves the path empty.
flag = pagingStyle == 1;
if (flag) {
link = "/json/@odata.nextLink";
}
 else {
flag = pagingStyle == 0;
if (flag) {
link = "/json/nextPageToken";
}
 else {
flag = pagingStyle == 2;
if (flag) {
link = "/json/cursor";
}
}
}
nextLink = false;
flag = !jsonParser.m(link);
if (!flag) {
nextLink = true;
}
 else {
// For style 1, when no next link is present a delta link is used as the page token instead.
flag = pagingStyle == 1;
if (flag) {
link = "/json/@odata.deltaLink";
flag = !jsonParser.m(link);
if (!flag) {
nextLink = true;
}
}
}
flag = !nextLink;
if (!flag) {
jsonParser.YI(link);
pageToken.y(jsonParser.z());
// Quotes around the link are stripped so the token can be sent back as is.
XO.j(pageToken);
}
 else {
// With no next link the page token is cleared, so the next list call starts again from the feed
// URL.
pageToken.I();
}
// When the items path is absent the entry count is reported as -1 rather than 0.
flag = !jsonParser.m(itemsPath.W());
if (!flag) {
jsonParser.YI(itemsPath.W());
int items = jsonParser.L();
for (int i = 0; i < items; i++) {
Fu TK = new Fu();
TK.y(itemsPath.W());
// Parser paths index array elements from 1, so item i is addressed as "/[i+1]", e.g. the first
// item is ".../items/[1]".
TK.F("/[");
TK.u(i + 1);
TK.F("]");
jsonParser.YI(TK.W());
base.x.x(TK.W());
G(i);
Kr(i);
}
}
 else {
G(-1);
}
}
}
}
}

		/// <summary>
		/// The ETag is written into the entry's "etag" token only when that token already exists,
		/// and is never added.
		/// </summary>
		public override void Kh(string ph) {
b("etag", ph, false);
base.Kh(ph);
}
		/// <summary>
		/// Selecting an entry always clears the token list and the ETag first, so an invalid index
		/// leaves nothing selected.
		/// </summary>
		public override void g(int value, bool blank) {
entryTokens.Clear();
age.I();
// An out-of-range index becomes -1 when blank is set; otherwise only -1 itself is accepted and
// anything else throws 629.
bool flag = value >= 0 && value < b();
if (!flag) {
flag = !blank;
if (!flag) {
value = -1;
}
 else {
flag = value == -1;
if (!flag) {
throw new YM(629, "Invalid entry index.");
}
}
}
base.M = value;
flag = value <= -1;
if (!flag) {
Fu json;
int count;
jsonParser.YI(base.x.m(value));
count = jsonParser.L();
json = new Fu();
// Each child of the entry is loaded as its own token tree, addressed from 1.
for (int i = 0; i < count; i++) {
XO node;
node = new XO();
json.y(base.x.m(value));
json.F("/[");
json.u(i + 1);
json.F("]");
node.u(jsonParser, json.W());
entryTokens.Add(node);
}
age.I();
// The ETag is taken from the first top-level "etag" token, matched by n, and none is held when the
// entry has none.
for (int i = 0; i < entryTokens.N(); i++) {
XO tok = (XO)entryTokens.s(i);
flag = n(tok.H(), "etag") == 0;
if (flag) {
age.y(tok.F());
break;
}
}
}
}
		protected internal void u(Fu retBuffer) {
retBuffer.I();
retBuffer.F("{\r\n");
for (int i = 0; i < entryTokens.N(); i++) {
XO tok = (XO)entryTokens.s(i);
tok.T(retBuffer);
bool flag = i >= entryTokens.N() - 1;
if (!flag) {
retBuffer.F(",\r\n");
}
 else {
retBuffer.F("\r\n");
}
}
retBuffer.F("}\r\n");
}

		protected internal XO s(string name) {
XO result = u(name, false);
return result;
}

		/// <summary>
		/// The first token matching by name is returned; with sw set a missing token is appended
		/// and returned.
		/// </summary>
		protected internal XO u(string name, bool sw) {
XO result;
bool flag;
for (int i = 0; i < entryTokens.N(); i++) {
XO tok = (XO)entryTokens.s(i);
flag = n(tok.H(), name) == 0;
if (flag) {
return tok;
}
}
flag = sw;
if (!flag) {
result = null;
} else {
XO tok = new XO();
tok.m(name);
entryTokens.Add(tok);
result = (XO)entryTokens.s(entryTokens.N() - 1);
}
return result;
}

		protected internal XO c(XO strip, string name) {
XO result = I(strip, name, false);
return result;
}

		protected internal XO I(XO psrRoot, string name, bool add) {
XO result;
bool flag = !(psrRoot == null);
if (!flag) {
result = null;
}
 else {
for (int i = 0; i < psrRoot.o(); i++) {
XO childTok = psrRoot.u(i);
flag = n(name, childTok.H()) == 0;
if (flag) {
return childTok;
}
}
flag = add;
if (!flag) {
result = null;
} else {
XO childTok = new XO();
childTok.m(name);
psrRoot.W(childTok);
result = psrRoot.u(psrRoot.o() - 1);
}
}
return result;
}

		protected internal string H(string name) {
string result;
XO psrRoot = s(name);
// A missing token yields an empty string, never null.
bool flag = psrRoot == null || n(psrRoot.H(), name) != 0;
if (!flag) {
result = psrRoot.F();
}
 else {
result = "";
}
return result;
}

		protected internal bool L(string name) {
bool result;
Fu pvrStr = new Fu();
pvrStr.y(H(name));
pvrStr.p();
bool flag = pvrStr.G("true");
if (flag) {
result = true;
}
 else {
result = false;
}
return result;
}

		protected internal void b(string name, string value, bool add) {
XO psrRoot = s(name);
bool flag = psrRoot == null || n(psrRoot.H(), name) != 0;
if (!flag) {
psrRoot.H(value);
} else {
flag = !add;
if (!flag) {
XO psrRootTok = new XO();
psrRootTok.m(name);
psrRootTok.H(value);
// New top-level tokens go through D rather than Add, unlike those added in u and q.
entryTokens.D(psrRootTok);
}
}
}

		protected internal string W(string name, string childName) {
XO psrRoot = s(name);
bool flag = psrRoot == null;
if (!flag) {
XO childTok = c(psrRoot, childName);
flag = childTok == null;
if (!flag) {
return childTok.F();
}
}
return "";
}

		protected internal bool j(string name, string childName) {
bool result;
Fu pvrStr = new Fu();
pvrStr.y(W(name, childName));
pvrStr.p();
bool flag = pvrStr.G("true");
if (flag) {
result = true;
}
 else {
result = false;
}
return result;
}

		/// <summary>
		/// With add set, the parent is created when missing and the child is created only when
		/// absent; an existing child is overwritten even without add.
		/// </summary>
		protected internal void q(string name, string childName, string childValue, bool add) {
XO psrRoot = s(name);
bool flag = psrRoot == null;
if (!flag) {
XO childTok = c(psrRoot, childName);
flag = childTok == null;
if (!flag) {
childTok.H(childValue);
return;
}
}
flag = !add;
if (!flag) {
flag = !(psrRoot == null);
if (!flag) {
XO parentRoot = new XO();
parentRoot.m(name);
entryTokens.Add(parentRoot);
psrRoot = s(name);
}
XO childTok = c(psrRoot, childName);
flag = !(childTok == null);
if (!flag) {
XO newTok = new XO();
newTok.m(childName);
newTok.H(childValue);
psrRoot.W(newTok);
}
}
}

		/// <summary>
		/// Values are written as "True"/"False", which differs in case from the lowercase
		/// "true"/"false" produced by XO.F(bool).
		/// </summary>
		protected internal void g(string name, string childName, bool childValue, bool add) {
bool flag = !childValue;
if (!flag) {
q(name, childName, "True", add);
}
 else {
q(name, childName, "False", add);
}
}

		protected internal void N(string name) {
int index = -1;
bool flag;
for (int i = 0; i < entryTokens.N(); i++) {
XO tok = (XO)entryTokens.s(i);
flag = n(tok.H(), name) == 0;
if (flag) {
index = i;
break;
}
}
flag = index == -1;
if (!flag) {
entryTokens.R(index);
}
}

		/// <summary>
		/// The entry URL is the feed URL (or the resource id when no feed URL is set) joined to the
		/// id with a single "/", e.g. "base" and "42" give "base/42".
		/// </summary>
		protected internal void n(string value, Fu retVal) {
bool flag = !(((XL)this).o(value) == 0);
if (!flag) {
throw new YM(601, "You must provide an Entry ID.");
}
retVal.I();
flag = !(feedUrl.o() == 0);
if (!flag) {
retVal.ku(resourceId);
}
 else {
retVal.ku(feedUrl);
}
flag = retVal.e("/");
if (!flag) {
retVal.F("/");
}
retVal.ko(value);
}
		protected internal override void Kr(int entryNum) {
schemaCache.KM(entryNum);
}

		public override void J(int intParam, string value) {
schemaCache.B(intParam, value);
}

		public override void q(int colNum, string value) {
base.q(colNum, value);
schemaCache.d(colNum, value);
}

		public override void KB(int intParam) {
schemaCache.KE(intParam);
}

		public override void U(int colNum, string value) {
schemaCache.U(colNum, value);
}

		public override void S(string name, string value) {
schemaCache.C(name, value);
}

		public override void K(string colName, string colType, string colDefault, string colDataStr, string filter, bool key) {
schemaCache.w(colName, colType, colDefault, colDataStr, filter, key);
}

		public override void Ki(int desiredColumns) {
schemaCache.Kl(desiredColumns);
}

		public override void J(string value, int pos, string mode) {
schemaCache.t(value, pos, mode);
}

		public override void U(int intParam, long longParam, int paramLen, byte[] value) {
schemaCache.J(intParam, longParam, paramLen, value);
}

		public override void Kq(string fileName) {
schemaCache.Kq(fileName);
}

		public override void q(byte[] byt, String returnValue, String serviceId, String targetId, bool[] retCode) {
schemaCache.q(byt, returnValue, serviceId, targetId, retCode);
}
	}
}
