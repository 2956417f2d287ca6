/*
 * Models one WebSocket frame plus any continuation frames. It serves both to build outgoing frames
 * (constructor, CreateCloseFrame, Encode) and to parse incoming bytes step by step (Parse).
 * Version 0 selects legacy framing with 0x00/0xFF marker bytes. Any other version uses the
 * FIN/RSV/opcode header with 7, 16 or 64-bit lengths and 4-byte masking. Parsing progress is kept
 * in state, so a caller feeds bytes repeatedly, passing back the returned offset, until
 * IsComplete. Fragments after the first are held in nestedFrames, and GetData and GetCurrentData
 * concatenate them with this frame's own payload.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security.Permissions;
using System.Transactions;
using System.Drawing.Design;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;
using System.Resources;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
namespace Compression {
internal sealed class WebSocketFrame
: AmqpEndpoint
{
/// <summary>
/// Parse progress: 0 first header byte, 1 second header byte, 2 extended length, 3 mask key, 4
/// payload, 5 awaiting continuation frames, 6 complete. The legacy parser uses only 0, 2, 4 and 6.
/// </summary>
private int state = 0;
private bool isFinal = false;
private bool rsv1 = false;
private bool rsv2 = false;
private bool rsv3 = false;
private int opcode = 0;
private bool masked = false;
private long payloadLength = 0L;
/// <summary>
/// Stays the shared empty array until masking is enabled by the constructor or a key is parsed.
/// </summary>
private byte[] maskKey = DefaultBytes.W;
private byte[] payload = DefaultBytes.W;
/// <summary>
/// Continuation frames in order. The last one is the frame currently being built or parsed.
/// </summary>
private HeaderCollection nestedFrames = new HeaderCollection();
/// <summary>
/// New frames created inside Parse also get 13. Setting 0 switches every method to legacy framing.
/// </summary>
private int version = 13;
/// <summary>
/// <para>Constructor.</para>
/// </summary>
public WebSocketFrame() : base() {
}
/// <summary>
/// <para>Constructor.</para>
/// </summary>
public WebSocketFrame(int protocolVersion, int frameOpcode, bool mask, byte[] data, int offset, int length, int fragmentSize) : base() {
version = protocolVersion;
opcode = frameOpcode;
int chunk;
WebSocketFrame fragment;
bool flag=!(version == 0);
if(!flag){
// Legacy frames are never split. Length, mask and the end flag are left unset because
// FormatLegacyFrame does not use them.
this.payload = ArrayUtilities.Q(data, offset, length);
}else{
// Example: length 10 with fragmentSize 4 keeps 4 bytes here, then the loop below adds nested
// frames of 4 and 2 bytes. A fragmentSize of zero or less keeps all 10 here.
chunk = fragmentSize > 0 ? System.Math.Min(length, fragmentSize) : length;
this.payload = ArrayUtilities.Q(data, offset, chunk);
this.payloadLength = chunk;
offset += chunk;
length -= chunk;
masked = mask;
flag= masked;
if(flag){
// Nested frames take this same path, so each fragment gets its own 4-byte key from
// CipherFactory.HP.
maskKey = CipherFactory.HP(4);
}
// A frame created with opcode 0, as the recursive call below does, is never split further. Its
// isFinal stays false until its parent marks the last fragment.
flag=opcode == 0;
if(!flag){
// With no bytes left over, this single frame is the final one.
isFinal = length <= 0;
fragment = null;
while(length > 0){
chunk = fragmentSize > 0 ? System.Math.Min(length, fragmentSize) : length;
fragment = new WebSocketFrame(version, 0, masked, data, offset, chunk, fragmentSize);
nestedFrames.Add((object)fragment);
offset += chunk;
length -= chunk;
}
flag= fragment != null;
if(flag){
// Only the last fragment carries the end flag. This frame and the earlier fragments keep isFinal
// false.
fragment.isFinal = true;
}
}
}
}
/// <summary>
/// <para>Reset all the fields.</para>
/// </summary>
public void Reset() {
// The protocol version is kept, so a reset frame can parse again with the same framing.
state = 0;
isFinal = false;
this.rsv1 = false;
rsv2 = false;
rsv3 = false;
opcode = 0;
masked = false;
this.payloadLength = 0L;
maskKey = DefaultBytes.W;
this.payload = DefaultBytes.W;
nestedFrames.Clear();
}
/// <summary>
/// <para>Clears the user data of this frame and of the last nested frame.</para>
/// </summary>
public void ClearPayload() {
this.payload = DefaultBytes.W;
bool flag=this.GetNestedCount() > 0;
if(flag){
// Recurses only into the last nested frame, matching what GetCurrentData returns.
this.GetNested(this.GetNestedCount() - 1).ClearPayload();
}
}
/// <summary>
/// <para>Set or clear this frame's end flag.</para>
/// </summary>
public void SetFinal(bool final) {
// When the message is split, the end flag belongs on the last fragment rather than on this first
// frame.
bool flag=nestedFrames.Count > 0;
if(flag){
((WebSocketFrame)nestedFrames[nestedFrames.Count - 1]).isFinal = final;
}else{
isFinal = final;
}
}
/// <summary>
/// <para>Indicates if the last received text frame is complete.</para>
/// </summary>
public bool IsTextComplete() {
bool result;
// True once complete. Also true while awaiting continuations (state 5) if this frame's own payload
// is non-empty, or if the last nested frame reports text complete.
if(IsComplete()){
result = true;
}else if(state == 5 && this.payload != null && this.payload.Length > 0){
result = true;
}else if(state == 5 && this.GetNestedCount() > 0){
result = this.GetNested(this.GetNestedCount() - 1).IsTextComplete();
}else{
result = false;
}
return result;
}
/// <summary>
/// <para>Indicates if all frame data has been received.</para>
/// </summary>
public bool IsComplete() {
bool result=state == 6;
return result;
}
/// <summary>
/// <para>Indicates if the first reserved bit is set.</para>
/// </summary>
public bool GetRsv1() {
bool result=this.rsv1;
return result;
}
/// <summary>
/// <para>Sets the first reserved bit.</para>
/// </summary>
public void SetRsv1(bool value) {
this.rsv1 = value;
}
/// <summary>
/// <para>Gets the opcode.</para>
/// </summary>
public int GetOpcode() {
int result=opcode;
return result;
}
/// <summary>
/// <para>Gets the number of nested frames within this frame.
/// The returned number is the same as the queue's size.</para>
/// </summary>
public int GetNestedCount() {
int result=nestedFrames.Count;
return result;
}
/// <summary>
/// <para>Gets a nested frame data at the specified position without
/// removing it from the queue.</para>
/// </summary>
public WebSocketFrame GetNested(int index) {
WebSocketFrame frame=(WebSocketFrame)nestedFrames[index];
return frame;
}
/// <summary>
/// <para>Gets the actual user data of this frame and nested frames
/// without formatting.</para>
/// </summary>
public byte[] GetData() {
ResultBuffer buffer=new ResultBuffer();
// Depth-first: this frame's payload, then each nested frame with its own nested data, in order.
buffer.B(this.payload);
int index=0;
for(;index < nestedFrames.Count;index++){
buffer.B(((WebSocketFrame)nestedFrames[index]).GetData());
}
byte[] result;
result = buffer.G();
return result;
}
/// <summary>
/// <para>Gets the user data of this frame and of the last nested frame.</para>
/// </summary>
public byte[] GetCurrentData() {
ResultBuffer buffer=new ResultBuffer();
// Includes the last nested frame together with everything nested under it.
buffer.B(this.payload);
byte[] result;
bool flag=this.GetNestedCount() > 0;
if(flag){
buffer.B(this.GetNested(this.GetNestedCount() - 1).GetData());
}
result = buffer.G();
return result;
}
/// <summary>
/// <para>Gets a data buffer containing the frame in the legacy format,
/// or the close message.</para>
/// </summary>
private byte[] FormatLegacyFrame() {
ResultBuffer buffer;
byte[] result;
bool flag=!(opcode == 8);
if(!flag){
// A legacy close is the two bytes 255 and 0, since the second array element stays 0.
byte[] closeMessage=new byte[2];
closeMessage[0] = 255;
result = closeMessage;
}else{
buffer = new ResultBuffer();
// Legacy data framing is a 0 byte, the payload, then a 255 byte.
buffer.k((byte)0);
buffer.B(this.payload);
buffer.k((byte)255);
result = buffer.G();
}
return result;
}
/// <summary>
/// <para>Gets a data buffer containing all the fields and user data
/// of this frame in the format which can be sent to the
/// server.</para>
/// </summary>
public byte[] Encode() {
ResultBuffer buffer;
byte header;
byte[] extendedLength;
int index;
byte[] result;
bool flag=!(version == 0);
if(!flag){
result = FormatLegacyFrame();
}else{
buffer = new ResultBuffer();
// The first byte packs FIN (128), RSV1 to RSV3 (64, 32, 16) and the opcode in the low four bits.
header = 0;
flag=!isFinal;
if(!flag){
// <summary>End</summary>
header |= 128;
}
flag=!this.rsv1;
if(!flag){
// <summary>Reserved</summary>
header |= 64;
}
flag=!rsv2;
if(!flag){
// <summary>Reserved</summary>
header |= 32;
}
flag=!rsv3;
if(!flag){
// <summary>Reserved</summary>
header |= 16;
}
// Only the low four opcode bits fit, so an opcode above 15 loses its higher bits.
header |= (byte)(opcode & 15);
buffer.k(header);
header = 0;
extendedLength = null;
flag=!masked;
if(!flag){
// <summary>Mask</summary>
header |= 128;
}
// Examples: a length of 100 is stored in the 7 low bits, 300 gives marker 126 plus two length
// bytes, and 70000 gives marker 127 plus eight bytes.
flag=this.payloadLength <= 65535L;
if(!flag){
// <summary>7+64</summary>
header |= 127;
extendedLength = new byte[8];
WriteNumber(this.payloadLength, extendedLength, 0, 8);
}else{
flag=this.payloadLength < 126L;
if(!flag){
// <summary>7+16</summary>
header |= 126;
extendedLength = new byte[2];
WriteNumber(this.payloadLength, extendedLength, 0, 2);
}else{
// <summary>7</summary>
header |= (byte)(this.payloadLength & 127L);
}
}
buffer.k(header);
flag=extendedLength == null;
if(!flag){
buffer.B(extendedLength);
}
flag=!masked;
if(!flag){
buffer.B(maskKey);
// The stored payload is XORed in place with key byte index mod 4. After Encode, this frame's
// payload array holds the masked bytes.
for(index = 0;index < this.payload.Length;index++) {
this.payload[index] ^= maskKey[index % 4];
}
}
// Only this frame's own payload is written. Nested frames are not included in this buffer.
buffer.B(this.payload);
result = buffer.G();
}
return result;
}
/// <summary>
/// <para>Extracts the parts of a legacy frame from the given data.
/// Extracts the header on first call</para>
/// </summary>
private int ParseLegacy(byte[] data, int offset) {
byte value;
int position;
ResultBuffer buffer;
bool flag=!(state == 0);
// The first byte picks the legacy frame kind. Lacking input, the offset is returned unchanged and
// state stays 0.
if(!flag){
flag=data.Length - offset >= 1;
if(!flag){
// <summary>Not enough input</summary>
return offset;
}
value = data[offset++];
isFinal=!IsBitSet(value, 7);
// Exactly two first bytes are accepted. 0x00 means marker-terminated data (isFinal true, go to
// state 4). 0xFF means a length-prefixed frame (go to state 2). Any other byte throws 4003.
flag=(!isFinal || value == 0) && (isFinal || value == 255);
if(!flag){
// <summary>Invalid data frame</summary>
throw new PgpException(4003, "Invalid data packet.");
}
opcode = 1;
masked = false;
state = isFinal ? 4 : 2;
}
flag=!(state == 2);
if(!flag){
flag=data.Length - offset >= 1;
if(!flag){
// <summary>Not enough input</summary>
return offset;
}
// Reset because an incomplete length returns the old offset, and the next call re-reads the length
// bytes from the start.
this.payloadLength = 0L;
{
// Each byte adds 7 bits, and a set high bit means another byte follows. For example, 0x81 0x05
// gives 1*128+5 = 133.
position = offset;
do
{
flag=position >= data.Length;
if(!flag){
value = data[position++];
}else{
// <summary>Not enough input</summary>
return offset;
}
// <summary>Build the size from the continuation bytes</summary>
this.payloadLength = this.payloadLength * 128L + (value & 127);
flag=IsBitSet(value, 7);
} while (flag);
offset = position;
}
// A zero length marks a legacy close: opcode 8 and straight to complete.
opcode = this.payloadLength == 0L ? 8 : opcode;
state = opcode == 8 ? 6 : 4;
}
flag=!(state == 4);
if(!flag){
flag=!isFinal;
if(!flag){
// <summary>Buffer user data until the end marker</summary>
buffer = new ResultBuffer();
// Appends to bytes buffered by earlier calls, so data split across calls accumulates. The
// terminating 255 is consumed but not stored.
buffer.B(this.payload);
while(offset < data.Length && state == 4){
flag=(data[offset] & 255) == 255;
if(!flag){
buffer.k(data[offset]);
}else{
state = 6;
}
offset++;
}
this.payload = buffer.G();
this.payloadLength = buffer.h();
}else{
// A length-prefixed payload is taken only once all of it is available. Until then nothing is
// consumed.
flag=data.Length - offset >= this.payloadLength;
if(!flag){
// <summary>Not enough input</summary>
return offset;
}
this.payload = ArrayUtilities.Q(data, offset, (int)this.payloadLength);
offset += (int)this.payloadLength;
state = 6;
}
}
return offset;
}
/// <summary>
/// <para>Adds more data to this frame and returns the position after the consumed bytes.
/// Reads the bytes of each nested frame</para>
/// </summary>
public int Parse(byte[] data, int offset) {
byte value;
int size;
int index;
WebSocketFrame frame;
int result;
// Null or empty input returns 0, not the given offset.
bool flag=data != null && data.Length > 0;
if(!flag){
result = 0;
}else{
flag=!(version == 0);
if(!flag){
result = ParseLegacy(data, offset);
}else{
// Each stage runs only in its own state and falls through to the next. A call resumes where the
// previous one stopped. Bytes not consumed must be passed again starting at the returned offset.
flag=!(state == 0);
if(!flag){
flag=data.Length - offset >= 1;
if(!flag){
// <summary>Not enough input</summary>
return offset;
}
value = data[offset++];
isFinal = IsBitSet(value, 7);
this.rsv1 = IsBitSet(value, 6);
rsv2 = IsBitSet(value, 5);
rsv3 = IsBitSet(value, 4);
opcode = value & 15;
state = 1;
}
flag=!(state == 1);
if(!flag){
flag=data.Length - offset >= 1;
if(!flag){
// <summary>Not enough input</summary>
return offset;
}
value = data[offset++];
masked = IsBitSet(value, 7);
// Values 126 and 127 are markers for an extended length read in state 2. Smaller values are the
// length itself.
this.payloadLength = value & 127;
state = 2;
}
flag=!(state == 2);
if(!flag){
flag=this.payloadLength < 126L;
if(!flag){
// Marker 126 means a 2-byte length follows, and 127 means an 8-byte length follows.
size=this.payloadLength >= 127L ? 8 : 2;
flag=data.Length - offset >= size;
if(!flag){
// <summary>Not enough input</summary>
return offset;
}
this.payloadLength = ReadNumber(data, offset, size);
// Negative lengths and lengths above int.MaxValue are rejected. The payload is copied into one
// array indexed by int.
flag=this.payloadLength >= 0L && this.payloadLength <= int.MaxValue;
if(!flag){
// <summary>Invalid payload length</summary>
throw new PgpException(4003, "Invalid data packet.");
}
offset += size;
}
flag=!masked;
if(!flag){
state = 3;
}else{
state = 4;
}
}
flag=!(state == 3);
if(!flag){
flag=data.Length - offset >= 4;
if(!flag){
// <summary>Not enough input</summary>
return offset;
}
maskKey = ArrayUtilities.Q(data, offset, 4);
offset += 4;
state = 4;
// <summary>Check if the user data is in the buffer</summary>
}
flag=!(state == 4);
if(!flag){
// The whole payload must be present at once. Otherwise nothing is consumed and state stays 4.
flag=data.Length - offset >= this.payloadLength;
if(!flag){
// <summary>Not enough input</summary>
return offset;
}
this.payload = ArrayUtilities.Q(data, offset, (int)this.payloadLength);
offset += (int)this.payloadLength;
flag=!masked;
if(!flag){
// <summary>Unmask the data</summary>
for(index = 0;index < this.payload.Length;index++) {
// The same XOR as in Encode, which restores the original bytes.
this.payload[index] ^= maskKey[index % 4];
}
}
// <summary>Check if this frame is complete</summary>
flag=!isFinal && opcode != 0;
if(!flag){
state = 6;
}else{
state = 5;
}
}
// <summary>Parse nested frames. One constituent frame is read for every call</summary>
flag=!(state == 5);
if(!flag){
frame = null;
flag=nestedFrames.Count > 0;
// Starts a new nested frame when none exists or the last one is finished. An unfinished last frame
// is resumed instead.
if(!flag){
frame = new WebSocketFrame();
nestedFrames.Add((object)frame);
}else{
frame = (WebSocketFrame)nestedFrames[nestedFrames.Count - 1];// <summary>Current frame in queue</summary>
flag=!frame.IsComplete();
if(!flag){
// <summary>Current frame is complete</summary>
frame = new WebSocketFrame();
nestedFrames.Add((object)frame);
}
}
// The nested frame parses from the same array and advances the shared offset.
offset = frame.Parse(data, offset);
// The message ends only when a nested fragment is both fully parsed and carries the FIN bit.
flag=!frame.IsComplete() || !frame.isFinal;
if(!flag){
// <summary>Last fragment received</summary>
state = 6;
}else{
// Returns early, so a finished but non-final fragment needs another Parse call for the next one.
return offset;
}
}
result = offset;
}
}
return result;
}
/// <summary>
/// <para>Returns a human readable string describing the reason behind
/// the closure.</para>
/// </summary>
public static string GetCloseReason(int code) {
string reason;
int value=code;
// Codes not listed, such as 1004 or 1012, give an empty string.
switch(value) {
// <summary>Normal closure, meaning that the purpose for
// which the connection was established has
// been fulfilled.</summary>
case 1000:
reason = "Normal Closure";
break;
// <summary>An endpoint is "going away", such as a server
// going down or a browser having navigated away from
// a page.</summary>
case 1001:
reason = "Going Away";
break;
// <summary>An endpoint is terminating the connection due
// to a protocol error.</summary>
case 1002:
reason = "Protocol Error";
break;
// <summary>An endpoint is terminating the connection
// because it has received a type of data it cannot
// accept.</summary>
case 1003:
reason = "Unsupported Data";
break;
// <summary>Indicates that no status code was actually present.
// This status code is a reserved value and MUST NOT be set
// as a status code in a Close event by an endpoint.</summary>
case 1005:
reason = "No Status Received";
break;
// <summary>A reserved value and MUST NOT be set as a status code
// in a Close control frame by an endpoint. It is designated for
// use in applications expecting a status code to indicate that
// the connection was closed abnormally, e.g. without sending or
// receiving a Close control frame.</summary>
case 1006:
reason = "Abnormal Closure";
break;
// <summary>An endpoint is terminating the connection because it has
// received data within a message that was not consistent with
// the type of the message.</summary>
case 1007:
reason = "Invalid Frame Payload Data";
break;
// <summary>An endpoint is terminating the connection because it has
// received a message that violates its policy.</summary>
case 1008:
reason = "Policy Violation";
break;
// <summary>An endpoint is terminating the connection because it
// has received a message that is too big for it to process.</summary>
case 1009:
reason = "Message Too Big";
break;
// <summary>An endpoint is terminating the connection because it has
// expected the server to negotiate one or more extension, but the
// server didn't return them in the response message of the
// WebSocket handshake.</summary>
case 1010:
reason = "Mandatory Extension Missing";
break;
// <summary>A server is terminating the connection because it
// encountered an unexpected condition that prevented it from
// fulfilling the request.</summary>
case 1011:
reason = "Internal Server Error";
break;
// <summary>A reserved value and MUST NOT be set as a status
// code in a Close control frame by an endpoint. It is designated
// for use in applications expecting a status code to indicate
// that the connection was closed due to a failure to perform a
// TLS handshake (e.g., the server certificate can't be verified).</summary>
case 1015:
reason = "TLS Handshake Error";
break;
default:
reason = "";
break;
}
return reason;
}
/// <summary>
/// <para>Creates a close frame.</para>
/// </summary>
public static WebSocketFrame CreateCloseFrame(int protocolVersion, int code, string reason, bool mask) {
ResultBuffer buffer=new ResultBuffer();
byte[] codeBytes=new byte[2];
// The close body is the 2-byte status code followed by the reason bytes from ArrayUtilities.iU.
WriteNumber((long)code, codeBytes, 0, codeBytes.Length);
buffer.B(codeBytes);
buffer.B(ArrayUtilities.iU(reason));
// A fragmentSize of -1 keeps the close frame unsplit, with opcode 8.
WebSocketFrame frame=new WebSocketFrame(protocolVersion, 8, mask, buffer.G(), 0, buffer.h(), -1);
return frame;
}
/// <summary>
/// <para>Converts the specified number into a byte array.</para>
/// </summary>
public static void WriteNumber(long number, byte[] target, int offset, int length) {
ArrayUtilities.v(number, target, offset, length);
}
/// <summary>
/// <para>Builds the number from the specified portion of the given array.</para>
/// </summary>
public static long ReadNumber(byte[] data, int offset, int length) {
long number=ArrayUtilities.tW(data, offset, length);
return number;
}
private static bool IsBitSet(byte value, int bit) {
// Bit 0 is the lowest bit. For example, value 0x81 has bits 7 and 0 set.
bool result=!((value & 1 << bit) == 0);
return result;
}
/// <summary>
/// <para>Checks whether the specified portion of the given array is unchanged
/// when converted to text and back.</para>
/// </summary>
public static bool IsValidText(byte[] data, int offset, int length) {
// Converts the range to text with ArrayUtilities.G and back with iU, then compares the first
// length bytes with the original.
byte[] encoded=ArrayUtilities.iU(ArrayUtilities.G(data, offset, length));
bool result=ResultBuffer.m(data, offset, encoded, 0, length);
return result;
}
}
}
