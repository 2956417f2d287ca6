/*
 * Wraps an EdiParser for reading XML and an EYX writer for building it, and relays parser
 * callbacks to the owner when that owner is an EEk. Parse takes its input from a file name, a set
 * stream or inputText. A file or stream is fed to the parser in chunks, while text is passed in
 * one call. Every build call runs StartOutput first: on its first use it checks the overwrite
 * rule, hands the writer its target file, stream and close flag, and may write the XML
 * declaration. Ve clears that so the next build starts again. Sx maps named configuration settings
 * onto the parser, the writer or local flags.
 */
using System.Text;
using System.IO;
namespace Compression {
/// <summary>
///
/// <para>
/// Represents an XML document as a tree.
///
/// The tree could be built from a string or a file, and the XML data
/// could be written to a file or a stream.
/// </para>
/// <para>
/// The tree could also be built using the subtree style building by
/// adding elements/attributes/comments/text one at a time.
/// </para>
/// </summary>
internal sealed class XmlTree
: ByteDefaults, IEdiHandler, Ekq
{
private EdiParser parser;
private EYX writer;
private bool overwrite;
/// <summary>
/// Cleared by Reset. StartOutput reads it to decide whether, and with what values, a declaration is
/// written.
/// </summary>
private EkD declaration=new EkD();
private string inputText="";
private System.Text.StringBuilder inputBuffer=new System.Text.StringBuilder();
private string inputFile="";
private string outputFile="";
/// <summary>
/// Decided anew on each streamed Parse and used only by its finally block.
/// </summary>
private bool closeInput=false;
private ByteStream inputStream=null;
private ByteStream outputStream=null;
/// <summary>
/// The user setting for streams the caller supplied. A stream opened from inputFile is always
/// closed.
/// </summary>
private bool closeInputStream=true;
private bool closeOutputStream=true;
/// <summary>
/// Set by the first build call and cleared by Ve and Reset, so StartOutput configures the writer
/// once per build.
/// </summary>
private bool outputStarted=false;
private bool includeXmlDeclaration=true;
private EEk events=null;
/// <summary>
/// <para>
/// Creates a new instance of the
/// <see cref="XmlTree"
/// /> class.
/// </para>
/// </summary>
/// <param name="owner">
/// The owner that receives the events.
/// </param>
/// <param name="connection">
/// The connection object shared by the tree.
/// </param>
public XmlTree(object owner, object connection) : base(connection) {
// Any other owner leaves events null, and every relay method below then does nothing.
bool flag=!(owner is EEk);
if(!flag){
events = (EEk)owner;
}
parser = new EdiParser(this, connection);
writer = new EYX(this, connection);
try{
// Errors from the initial reset are ignored, so construction never fails because of them.
this.Reset();
}catch(PgpException){
}
}
public override void Sn(bool value) {
// The same value goes to parser, writer and base, keeping all three in step.
parser.Sn(value);
writer.Sn(value);
base.Sn(value);
}
public void SetBuildTree(bool value) {
parser.lp(value);
}
/// <summary>
///
/// <para>
/// Sets the text to be parsed.
/// </para>
/// </summary>
/// <param name="text">
/// The XML as a string value.
/// </param>
public void SetInputText(string text) {
inputText=text;
}
public string GetOutputText() {
string text=ArrayUtilities.iH(writer.D());
return text;
}
public void SetInputBuffer(string text) {
this.inputBuffer=new System.Text.StringBuilder();
this.inputBuffer.Append(text);
}
/// <summary>
/// <para>Sets the name of the file containing the XML data to parse.</para>
/// </summary>
public void SetInputFile(string fileName) {
inputFile=fileName;
}
/// <summary>
/// <para>Sets the file name of the output file in which to save the XML data.</para>
/// </summary>
public void SetOutputFile(string fileName) {
outputFile=fileName;
}
/// <summary>
///
/// <para>
/// Whether to overwrite the output file if it exists.
/// </para>
/// </summary>
/// <param name="value">
/// true if the output file should be overwritten if it exists;
/// false otherwise.
/// </param>
public void SetOverwrite(bool value) {
overwrite=value;
}
public void SetParserOption(bool value) {
parser.le(value);
}
/// <summary>
///
/// <para>
/// Gets the number of child elements that the current element contains.
/// </para>
/// </summary>
/// <returns>
/// The number of elements.
/// </returns>
public int GetChildCount() {
int count=parser.oi();
return count;
}
public HeaderCollection GetElements() {
HeaderCollection elements=parser.oF();
return elements;
}
/// <summary>
///
/// <para>
/// Gets the XPath of the current element.
/// </para>
/// </summary>
public string GetXPath() {
string xpath=parser.ow();
return xpath;
}
/// <summary>
/// <para>Not supported: throws for any non-empty value.</para>
/// </summary>
public void SetXPath(string xpath) {
bool empty=ArrayUtilities.iV(xpath);
if(!empty){
throw new PgpException(702, "Not yet implemented.");
}
}
/// <summary>
/// <para>Gets the name of the current element.</para>
/// </summary>
public string GetElementName() {
string name=parser.oH();
return name;
}
/// <summary>
/// <para>Gets the prefix of the current element.</para>
/// </summary>
public string GetPrefix() {
string prefix=parser.oR();
return prefix;
}
public void SetPrefix(string prefix) {
parser.lt(prefix);
}
/// <summary>
/// <para>Gets the namespace URI of the current element.</para>
/// </summary>
public string GetNamespaceUri() {
string uri=parser.oQ();
return uri;
}
/// <summary>
/// <para>Gets the full path of the current element.</para>
/// </summary>
public string GetPath() {
string path=parser.om();
return path;
}
/// <summary>
/// <para>Not supported: throws for any non-empty value.</para>
/// </summary>
public void SetElement(string element) {
bool empty=ArrayUtilities.iV(element);
if(!empty){
throw new PgpException(702, "Not yet implemented.");
}
}
/// <summary>
/// <para>Not supported: throws for any non-empty value.</para>
/// </summary>
public void SetNamespaceUri(string uri) {
bool empty=ArrayUtilities.iV(uri);
if(!empty){
throw new PgpException(702, "Not yet implemented.");
}
}
/// <summary>
/// <para>Not supported: throws for any non-empty value.</para>
/// </summary>
public void SetElementByName(string name) {
bool empty=ArrayUtilities.iV(name);
if(!empty){
throw new PgpException(702, "Not yet implemented.");
}
}
public HeaderCollection GetAttributes() {
HeaderCollection attributes=parser.oo();
return attributes;
}
/// <summary>
///
/// <para>
/// Reinitializes the state of the tree.
/// </para>
/// </summary>
public void Reset() {
// Streams, the two close-after-process settings and the event target are kept. Only the input and
// output settings, the declaration, the flags, the parser and the writer are cleared.
inputText="";
this.inputBuffer=new System.Text.StringBuilder();
inputFile="";
this.outputFile="";
this.declaration.j();
overwrite=false;
closeInput=false;
outputStarted=false;
includeXmlDeclaration=true;
parser.qKq();
writer.i();
}
/// <summary>
/// <para>Parses the XML from the input file, or from the input text when no file is set.</para>
/// </summary>
public void Parse() {
System.IO.TextReader reader;
char[] chunk;
int count;
string text;
System.IO.IOException error;
// The streamed path is taken when a stream is set or P(inputFile) is positive. Otherwise inputText
// is parsed.
bool flag=inputStream == null && !(P(inputFile) > 0);
if(!flag){
try{
// The parser is reset on this path only. The text path below passes inputText without this reset.
parser.qKq();
flag=P(inputFile) > 0;
if(!flag){
closeInput = closeInputStream;
}else{
// A file name takes precedence over a set stream: the stream is replaced by one on the file and is
// always closed afterwards.
inputStream = new FileByteStream(inputFile);
closeInput = true;
}
reader = EdiHashLookup.y(inputStream, base.F.P());
// <summary>Too big buffer may impact application performance</summary>
chunk = new char[131072];
// Each chunk goes to the parser as a separate string, so the parser receives one document in
// pieces.
while((count = reader.Read(chunk, 0, chunk.Length)) > 0){
text = new string(chunk, 0, count);
parser.qOJ(text);
}
}catch(System.IO.IOException ex){
error = ex;
// Read errors become code 305. The message names inputFile, which can be empty when a caller's
// stream was read.
throw new PgpException(305, "Can't read file \"" + inputFile + "\": " + PgpException.o(error));
}finally{
// After a closed stream, inputStream is cleared, so the next Parse falls back to the file or text.
// An unclosed stream stays set.
flag=!closeInput || inputStream == null;
if(!flag){
try{
inputStream.ZA();
}catch(System.IO.IOException){
}
inputStream = null;
}
}
}else{
parser.qOJ(inputText);
}
}
/// <summary>
/// <para>Starts building a new tree using the subtree building technique.</para>
/// </summary>
public void Ve() {
// Clearing outputStarted makes the next build call rerun StartOutput with the current settings.
writer.N();
outputStarted=false;
}
/// <summary>
///
/// <para>
/// Adds an attribute to the current element using the subtree building
/// technique.
/// </para>
/// </summary>
/// <param name="name">
/// The name of the attribute
/// </param>
/// <param name="value">
/// The value of the attribute.
/// </param>
public void AddAttribute(string name, string value) {
// Every build method calls StartOutput before writing, so the overwrite check and writer setup
// happen on the first item added.
this.StartOutput();
writer.X(name, value);
}
/// <summary>
/// <para>Ends the current element through the subtree building technique.
/// For every AddElement, make sure there is an EndElement.</para>
/// </summary>
public void VG() {
this.StartOutput();
writer.l();
}
/// <summary>
///
/// <para>
/// Creates an element using the subtree building technique.
/// </para>
/// </summary>
/// <param name="name">
/// The name of the element.
/// </param>
/// <param name="value">
/// The value of the element.
/// </param>
/// <param name="prefix">
/// The namespace prefix of the element.
/// </param>
public void AddElement(string name, string value, string prefix) {
this.StartOutput();
writer.T(name, value, prefix);
}
/// <summary>
///
/// <para>
/// Adds text to the XML tree using the subtree building technique.
/// </para>
/// </summary>
/// <param name="name">
/// The element name to which the text is to be added.
/// </param>
/// <param name="text">
/// The text of the element.
/// </param>
/// <param name="prefix">
/// The name of the namespace prefix.
/// </param>
public void AddText(string name, string text, string prefix) {
this.StartOutput();
writer.w(name, text, prefix);
}
/// <summary>
///
/// <para>
/// Adds a comment to the XML tree using the subtree building technique.
/// </para>
/// </summary>
/// <param name="text">
/// The comment text.
/// </param>
public void AddComment(string text) {
this.StartOutput();
writer.m(text);
}
/// <summary>
///
/// <para>
/// Sets the stream to be written to.
/// </para>
/// </summary>
/// <param name="stream">
/// The Output stream.
/// </param>
public void SetOutputStream(ByteStream stream) {
outputStream=stream;
}
/// <summary>
///
/// <para>
/// Checks whether the given XPath exists.
/// </para>
/// </summary>
public bool tm(string xpath) {
bool result=parser.lm(xpath);
return result;
}
public bool te(string value) {
bool result=parser.li(value);
return result;
}
public string tG(string value) {
string result=parser.lS(value);
return result;
}
protected internal override string Sx(ConfigReader property) {
string result;
// These settings pass unchanged to the parser's own handler.
bool flag=!property.a("HTMLComments") && !property.a("ErrorOnEmptyAttr") && !property.a("CheckPendingException") && !property.a("CurrentElementOffset") && !property.a("ValidateLessThanSign") && !property.a("AllowReservedCharacters");
if(!flag){
result = parser.Sx(property);
}else if(property.a("IgnoreBadAttributePrefixes")){
// Pattern for each setting below: when property.X() is true, the current value is returned as
// text. Otherwise the value from the property is applied and an empty string returned.
if(property.X()){
result = parser.w() + "";
}else{
parser.a(property.a());
result = "";
}
}else if(property.a("IgnoreBadElementPrefixes")){
if(property.X()){
result = parser.u() + "";
}else{
parser.r(property.a());
result = "";
}
}else if(property.a("CacheContent")){
if(property.X()){
result = parser.oj() + "";
}else{
parser.lw(property.a());
result = "";
}
}else if(property.a("ResolveXPathOnSet")){
if(property.X()){
result = parser.a() + "";
}else{
parser.e(property.a());
result = "";
}
}else if(property.a("CustomNamespace")){
if(property.X()){
// Reading this setting always gives an empty string. Only writing reaches the parser.
result = "";
}else{
parser.Q(property.m());
result = "";
}
}else if(property.a("PreserveWhitespace")){
if(property.X()){
result = parser.j() + "";
}else{
parser.B(property.a());
result = "";
}
}else if(property.a("HasXPath") && !property.X()){
result = parser.lm(property.m()) + "";
}else if(property.a("AllowLeadingDigit")){
if(property.X()){
result = parser.oN() + "";
}else{
parser.lY(property.a());
result = "";
}
}else if(property.a("FlushOnEOL")){
if(property.X()){
result = parser.oL() + "";
}else{
parser.lQ(property.a());
result = "";
}
}else if(property.a("XContents") && property.X()){
result = parser.oa();
}else if(property.a("CloseInputStreamAfterProcess")){
if(property.X()){
result = closeInputStream + "";
}else{
closeInputStream = property.a();
result = "";
}
}else if(property.a("CloseStream") || property.a("CloseOutputStreamAfterProcess")){
if(property.X()){
result = closeOutputStream + "";
}else{
closeOutputStream = property.a();
result = "";
}
}else if(property.a("QuoteChar")){
if(property.X()){
result = writer.j() + "";
}else{
string quoteText = property.m();
// Only the first character is used. An empty value is ignored.
if(quoteText.Length > 0){
writer.u(quoteText[0]);
}
result = "";
}
}else if(property.a("EOL")){
if(property.X()){
result = (writer.u() + "");
}else{
writer.B(property.m());
result = "";
}
}else if(property.a("IncludeXMLDeclaration")){
if(property.X()){
result = includeXmlDeclaration + "";
}else{
includeXmlDeclaration = property.a();
result = "";
}
}else if(property.a("Indent")){
if(property.X()){
result = (writer.G() + "");
}else{
writer.l(property.m());
result = "";
}
}else if(property.a("ExtraSpaceChars")){
if(property.X()){
result = (parser.oc() + "");
}else{
parser.lv(property.m());
result = "";
}
}else if(property.a("ExtraNameChars")){
if(property.X()){
result = (parser.ob() + "");
}else{
parser.lU(property.m());
result = "";
}
}else if(property.a("Offset")){
if(property.X()){
result = parser.od() + "";
}else{
// Writing Offset is accepted but has no effect.
result = "";
}
}else if(property.a("IncludeElementPrefix")){
if(property.X()){
result = parser.T() + "";
}else{
parser.f(property.a());
result = "";
}
}else if(property.a("DisableEvalEntityEvent")){
if(property.X()){
result = parser.c() + "";
}else{
parser.i(property.a());
result = "";
}
}else if(property.a("FireAttributeEvent")){
if(property.X()){
result = parser.N() + "";
}else{
parser.w(property.a());
result = "";
}
}else if(property.a("StringProcessingOptions")){
if(property.X()){
result = parser.Q() + "";
}else{
parser.v(property.e());
result = "";
}
}else if(property.a("RawText") && property.X()){
result = parser.i();
}else{
// Unknown setting names go to the base class.
result = base.Sx(property);
}
return result;
}
private void StartOutput() {
FileHelper file;
bool flag=outputStarted;
if(!flag){
// When an output file is named and exists, writing refuses with 304 unless overwrite is set.
flag = P(this.outputFile) <= 0;
if(!flag){
file = new FileHelper(this.outputFile);
flag = overwrite || !file.Q();
if(!flag){
throw new PgpException(304, "OutputFile already exists and Overwrite is False.");
}
}
// The writer gets the file name, the stream and the close flag even when they are empty or null.
writer.w(this.outputFile);
writer.c(outputStream);
writer.a(closeOutputStream);
// The declaration is written only when includeXmlDeclaration is set and declaration.Q() is false.
flag=this.declaration.Q() || !includeXmlDeclaration;
if(!flag){
writer.B(this.declaration.i(), !ArrayUtilities.iV(this.declaration.N()), this.declaration.c());
}
outputStarted = true;
}
}
/// <summary>
/// Each relay below forwards its arguments to the matching events method only when events is set.
/// </summary>
public void An(string value) {
bool flag=events == null;
if(!flag){
events.qqp(value);
}
}
public void WY(string first, string second) {
bool flag=events == null;
if(!flag){
events.JM(first, second);
}
}
public void AY(string value) {
bool flag=events == null;
if(!flag){
events.qqW(value);
}
}
public void Ag(string value) {
bool flag=events == null;
if(!flag){
events.qqn(value);
}
}
public void Wn(string name, string[] values) {
bool flag=events == null;
if(!flag){
events.Jx(name, values);
}
}
public void Vx(string first, string second, string third, bool option) {
bool flag=events == null;
if(!flag){
events.Ib(first, second, third, option);
}
}
public void VE(string first, string second, string third, bool option) {
bool flag=events == null;
if(!flag){
events.Ip(first, second, third, option);
}
}
public void Ax(string value) {
bool flag=events == null;
if(!flag){
events.qqY(value);
}
}
public void AJ(string value) {
bool flag=events == null;
if(!flag){
events.qqb(value);
}
}
public void WJ(string first, string second) {
bool flag=events == null;
if(!flag){
events.Jd(first, second);
}
}
public void AE(string value) {
bool flag=events == null;
if(!flag){
events.qqJ(value);
}
}
/// <summary>
/// Also forwards the code and message to events, and only when events is set.
/// </summary>
public override void U(int code, string message) {
bool flag=events == null;
if(!flag){
events.JE(code, message);
}
}
public void th(string value) {
bool flag=events == null;
if(!flag){
events.qqg(value);
}
}
}
}
