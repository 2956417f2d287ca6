/*
 * Rebuilds an XML tree from a binary file or stream and passes its root node to an EdiParser.
 * After a two-byte signature, each node is read depth-first: name, namespace URI, text, its
 * attribute list and a child count, then each child in the same layout. Every string is a 4-byte
 * length followed by that many bytes. Qualified names are split at the first colon into prefix and
 * local name. Each distinct prefix/URI pair is recorded once in a namespace list shared by every
 * node this reader creates. Any failure during open or read is rethrown as PgpException.
 */
using System;
namespace Compression {
/// <summary>
/// <para>Reads an XML tree from a binary file.</para>
/// </summary>
/// <remarks>
/// <para>
/// This class takes the tree nodes from a stream
/// and sets them as the tree of the given parser.
/// </para>
/// </remarks>
internal sealed class BinaryTreeReader {
/// <summary>
/// Scratch buffer reused by every ReadInt call. Each integer is assembled here before conversion.
/// </summary>
private byte[] intBuffer=new byte[4];
/// <summary>
/// Holds each distinct prefix/URI pair added by RegisterNamespace. The same collection is given to
/// every XmlNode created. It is never cleared, so a second Load on the same reader keeps the
/// entries from the first.
/// </summary>
private HeaderCollection namespaces=new HeaderCollection();
/// <summary>
/// <para>
/// Constructs a
/// <c>BinaryTreeReader</c>
/// object.
/// </para>
/// </summary>
public BinaryTreeReader() {
}
/// <summary>
/// <para>Reads a binary copy of an XML tree from the file.</para>
/// </summary>
/// <remarks>
/// <para>
/// The file is closed after reading.
/// </para>
/// </remarks>
public void Load(EdiParser parser, string fileName) {
ByteStream stream=null;
try{
// Errors from opening the file are wrapped in PgpException before any reading starts.
stream = (ByteStream)FileHelper.j(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
}catch(System.Exception ex){
throw new PgpException(ex);
}
// Passing true makes the overload close the file it just opened, whether or not reading succeeds.
Load(parser, stream, true);
}
/// <summary>
/// <para>Reads a binary copy of an XML tree from a stream.</para>
/// </summary>
public void Load(EdiParser parser, ByteStream stream, bool closeStream) {
try{
// The signature is consumed first, so ReadNode starts exactly at the root node's name length.
this.CheckSignature(stream);
parser.qKK();
parser.lp(true);
// The root is read with a null parent, and the call recurses through the whole tree before the
// parser receives it.
parser.o(this.ReadNode(stream, parser, (XmlNode)null));
}catch(System.Exception ex){
throw new PgpException(ex);
}finally{
// The stream is closed only when the caller asked for it and it exists. An IOException on close is
// ignored, so it cannot replace the read result or the PgpException already thrown.
bool flag=!closeStream || stream == null;
if(!flag){
try{
stream.ZA();
}catch(System.IO.IOException){
}
}
}
}
private void CheckSignature(ByteStream stream) {
byte[] signature=new byte[2];
int count=stream.Cq(signature, 0, signature.Length);
// A short read of fewer than two bytes is treated the same as wrong signature bytes and fails with
// code 204.
bool valid=count == signature.Length;
bool flag=!valid;
if(!flag){
valid = signature[0] == 7 && signature[1] == 2;
}
flag = valid;
if(!flag){
throw new PgpException(204, "Invalid signature found in file");
}
}
private XmlNode ReadNode(ByteStream stream, EdiParser parser, XmlNode parent) {
// Field order here must match the stored layout: name, URI, text, attributes, then child count.
string name=ReadString(stream);
string namespaceUri=ReadString(stream);
Ekg qualifiedName=CreateName(parser, name, namespaceUri);
string text=ReadString(stream);
HeaderCollection attributes=ReadAttributes(stream, parser);
XmlNode node=new XmlNode(parent, qualifiedName, attributes, this.namespaces, 0, 0);
node.xw(text);
int childCount=this.ReadInt(stream);
// Children are read recursively and attached in file order, so recursion depth equals tree depth.
for(int index=0;index < childCount;index++){
XmlNode child=this.ReadNode(stream, parser, node);
node.m(child);
}
return node;
}
private HeaderCollection ReadAttributes(ByteStream stream, EdiParser parser) {
int count=this.ReadInt(stream);
HeaderCollection attributes=new HeaderCollection(count);
// A count of zero gives an empty collection without further reads.
for(int index=0;index < count;index++){
attributes.Add((object)this.ReadAttribute(stream, parser));
}
return attributes;
}
private TreeAttribute ReadAttribute(ByteStream stream, EdiParser parser) {
string name=ReadString(stream);
string namespaceUri=ReadString(stream);
Ekg qualifiedName=CreateName(parser, name, namespaceUri);
string value=ReadString(stream);
TreeAttribute attribute=new TreeAttribute(qualifiedName.A, qualifiedName.o, qualifiedName.j, value);
return attribute;
}
private string ReadString(ByteStream stream) {
int length=this.ReadInt(stream);
byte[] bytes;
string result;
// A zero length returns an empty string without touching the stream.
bool flag=!(length == 0);
if(!flag){
result = "";
}else{
bytes = new byte[length];
// A single read call is made, and only the bytes it actually returned are converted.
length = stream.Cq(bytes, 0, length);
result = ArrayUtilities.a(bytes, 0, length);
}
return result;
}
private Ekg CreateName(EdiParser parser, string qualifiedName, string namespaceUri) {
string localName=qualifiedName;
int index=qualifiedName.IndexOf(':');
string prefix="";
Ekg result;
// A colon at index 0 or no colon leaves the prefix empty and the whole name as the local name. For
// example, "soap:Body" gives prefix "soap" and local "Body", while ":x" stays local ":x".
bool flag=index <= 0;
if(!flag){
prefix = ArrayUtilities.k(qualifiedName, 0, index);
localName = ArrayUtilities.Vk(qualifiedName, index + 1);
}
RegisterNamespace(prefix, namespaceUri);
result = new Ekg(prefix, localName, namespaceUri, qualifiedName);
return result;
}
private void RegisterNamespace(string prefix, string namespaceUri) {
for(int index=0;index < this.namespaces.Count;index++){
EkA entry=(EkA)this.namespaces[index];
// The pair is skipped only when both the prefix and the URI equal an existing entry. The same
// prefix with a different URI is added as a new entry.
bool flag=!prefix.Equals(entry.c()) || !namespaceUri.Equals(entry.a());
if(!flag){
return;
}
}
this.namespaces.Add((object)new EkA(namespaceUri, prefix));
}
private int ReadInt(ByteStream stream) {
int read=0;
// Loops because one read may return fewer than four bytes. A zero or negative count means the data
// ended mid-integer and throws EndOfStreamException, which Load wraps.
while(read < 4){
int count=stream.Cq(intBuffer, read, 4 - read);
if(count <= 0){
throw new System.IO.EndOfStreamException();
}
read += count;
}
int result=ArrayUtilities.X(intBuffer, 0, 4);
return result;
}
}
}
