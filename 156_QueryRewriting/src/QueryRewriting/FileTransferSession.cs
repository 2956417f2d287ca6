/*
 * Runs one data connection of a file transfer, either by connecting out (StartTransfer) or by
 * listening through ListenerBase (Start) and taking a single client. The value given to SetState
 * decides what happens to data: state 2 streams localStream out once the connection is up, state 3
 * writes received bytes to writeStream, state 1 hands raw bytes to the handler, and states 4 to 6
 * decode text and pass it on. An optional RateLimiter set by SetProgress is applied to every block
 * in both directions. The pending flag holds back the work in NotifyConnectionClosed until
 * GetLogSslPackets clears it, so state and streams should be set first.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
namespace QueryRewriting {
internal sealed class FileTransferSession:ListenerBase {
private TransferHandler handler = null;
private long bytesTransferred = 0L;
private int state = 0;
private CmsContent localStream = null;
private CmsContent writeStream = null;
private bool pending = false;
private RateLimiter codec = null;
private string partialLine = null;
private bool resume = false;
private int waitSeconds = 1;
public FileTransferSession(TransferHandler handler, object context):base(context) {
this.handler = handler;
this.SetSingleLineMode(true);
SetMaxLineLength(65536);
}
/// <summary>
/// The handler is dropped before base disposal, which is why ReportError checks it for null;
/// exceptions from base disposal are swallowed.
/// </summary>
public override void Dispose2(bool disposing) {
this.handler = null;
try {
base.Dispose2(disposing);
}
catch (Exception) {
}
}
public void StartTransfer() {
SetReuseSslSession(this.handler.p());
if (this.handler.U()) {
SetUserContext(((SecureTcpClient)this.handler).GetUserContext());
}
((SecureTcpClient)this).SetTransportOption(this.handler.V());
if (!StringHelper2.Ha(this.handler.LocalHostName)) {
this.SetLocalHost(this.handler.GetLocalHost());
}
// Reading stays off until NotifyConnectionClosed turns it on for states other than 2.
SetReadingEnabled(false);
this.pending = true;
ConnectCore(true, false);
}
public override void Start(bool enable) {
SetReuseSslSession(this.handler.p());
if (this.handler.U()) {
SetUserContext(((SecureTcpClient)this.handler).GetUserContext());
}
((SecureTcpClient)this).SetTransportOption(this.handler.V());
this.SetLocalHost(this.handler.GetLocalHost());
SetReadingEnabled(false);
// pending is raised only when listening is switched on; switching off leaves it as it was.
if (enable) {
this.pending = true;
}
base.Start(enable);
}
public void GetLogSslPackets() {
this.pending = false;
}
public override void SetTimeout(int timeout) {
base.SetTimeout(timeout);
}
public void SetLocalStream(CmsContent stream) {
this.localStream = stream;
}
public void SetWriteStream(CmsContent stream) {
writeStream = stream;
}
public void SetBytesTransferred(long value) {
bytesTransferred = value;
}
public override void ReportError(Exception error) {
if (error != null && this.handler != null) {
this.handler.ReportError(error);
}
}
public int GetNegotiatedCipherInfo() {
return state;
}
public void SetState(int value) {
state = value;
switch (value) {
case 1 :
case 2 :
case 3 :
this.SetSingleLineMode(false);
SetSendBuffer(CryptoSettings.a);
break;
case 4 :
case 5 :
case 6 :
SetSendBuffer(CryptoSettings.evr);
this.SetSingleLineMode(true);
break;
}
}
public void SetProgress(bool enable, int level) {
if (enable) {
codec = new RateLimiter();
// The scaling is done in floating point before truncation, so level 9 gives 6 and level 5 gives 3
// (5/9*6 = 3.33); integer division would give 0 for any positive level below 9.
codec.W((int)(level / 9d * 6d));
this.SetSingleLineMode(false);
SetSendBuffer(CryptoSettings.a);
partialLine = null;
}
else if (codec != null) {
codec.W();
codec = null;
}
}
public bool IsListening() {
return this.resume;
}
public void SetResume(bool value) {
this.resume = value;
}
public int AcceptLoop() {
return this.waitSeconds;
}
public void SetChunkSize(int value) {
this.waitSeconds = value;
}
private void DeliverText(byte[] data, int kind) {
this.handler.g = data;
string text = ((CryptoSettings)this.handler).H().V(data);
if (codec != null) {
string[] lines = StringHelper2.GD(text, "\r\n");
for (int n = 0; n < lines.Length; n++) {
// With a codec, a last piece not ended by CRLF is held in partialLine and prepended to the first
// piece of the next chunk; a chunk with no CRLF at all just extends the held fragment.
if (n == lines.Length - 1 && !text.EndsWith("\r\n", StringComparison.Ordinal)) {
partialLine = n == 0 && partialLine != null ? partialLine + lines[n] : lines[n];
}
else {
if (n == 0 && partialLine != null) {
lines[n] = partialLine + lines[n];
partialLine = null;
}
this.handler.U(lines[n], kind);
}
}
}
else {
this.handler.U(text, kind);
}
}
protected internal override bool HasFreeSlot() {
return !IsConnected();
}
protected internal override bool AcceptClient(Socket client) {
string remoteAddress = DictionaryHelper.X(client);
// When the client address equals the handler's remote host IP but differs from its remote host
// string, that string is kept as the remote host while handler.U() is true; otherwise the raw
// address is used.
if (remoteAddress.Equals(this.handler.GetRemoteHostIp()) && !remoteAddress.Equals(this.handler.GetRemoteHost()) && this.handler.U()) {
SetRemoteHost(this.handler.GetRemoteHost());
}
else {
SetRemoteHost(remoteAddress);
}
SetRemotePort(DictionaryHelper.LY(client));
// Stops listening without waiting: this runs on the listener thread inside the lock, and waiting
// for listenThread to clear would never end. AcceptLoop then returns after this call, so only one
// client is taken.
this.SetLogSslPackets(false);
AttachSocket(client);
ConnectCore(true, false);
return true;
}
public override void NotifyConnectionClosed(int code, string description) {
// Polls @as() until GetLogSslPackets clears pending or the connection drops.
while (this.pending && IsConnected()) {
@as();
}
// A nonzero code on a failed connection resets the state to 0.
if (!IsConnected()) {
if (code != 0) {
state = 0;
}
}
else if (GetReconnectMode() == 2 && SslNegotiationStage == 0) {
SslNegotiationStage = 2;
StartSslInternal(0);
}
else if (this.handler != null) {
if (state == 2) {
try {
try {
this.handler.dg(0);
// A zero out-buffer size falls back to 65536-byte blocks.
byte[] buffer = new byte[GetOutBufferSize() == 0 ? 65536 : GetOutBufferSize()];
int read = 0;
DateTimeValue deadline = new DateTimeValue().AddSeconds(this.waitSeconds);
bool waitMore = false;
do {
while ((read = this.localStream.uy(buffer, 0, buffer.Length)) > 0) {
if (!IsConnected()) {
break;
}
if (codec != null) {
// The compressed block is kept apart from the read buffer, so the next read always uses the full
// buffer size.
byte[] packed = codec.b(buffer, 0, read);
this.WriteBlockRange(packed, 0, packed.Length, 3);
}
else {
this.WriteBlockRange(buffer, 0, read, 3);
}
bytesTransferred += read;
// In resume mode -1 is reported instead of the running total.
this.handler.yx(0, this.resume ? -1L : bytesTransferred, CryptoSettings.a);
// The deadline restarts after every block, so the wait below counts from the last data read.
deadline = new DateTimeValue().AddSeconds(this.waitSeconds);
}
// Only in resume mode is an empty read retried: with waitSeconds 1, reading goes on after
// handler.@as() until one second passes with no new data.
waitMore = this.resume && read <= 0 && deadline.CompareTo2(DateTimeValue.CreateNow()) > 0;
if (waitMore) {
this.handler.@as();
}
}
while (waitMore);
}
catch (IOException ex) {
string message = "Could not read LocalFile: " + PgpException.D(ex);
this.handler.ReportError(new PgpException(303, message));
}
catch (Exception ex) {
this.handler.NotifyError(303, ex.Message);
}
}
finally {
// Runs on success and failure alike, then ends the connection.
this.handler.du(0);
ConnectCore(false, false);
}
}
else {
this.handler.dg(1);
SetReadingEnabled(true);
}
}
}
public override void NotifyDisconnect(int code, string description) {
if (state != 2) {
// State 2 already sent du(0) in the upload path, so du(1) is raised only for other states.
this.handler.du(1);
}
if (codec != null) {
codec.W();
codec = null;
}
state = 0;
}
public override void NotifyDataReceived(byte[] data, bool complete) {
if (codec != null) {
data = codec.m(data, 0, data.Length);
}
// The count uses the length after the codec step.
bytesTransferred += data.Length;
// Data arriving in state 0 or 2 is counted but not used.
switch (state) {
case 3 :
try {
writeStream.uu(data, 0, data.Length);
this.handler.yx(1, bytesTransferred, CryptoSettings.a);
}
catch (IOException ex) {
string message = "Can't write to LocalFile: " + PgpException.D(ex);
// Write failures become PgpException 304 and propagate to the caller.
throw new PgpException(304, message);
}
break;
case 1 :
this.handler.yx(1, bytesTransferred, data);
break;
case 4 :
case 5 :
case 6 :
this.DeliverText(data, state);
break;
}
}
public override void NotifyError(int code, string message) {
this.handler.NotifyError(code, "[DI] " + message);
}
public override void NotifyStatus(int status) {
this.handler.NotifyStatus(status);
base.NotifyStatus(status);
}
public override void Open(string message) {
this.handler.Open("[DI] " + message);
}
}
}
