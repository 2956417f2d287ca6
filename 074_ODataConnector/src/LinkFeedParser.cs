/*
 * Collects link URIs from an XML links document into the action context as rows. Element starts
 * append a '/' and the prefix-free element name to currentPath. AppendBytes adds text derived from
 * the bytes to currentText, and ending a uri element at the /links level stores that text and
 * commits a row. Failures inside callbacks are kept in error rather than thrown, and ParseXml
 * rethrows them once the parser call returns.
 */
using System;

namespace ODataConnector {
internal class LinkFeedParser : ODataService, IXmlHandler {
// Fields
internal ActionContext Context2;
internal XmlParser Parser = new XmlParser();
private String currentText = "";
private String currentPath = "";
private String buffer = "";
private Exception error = null;
private bool appendToBuffer = false;
// Constructors
public LinkFeedParser(ActionContext a) {
this.Context2 = a;
}
// Methods
public void ParseXml(String str) {
this.Parser.m( this);
this.Parser.Y( false);
this.Parser.N( false);
this.Parser.hf( str);
// Callbacks store their exceptions instead of throwing, so the failure surfaces here: a
// ScriptException is rethrown unchanged, and anything else is wrapped with the code "xml".
if( this.error != null) {
if( this.error is ScriptException) {
throw ( ScriptException) this.error;
}
else {
throw new ScriptException( "xml", PayloadUtil.Vk( this.error));
}
}
return ;
}

public void AppendBytes(byte[] array) {
try {
if( this.error == null) {
if( this.appendToBuffer) {
this.buffer = this.buffer + PayloadUtil.Ir( PayloadUtil.Xy( array, this.Charset));
}
else {
if( this.currentText != null) {
this.currentText = this.currentText + PayloadUtil.Ir( PayloadUtil.Xy( array, this.Charset));
}
}
}
}
catch( Exception ex) {
// A failure drops the partial text, and because error is now set, later appends, adds and commits
// do nothing.
this.currentText = "";
this.error = ex;
}
return ;
}

public void OnDocumentType(String str) {
return ;
}

public void OnComment(String str) {
return ;
}

public void OnEntityReference(int i,String str) {
return ;
}

public void OnAttributeList(String str,String[] strArray) {
return ;
}

public void OnWhitespace(String str) {
return ;
}

public void OnPropertyName(String str) {
return ;
}

public void OnCharacters(String str) {
return ;
}

public void OnProcessingInstruction(String str,String str2) {
return ;
}

public void OnNamespaceDeclaration(String str,String str2) {
return ;
}

public void OnStartElement(String str,String str2,String str3,bool flag) {
this.currentPath = this.currentPath + "/" + this.StripPrefix( str3);
// Text restarts at every element start, so a uri element's value holds only the characters that
// follow its own start tag.
this.currentText = "";
return ;
}

public void OnEndElement(String str,String str2,String str3,bool flag) {
this.currentPath = StringUtil.H( this.currentPath, 0, this.currentPath.LastIndexOf( '/'));
// str3 is compared unstripped, so only a name that is exactly "uri" matches; a prefixed name such
// as "d:uri" does not.
if( this.currentPath.Equals( "/links") && str3.Equals( "uri")) {
this.AddValue( "links", str3, this.currentText);
this.CommitRow();
}
return ;
}

private void AddValue(String str,String str2,String str3) {
try {
if( this.error == null) {
str2 = this.StripPrefix( str2);
str2 = PayloadUtil.If( str2);
if( PayloadUtil.IB( str)) {
this.Context2.ML( str2 + "#", str3);
}
else {
this.Context2.ML( str + ":" + str2 + "#", str3);
}
}
}
catch( Exception ex) {
this.error = ex;
}
return ;
}

private void CommitRow() {
try {
if( this.error == null) {
this.Context2.Tg();
}
}
catch( Exception ex) {
this.error = ex;
}
return ;
}

private String StripPrefix(String str) {
if( str.IndexOf( ':') != -1) {
return StringUtil.o( str, str.IndexOf( ':') + 1);
}
else {
return str;
}
}
}
}
