/*
 * Reads a WebDAV multistatus XML reply through parser callbacks and reports each response and its
 * properties to an IPropfindSink. StartElement and EndElement move a state value inward through
 * multistatus, response, propstat and prop, and back out. A depth counter absorbs elements the
 * current state does not handle. When sink.gte is true, well-known DAV properties collect into
 * fields and reach sink.w once per propstat. Otherwise each property's markup is rebuilt, stored
 * through an IPropertyBuilder, and labelled with its propstat status. Namespace declarations are
 * tracked locally for rebuilding tags, and on the sink for prefix lookup.
 */
namespace ConnectionProperties {
internal sealed class MultiStatusParser : AtomXmlWriter {
private IPropfindSink sink;
/// <summary>
/// Count of open elements below the current state's level; outside state 4 a positive value makes
/// both element callbacks only adjust it.
/// </summary>
private int skipDepth = 0;
private TextBuilder2 currentText;
private TextBuilder2 propertyXml;
private TextBuilder2 href = new TextBuilder2();
private TextBuilder2 status = new TextBuilder2();
private TextBuilder2 responseDescription = new TextBuilder2();
private TextBuilder2 displayName = new TextBuilder2();
private TextBuilder2 contentLanguage = new TextBuilder2();
private TextBuilder2 contentLength = new TextBuilder2();
private TextBuilder2 contentType = new TextBuilder2();
private TextBuilder2 lastModified = new TextBuilder2();
private bool isCollection = false;
/// <summary>
/// 0 outside multistatus, 1 inside multistatus, 2 inside response, 3 inside propstat, 4 inside
/// prop.
/// </summary>
private int state = 0;
/// <summary>
/// Sink property count when the current propstat opened, or -1 when none is open; it marks which
/// properties the propstat's status applies to.
/// </summary>
private int propstatStart = -1;
/// <summary>
/// nsPrefixes and nsUris are parallel lists: the URI at an index belongs to the prefix at the same
/// index.
/// </summary>
private NodeList nsPrefixes = new NodeList();
private NodeList nsUris = new NodeList();
/// <summary>
/// Attribute snapshot from the last BuildNamespaceAttributes call, read back when a property
/// element closes.
/// </summary>
private NodeList lastAttributes = new NodeList();
private ByteBuffer2 responseXml;
internal MultiStatusParser(IPropfindSink sink, object context) : base(null, context) {
this.sink = sink;
this.Hf(false);
this.Hd(true);
}

public override void AddCharacters(string text) {
if (text == null || text.Length == 0) {
return;
}

// Each character goes to both raw-markup buffers while they are active, then to the base class one
// at a time.
for (int i = 0; i < text.Length; i++) {
char c = text[i];
if (null != propertyXml) {
propertyXml.YLb(c);
}
if (null != responseXml) {
responseXml.N(c);
}
base.AddCharacters(StringUtil.k(text, i, i + 1));
}
}

public override void Reset() {
base.Reset();
state = 0;
}

/// <summary>
/// Emits an xmlns:prefix="uri" pair for every tracked namespace, then the attributes held in gtt;
/// failures reading an attribute are passed to Tc instead of stopping the build.
/// </summary>
private string BuildNamespaceAttributes() {
TextBuilder2 result = new TextBuilder2();
for (int i = 0; i < this.nsPrefixes.Count; i++) {
try {
result.YLb(" xmlns:").YLb((string)this.nsPrefixes[i]).YLb("=\"").YLb((string)this.nsUris[i]).YLb("\"");
} catch (System.Exception) {
}
}
for (int i = 0; i < this.gtt.Count; i++) {
AttributeNode attr = (AttributeNode)this.gtt[i];
try {
result.YLb(attr.a()).YLb("=\"").YLb(attr.V()).YLb("\"");
} catch (EdiException ex) {
this.Tc(ex);
}
}
this.lastAttributes = (NodeList) this.gtt.Clone();
return result.i();
}

public override void StartElement(string ns, string localName, string qName, bool isEmpty) {
// Text is captured only for the element just opened, so any nested start stops capture into the
// enclosing element's buffer.
this.currentText = null;
if (this.skipDepth > 0 && this.state != 4) {
this.skipDepth++;
return;
}
string name = ns + localName;
switch (this.state) {
case 0:
if (name.Equals("DAV:multistatus")) {
this.state = 1;
break;
}
this.skipDepth++;
break;
case 1:
if (name.Equals("DAV:response")) {
this.state = 2;
this.sink.F();
this.responseXml = new ByteBuffer2();
this.href = new TextBuilder2();
this.responseXml.B("<").B(qName).B(this.BuildNamespaceAttributes()).B(">");
break;
}
this.skipDepth++;
break;
case 2:
if (name.Equals("DAV:href")) {
// There is no break here: href and the status and responsedescription cases in state 3 also raise
// skipDepth, so their matching end only lowers it.
this.currentText = this.href;
} else if (name.Equals("DAV:propstat")) {
this.state = 3;
this.propstatStart = this.sink.e();
this.status = new TextBuilder2();
break;
}
this.skipDepth++;
break;
case 3:
if (name.Equals("DAV:status")) {
this.currentText = this.status;
} else if (name.Equals("DAV:prop")) {
this.state = 4;
break;
} else if (name.Equals("DAV:responsedescription")) {
this.currentText = this.responseDescription;
}
this.skipDepth++;
break;
case 4:
// skipDepth 0 means a direct child of prop, which is a property element; deeper elements only
// raise the count.
if (this.skipDepth == 0) {
if (this.sink.gte) {
if (name.Equals("DAV:displayname")) {
this.currentText = new TextBuilder2();
} else if (name.Equals("DAV:getcontentlanguage")) {
this.currentText = new TextBuilder2();
} else if (name.Equals("DAV:getcontentlength")) {
this.currentText = new TextBuilder2();
} else if (name.Equals("DAV:getcontenttype")) {
this.currentText = new TextBuilder2();
} else if (name.Equals("DAV:getlastmodified")) {
this.currentText = new TextBuilder2();
} else if (this.sink.gtg.u(localName) >= 0) {
this.currentText = new TextBuilder2();
}
} else {
// Starts a rebuilt copy of the property's opening tag; the matching closing tag is appended in
// EndElement.
this.propertyXml = new TextBuilder2();
this.propertyXml.YLb("<").YLb(qName).YLb(this.BuildNamespaceAttributes()).YLb(isEmpty ? "/>" : ">");
}
}
this.skipDepth++;
break;
}
}

public override void EndElement(string ns, string localName, string qName, bool isEmpty) {
if (this.skipDepth > 0 && this.state != 4) {
this.skipDepth--;
return;
}
switch (this.state) {
case 1:
this.state = 0;
break;
case 2:
this.state = 1;
if (!this.sink.gte) {
this.sink.G(this.href.i(), this.responseXml.l());
}
this.href = null;
this.responseXml = null;
break;
case 3:
this.state = 2;
if (this.sink.gte) {
// In this mode the collected values go out together, and no status text is applied.
this.sink.w(this.href.i(), this.displayName.i(), this.contentLanguage.i(), this.contentLength.i(), this.contentType.i(), this.lastModified.i(), this.isCollection);
} else {
try {
 string code = this.GetStatusCode(this.status.i());
 string text = this.GetStatusText(this.status.i());
 // The description is appended only to a non-200 status with a description, so a 404 line with
 // description "gone" reads "Not Found: gone".
 if (!(code.Equals("200") || this.responseDescription.G() <= 0)) {
   text = text + ": " + this.responseDescription.i();
 }
 // Applies the text to the properties added since this propstat opened, that is, indexes
 // propstatStart up to the current count.
 if (this.propstatStart > -1 && this.status.G() > 0) {
   for (int i = this.propstatStart; i < this.sink.e(); i++) {
     this.sink.B(i).C(text);
   }
 }
} catch (EdiException) {
  }
}
// Clears the collected values so that the next propstat starts empty.
this.displayName = new TextBuilder2();
this.contentLanguage = new TextBuilder2();
this.contentLength = new TextBuilder2();
this.contentType = new TextBuilder2();
this.lastModified = new TextBuilder2();
this.isCollection = false;
if (this.sink.gtg.w() > 0 && this.sink.gte) {
this.sink.F();
}
this.propstatStart = -1;
this.status = new TextBuilder2();
break;
case 4:
// A count of 0 here means the prop element itself is closing.
if (this.skipDepth == 0) {
this.state = 3;
} else {
this.skipDepth--;
// Reaching 0 means a direct child of prop, a property, has just closed.
if (this.skipDepth == 0) {
string name = ns + localName;
try {
if (this.sink.gte) {
if (name.Equals("DAV:displayname")) {
this.displayName = this.currentText;
} else if (name.Equals("DAV:getcontentlanguage")) {
this.contentLanguage = this.currentText;
} else if (name.Equals("DAV:getcontentlength")) {
this.contentLength = this.currentText;
} else if (name.Equals("DAV:getcontenttype")) {
this.contentType = this.currentText;
} else if (name.Equals("DAV:getlastmodified")) {
this.lastModified = this.currentText;
} else if (this.sink.gtg.u(localName) >= 0) {
 // Grows the sink by one slot and fills the new last builder.
 int index = this.sink.e();
 this.sink.z(index + 1);
 IPropertyBuilder builder = this.sink.B(index);
 builder.N(localName);
 builder.Q(ns);
 builder.D(this.currentText == null ? "" : this.currentText.i());
}
} else {
 int index = this.sink.e();
 this.sink.z(index + 1);
 IPropertyBuilder builder = this.sink.B(index);
 string attributes = "";
 for (int i = 0; i < this.lastAttributes.Count; i++) {
   if (i > 0) {
     attributes = attributes + " ";
   }
   AttributeNode attr = (AttributeNode)this.lastAttributes[i];
   attributes = attributes + attr.p() + ":" + attr.a() + "=\"" + attr.V() + "\"";
 }
 this.lastAttributes.Clear();
 // The prefix is the text before the first colon of the qualified name, or "" when there is none;
 // it is resolved through the sink's declarations.
 string prefix = qName.IndexOf(":", System.StringComparison.Ordinal) >= 0 ? StringUtil.k(qName, 0, qName.IndexOf(":", System.StringComparison.Ordinal)) : "";
 builder.V(attributes);
 builder.N(localName);
 builder.Q(this.LookupNamespaceUri(prefix));
 this.propertyXml.YLb("</").YLb(qName).YLb(">");
 string xml = this.propertyXml.i();
 // The inner content lies between the first '>' and the last '<'; for "<a:x>v</a:x>" that is "v".
 // Empty elements such as "<a:x/>" keep no content.
 int start = xml.IndexOf(">", System.StringComparison.Ordinal) + 1;
 int end = xml.LastIndexOf("<", System.StringComparison.Ordinal);
 if (start > 0 && end > start) {
   builder.D(StringUtil.k(xml, start, end));
 }
 this.propertyXml = null;
}
} catch (EdiException) {
}
} else if (this.skipDepth == 1 && this.sink.gte) {
string name = ns + localName;
if (name.Equals("DAV:collection")) {
this.isCollection = true;
}
}
}
break;
}
}

public override void ResolveEntity(string name, TextBuilder2 result) {
// The result is cleared first, so a length of 0 below means the entity name was not recognized.
result.y(0);
if (name.Equals("lt")) {
result.YLb("<");
} else if (name.Equals("gt")) {
result.YLb(">");
} else if (name.Equals("amp")) {
result.YLb("&");
} else if (name.Equals("apos")) {
result.YLb("'");
} else if (name.Equals("quot")) {
result.YLb("\"");
} else if (name.StartsWith("#", System.StringComparison.Ordinal)) {
    try {
      // Only decimal references parse: "#65" gives 'A'. A reference such as "#x41" throws, the
      // exception is ignored, and the literal "&#x41;" is written back.
      char c = (char)int.Parse(StringUtil.AF(name, 1));
      result.YLb(c);
    } catch (System.Exception) {
    }
}
if (result.G() == 0) {
result.YLb("&" + name + ";");
}
}

/// <summary>
/// Linear scan of the sink's declarations in which the first matching prefix wins; an unknown
/// prefix yields "".
/// </summary>
private string LookupNamespaceUri(string prefix) {
for (int i = 0; i < this.sink.t().Count; i++) {
NamespaceDecl decl = (NamespaceDecl)this.sink.t()[i];
if (decl.Q().Equals(prefix)) {
return decl.N();
}
}
return "";
}

protected internal string GetStatusCode(string statusLine) {
StatusLineReader reader = new StatusLineReader(statusLine);
try {
reader.y();
return reader.y();
} catch (System.Exception) {
// A status line that cannot be read counts as "200", which suppresses the description suffix.
return "200";
}
}

protected internal string GetStatusText(string statusLine) {
StatusLineReader reader = new StatusLineReader(statusLine);
try {
reader.y();
string code = reader.y();
// The text starts one character past the code; if the code read is "404" in "HTTP/1.1 404 Not
// Found", start is 9+3+1=13, which gives "Not Found".
int start = statusLine.IndexOf(code, System.StringComparison.Ordinal) + code.Length + 1;
if (start < statusLine.Length) {
return StringUtil.AF(statusLine, start);
}
return "OK";
} catch (System.Exception) {
return "OK";
}
}

public override void DeclareNamespace(string prefix, string uri) {
NodeList declared = this.sink.t();
bool found = false;
for (int i = 0; i < declared.Count; i++) {
 // The sink keeps one declaration per URI, so a later prefix for an already known URI is not
 // recorded there.
 if (((NamespaceDecl)declared[i]).N().Equals(uri)) {
   found = true;
 }
}
if (!found) {
this.sink.t().Add(new NamespaceDecl(uri, prefix));
}
// Locally, redeclaring a prefix replaces its URI in place instead of adding a second entry.
int index = this.nsPrefixes.IndexOf(prefix);
if (index < 0) {
this.nsPrefixes.Add(prefix);
this.nsUris.Add(uri);
} else {
this.nsUris.SetItem(uri, index);
}
}

public override void UndeclareNamespace(string prefix) {
int index = this.nsPrefixes.IndexOf(prefix);
if (index > -1) {
this.nsPrefixes.RemoveAt(index);
this.nsUris.RemoveAt(index);
}
}

public override void AppendText(string text) {
// Text that arrives while no captured element is open is dropped.
if (this.currentText != null) {
this.currentText.YLb(text);
}
}

public override void AppendEvdeFen(string kind, string text) {
if (this.currentText != null && kind.Equals("EVDEFEN")) {
this.currentText.YLb(text);
}
}
}
}
