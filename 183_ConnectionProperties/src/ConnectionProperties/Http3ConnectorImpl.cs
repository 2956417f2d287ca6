/*
 * Runs an HTTP/3 client session over the connection handler held in gza, and defines the frame
 * classes it sends and parses. Start resets state, connects, opens our control stream carrying
 * SETTINGS plus our encoder and decoder streams, and passes QPACK limits to frameRouter. A request
 * then goes through OpenRequestStream, BuildRequestHeaders, SendHeaders and SendBody. Incoming
 * bytes reach OnStreamData, which classifies a new unidirectional stream by its first byte and
 * collects bytes per stream in streamBuffers. Http3Frame.ReadFrame cuts whole frames out of those
 * bytes for HandleFrame, which raises client events. The stream ids and the three hash tables are
 * shared state that ResetState clears before each Start.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;







namespace ConnectionProperties
{
internal sealed class Http3Connection : IConnectionHandler, EventListener
{
private HttpRequestClient client = null;


private FrameRouter frameRouter = null;
private long ourControlStreamId;
private long peerControlStreamId;
private long ourEncoderStreamId;
private long peerEncoderStreamId;
private long ourDecoderStreamId;
private long peerDecoderStreamId;
/// <summary>
/// Maps a peer push stream id to the push id read after its type byte; GetStreamName and
/// OnStreamData use key presence to route the stream, and OnStreamClosed removes the entry.
/// </summary>
private Hashtable pushStreams;
private long maxFieldSectionSize;
private long qpackMaxTableCapacity;
private long qpackMaxBlockedStreams;
private long peerMaxFieldSectionSize;
/// <summary>
/// Reused for every PUSH_PROMISE frame: it is cleared first, so it holds only the headers of the
/// latest promise.
/// </summary>
private ObjectList pushPromiseHeaders = new ObjectList();
/// <summary>
/// Per stream id, the VarIntBuffer of received bytes; an entry exists once the stream's first bytes
/// were seen, so its presence tells OnStreamData not to read a stream type byte again.
/// </summary>
private Hashtable streamBuffers = new Hashtable();
/// <summary>
/// Request stream ids, stored with the id as both key and value; used only as a membership set.
/// </summary>
private Hashtable requestStreams = new Hashtable();
/// <summary>
/// Stays -1 until a content-length header is read; IsStreamComplete uses it only when it is
/// positive.
/// </summary>
private long contentLength;
private bool bufferingEnabled = false;

public Http3Connection(HttpRequestClient b)
{
client = b;
ourControlStreamId = -1;
peerControlStreamId = -1;
ourEncoderStreamId = -1;
peerEncoderStreamId = -1;
ourDecoderStreamId = -1;
peerDecoderStreamId = -1;
pushStreams = new Hashtable();
// 0x7FFFFFFF is int.MaxValue; no shown code assigns this field again.
maxFieldSectionSize = 0x7FFFFFFF;
qpackMaxTableCapacity = 1048576; // default QPACK max table capacity - 1M
qpackMaxBlockedStreams = 10; // default QPack blocked streams
// Remains -1 until a peer SETTINGS frame arrives, and is set to -1 again if that frame omits the
// setting.
peerMaxFieldSectionSize = -1;
contentLength = -1;
bufferingEnabled = false;
gza = null;
// Initialize must run last, since it creates gza and then calls ResetState, which already uses
// gza.
Initialize();
}

public long GetMaxFieldSectionSize()
{
return maxFieldSectionSize;
}

public bool IsBufferingEnabled()
{
return bufferingEnabled;
}

public void SetBufferingEnabled(bool b)
{
bufferingEnabled = b;
}

public string GetPeerAddress()
{
return gza.tv();
}

public bool IsConnected()
{
return gza.YYh();
}

/// <summary>
/// True runs the full Start sequence and false calls Suspend; nothing checks whether the connection
/// is already running.
/// </summary>
public void SetRunning(bool b)
{
if (b)
{
Start();
}
else
{
Suspend();
}
}

public void Start()
{
// ResetState comes first so that a restart gets a new frameRouter and empty stream tables before
// any stream is opened.
ResetState();
gza.XX("ConnectionTimeout=" + client.Jk());
gza.epf = client.Jp();

gza.U(client.Bm(), client.DT());

// Each new unidirectional stream id comes from gza.YYC; the control stream is opened before the
// encoder and decoder streams.
ourControlStreamId = gza.YYC();

ObjectList settings = new ObjectList();

SettingsFrame settingsFrame = new SettingsFrame();
settingsFrame.SetQpackMaxTableCapacity(qpackMaxTableCapacity);
settingsFrame.SetQpackMaxBlockedStreams(qpackMaxBlockedStreams);
settings.Add(settingsFrame);
if (GetMaxFieldSectionSize() > 0)
{
MaxPushIdFrame maxPusId = new MaxPushIdFrame();
maxPusId.SetPushId(GetMaxFieldSectionSize());
settings.Add(maxPusId);
}
// frameSize 0 makes SendFrames write 0 through f.j ahead of the frames, matching the type 0 that
// OnStreamData treats as a peer control stream.
SendFrames(ourControlStreamId, settings, 0, false);

ourEncoderStreamId = gza.YYC();
// The single type byte 0x02 marks our encoder stream and 0x03 below marks our decoder stream, the
// same values OnStreamData checks on peer streams.
gza.U(ourEncoderStreamId, new byte[] { (byte)0x02 }, 0, 1);

ourDecoderStreamId = gza.YYC();
gza.U(ourDecoderStreamId, new byte[] { (byte)0x03 }, 0, 1);

Log(3, "Open Our Encoder Stream(id=" + ourEncoderStreamId + ")", "Info");
Log(3, "Open Our Decoder Stream(id=" + ourDecoderStreamId + ")", "Info");

// The true flag passes our own limits; HandleFrame later calls O with false and the peer's
// SETTINGS values.
frameRouter.O(true, qpackMaxTableCapacity, qpackMaxBlockedStreams);
}

public void Suspend()
{
gza.YYk();
}

public void Flush()
{
gza.Jh();
}

public String ConfigureSetting(SettingEntry d)
{
return gza.XX(d);
}

/// <summary>
/// Builds a flat list alternating name and value: the four pseudo-headers first, then the regular
/// headers from the client's HTTP/1 style request message.
/// </summary>
public ObjectList BuildRequestHeaders(String scheme, String method, String path)
{
ObjectList al = new ObjectList();
al.Add(":method");
// The method is upper-cased with the invariant culture, so "get" becomes "GET" under any locale.
al.Add(method.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
al.Add(":scheme");
al.Add(scheme);
al.Add(":path");
al.Add(path);
al.Add(":authority");
// For host h and port 443 the authority is "h:443"; the port is always appended.
al.Add(client.getHost() + ":" + client.getPort());

String[] lines = StringUtil.Dm(client.buildRequestMessage(method, false), "\r\n");
int m = 0;
while(m < lines.Length)
{
String line = lines[m];
int n = line.IndexOf(":", StringComparison.Ordinal);
// Lines without a colon, such as the request line, are skipped.
if (n < 0)
{
m ++;
continue;
}
// For "Accept: text/html", n is 6, so the name is "Accept" and the trimmed value is "text/html".
String name = StringUtil.wt(line, 0, n).Trim();
String value = StringUtil.DB(line, n + 1).Trim();
// Host and Connection are dropped; the host is already carried in :authority.
if (!StringUtil.DP(name, "Host") && !StringUtil.DP(name, "Connection"))
{
al.Add(name);
al.Add(value);
}
m ++;
}

return al;
}

/// <summary>
/// Registers the id in requestStreams so that data arriving on it is parsed as frames, and clears
/// contentLength left from an earlier response.
/// </summary>
public long OpenRequestStream()
{
long id = gza.YYr();
SystemUtil.SyncSet(requestStreams, id, id);
contentLength = -1;
return id;
}

public void SendHeaders(long streamId, ObjectList headers, bool lastFrame)
{
SshPacket outEncodedHeaders = new SshPacket();
SshPacket requestHeaderLines = new SshPacket();
// frameRouter.a fills two buffers: instructions for our encoder stream and the encoded field
// section for the HEADERS frame.
frameRouter.a(headers, requestHeaderLines, outEncodedHeaders);

// Encoder instructions are written to the encoder stream before the HEADERS frame that uses them
// is sent.
if (requestHeaderLines.g() > 0)
{
gza.U(ourEncoderStreamId, requestHeaderLines.M(), 0, requestHeaderLines.g());
}

HeadersFrame reqHeadersFrame = new HeadersFrame();
reqHeadersFrame.SetEncodedFieldSection(outEncodedHeaders.M());
Log(3, "==> stream id: " + streamId + ", frame: " + reqHeadersFrame.ToString(), "Frame");

VarIntBuffer hFrameBytes = new VarIntBuffer();
reqHeadersFrame.Encode(hFrameBytes);
// lastFrame is passed through to gza.g with the frame bytes, so a request without a body can end
// its stream here.
gza.g(streamId, hFrameBytes.M(), 0, hFrameBytes.g(), lastFrame);
}

/// <summary>
/// Every exception is wrapped in a PgpException with code 151; lastFrame only decides whether
/// bodyStream.Yml runs in the finally block, where an IOException from it is swallowed.
/// </summary>
public void SendBody(long streamId, BodyStream bodyStream, bool lastFrame)
{
try
{
client.logResponse("Sending Body", "Info");

int r = 0;
byte[] rb = null;

// Reads are done in chunks of up to 5242880 bytes (5 MiB), each sent as one DATA frame.
rb = new byte[5242880];
while((r = bodyStream.pm(rb, 0, rb.Length)) > 0)
{

// Body bytes are logged only at log level 3 or higher.
if (client.getLogLevel() >= 3)
{
client.logRequest(StringUtil.ny(StringUtil.K(8, rb, 0, r, true)), "RequestBody");
}

DataFrame bodyFrame = new DataFrame();
// When a read fills the whole buffer the array is passed directly; otherwise only the first r
// bytes go through StringUtil.w.
bodyFrame.SetData(r == rb.Length ? rb : StringUtil.w(rb, 0, r));
// A short read does not end the stream; the end flag goes on an empty DATA frame sent after the
// last read, so every body length, including zero, ends it.
SendFrame(streamId, bodyFrame, -1, false);
}
DataFrame endFrame = new DataFrame();
endFrame.SetData(new byte[0]);
SendFrame(streamId, endFrame, -1, true);

}
catch (Exception e)
{
string msg = "Failed to send body: " + PgpException.c(e);
throw new PgpException(e, 151, msg);
}
finally
{
if (lastFrame)
{
try
{
bodyStream.Yml();
}
catch (System.IO.IOException)
{
}
}
client.logResponse("Finished sending body", "Info");
}
}

public void ResetStream(long id)
{
// Besides calling gza.R with 0x100, the stream is dropped from requestStreams, so GetStreamName no
// longer reports it as a request stream.
gza.R(id, 0x100);
requestStreams.Remove(id);
}

public void Initialize()
{
// gza is created with this object as its event listener and the client's sync root.
gza = new ForwardingConnectionHandler(this, ((ConfigurableBase)client).GetSyncRoot());
gza.XX("KeepAlive=true");
gza.a("h3");
gza.XX("MaxCloseDelay=0");
ResetState();
}

public void Dispose()
{

client = null;
}

/// <summary>
/// Everything protocol-specific is rebuilt here: a new frameRouter, every stream id back to -1, and
/// the push, buffer and request tables emptied.
/// </summary>
private void ResetState()
{
frameRouter = new FrameRouter(this);
// The client's log level reaches gza only while buffering is enabled; otherwise 0 is passed.
gza.XJ((bufferingEnabled) ? client.getLogLevel() : 0);

ourControlStreamId = -1;
peerControlStreamId = -1;
ourEncoderStreamId = -1;
peerEncoderStreamId = -1;
ourDecoderStreamId = -1;
peerDecoderStreamId = -1;
pushStreams.Clear();
streamBuffers.Clear();
requestStreams.Clear();
contentLength = -1;
}

private void SendFrames(long streamId, ObjectList frames, int frameSize, bool lastframe)
{
// All frames go into one buffer and reach gza.g in a single call, so the control stream prefix and
// SETTINGS leave together.
VarIntBuffer f = new VarIntBuffer();
if (frameSize >= 0)
{
f.j(frameSize);
}
StringBuilder sb = new StringBuilder();
int i = 0;
while(i < frames.Count)
{
Http3Frame frame = (Http3Frame)frames[i];
frame.Encode(f);
// Log entries for several frames are joined with CRLF into one Info message.
if (i > 0)
sb.Append("\r\n");
sb.Append("Sending (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")\r\n==> " + frame.ToString());
i ++;
}
gza.g(streamId, f.M(), 0, f.g(), lastframe);
Log(3, sb.ToString(), "Info");
}

private void SendFrame(long streamId, Http3Frame frame, int frameSize, bool lastframe)
{
VarIntBuffer f = new VarIntBuffer();
if (frameSize >= 0)
{
f.j(frameSize);
}
frame.Encode(f);
gza.g(streamId, f.M(), 0, f.g(), lastframe);
Log(3, "Sending (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")", "Info");
Log(3, "==> " + frame.ToString(), "Frame");
}

/// <summary>
/// Dispatches on the frame type number; types 2 and 6 and any type not listed fall through without
/// effect.
/// </summary>
private void HandleFrame(long streamId, Http3Frame frame)
{
Log(3, "Receiving (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")", "Info");
Log(3, "<== " + frame.ToString(), "Frame");

switch((int)frame.GetFrameType())
{
case 0:
// DATA payload is raised as event 2, then event 3 if the stream counts as complete.
client.handleTunnelEvent((int)2, (Object)((DataFrame)frame).GetData());
if (IsStreamComplete(streamId)) client.handleTunnelEvent((int)3, (Object)"");
break;
case 1:
{
ObjectList headers = new ObjectList();
VarIntBuffer frameHeaders = new VarIntBuffer();
// Decoding may produce decoder-stream bytes, which go out on our decoder stream through gza.D.
frameRouter.K(((HeadersFrame)frame).GetEncodedFieldSection(), headers, streamId, (SshPacket)frameHeaders);
if (frameHeaders.g() > 0)
{
gza.D(ourDecoderStreamId, frameHeaders.M(), 0, frameHeaders.g(), false);
}
MoveStatusFirst(headers);
ObjectList hdrs = new ObjectList();
int i = 0;
while (i < headers.Count)
{
// One hdrs list is cleared and refilled for each name/value pair, so the handler gets the same
// object every time and sees it change on the next pair.
hdrs.Clear();
hdrs.Add(headers[i]);
hdrs.Add(headers[i + 1]);
client.handleTunnelEvent((int)0, (Object)hdrs);
i += 2;
}
// Content-length is read before event 1 so that IsStreamComplete can use it right after.
ReadContentLength(headers);
client.handleTunnelEvent((int)1, (Object)"");
if (IsStreamComplete(streamId)) client.handleTunnelEvent((int)3, (Object)"");
break;
}
// CANCEL_PUSH, GOAWAY and MAX_PUSH_ID frames are parsed and logged but otherwise ignored.
case 3:
break;
case 4:
SettingsFrame val = (SettingsFrame)frame;
// Applies the peer's settings: its field section size and its QPACK limits, which go to
// frameRouter with the false flag.
peerMaxFieldSectionSize = val.GetMaxFieldSectionSize();
frameRouter.O(false, val.GetQpackMaxTableCapacity(), val.GetQpackMaxBlockedStreams());
break;
case 5:
pushPromiseHeaders.Clear();
VarIntBuffer framePayload = new VarIntBuffer();
frameRouter.K(((PushPromiseFrame)frame).GetEncodedFieldSection(), pushPromiseHeaders, streamId, (SshPacket)framePayload);
if (framePayload.g() > 0)
{
gza.D(ourDecoderStreamId, framePayload.M(), 0, framePayload.g(), false);
}
break;
case 7:
break;
case 13:
break;
case 2: // N/A
break;
case 6: // N/A
break;
}
}

/// <summary>
/// Walks the list from gza.YYA linearly and returns null when no entry's R() equals id.
/// </summary>
private QuicStream FindUniStream(long id)
{
ObjectList uniStreams = gza.YYA();
int i = 0;
while (i < uniStreams.Count)
{
QuicStream anUniStream = (QuicStream)uniStreams[i];
if (anUniStream.R() == id)
{
return anUniStream;
}
i++;
}
return null;
}

/// <summary>
/// Fixed stream ids are compared before the tables are checked, so an id that matches one of them
/// is never reported as a request or push stream.
/// </summary>
private String GetStreamName(long id)
{
if (id == ourControlStreamId)
return "Our Control Stream";
if (id == peerControlStreamId)
return "Peer Control Stream";
if (id == ourEncoderStreamId)
return "Our Encoder Stream";
if (id == peerEncoderStreamId)
return "Peer Encoder Stream";
if (id == ourDecoderStreamId)
return "Our Decoder Stream";
if (id == peerDecoderStreamId)
return "Peer Decoder Stream";
if (requestStreams.ContainsKey(id))
return "Request/Response Stream";
if (pushStreams.ContainsKey(id))
return "Push Stream";
return "Unknown stream";
}

private void MoveStatusFirst(ObjectList headers)
{
// Move the ":status" pseudo-header to the beginning.
int p = headers.IndexOf(":status");
// A :status already at index 0 is left as is, and an absent one (IndexOf gives -1) changes
// nothing.
if (p > 0)
{
String status = (String)headers[p + 1];
headers.RemoveAt(p + 1);
headers.RemoveAt(p);
headers.hp(":status", 0);
headers.hp(status, 1);
return;
}
}

/// <summary>
/// Walks name/value pairs; if content-length occurs more than once, the last value wins.
/// </summary>
private void ReadContentLength(ObjectList headers)
{
int i = 0;
while (i < headers.Count)
{
String name = (String)headers[i];
if (StringUtil.DP(name, "content-length"))
{
this.contentLength = StringUtil.Ga((String)headers[i + 1]);
}
i += 2;
}
}

/// <summary>
/// Checks in order: no unidirectional stream with this id means complete; unread buffered bytes
/// mean not complete; then uniStream.KT(); last, the byte count against content-length.
/// </summary>
private bool IsStreamComplete(long streamId)
{
QuicStream uniStream = FindUniStream(streamId);
if (uniStream == null)
{
return true;
}

VarIntBuffer data = (VarIntBuffer)SystemUtil.SyncGet(streamBuffers, streamId);
if (data != null && data.g() > 0)
{
return false;
}

if (uniStream.KT())
{
return true;
}

// With content-length 1000, the stream counts as complete once getBytesTransferred reaches 1000.
if (this.contentLength > 0 && client.getBytesTransferred() >= this.contentLength)
{
return true;
}

return false;
}

public void Log(int severity, String msg, String detail)
{
client.raiseLogEvent(severity, msg, detail);
}

public void OnStreamCreated(long id) { }

/// <summary>
/// Any exception here is logged at severity 1 and handed to client.SetError rather than thrown to
/// the caller.
/// </summary>
public void OnStreamData(long id, byte[] buffer, int ofst, int len)
{
try
{
// A missing buffer marks the first data on this stream, which is when the type prefix is read.
VarIntBuffer data = (VarIntBuffer)SystemUtil.SyncGet(streamBuffers, id);
if (data == null)
{
// Unidirectional stream.
QuicStream uniStream = FindUniStream(id);
// Only when uniStream.O() is 3 is the first byte read as a stream type; after any type, known or
// not, one byte is skipped below.
if (uniStream.O() == 3)
{
byte type = buffer[0];
if (type == 0)
{
Log(3, "Peer Control Stream opened(id=" + id + ")", "Info");
peerControlStreamId = id;
}
else if (type == 1)
{
// Push Stream
VarIntBuffer pushIdBytes = new VarIntBuffer(StringUtil.w(buffer, 1, buffer.Length - 1));
long pushId = pushIdBytes.R();
SystemUtil.SyncSet(pushStreams, id, pushId);
Log(3, "Peer Push Stream opened(id=" + id + ", push id=" + pushId + ")", "Info");
// ofst and len are moved past the push id by pushIdBytes.D(), in addition to the type byte skipped
// below.
ofst += (int)pushIdBytes.D();
len -= (int)pushIdBytes.D();

}
else if (type == 2)
{
Log(3, "Peer Encoder Stream opened(id=" + id + ")", "Info");
peerEncoderStreamId = id;
}
else if (type == 3)
{
Log(3, "Peer Decoder Stream opened(id=" + id + ")", "Info");
peerDecoderStreamId = id;
}
else
{
// An unknown stream type is logged and its data is ignored.
Log(3, "Unknown Server Initiated Unidirectional Stream: " + id + ", ignore the data: " +  StringUtil.ni(buffer),
"Info");
}
ofst ++;
len --;
}
// Storing the buffer means later calls for this id skip the type parsing.
data = new VarIntBuffer();
SystemUtil.SyncSet(streamBuffers, id, data);
}
data.s(data.g());
data.g(buffer, ofst, len);

// With no bytes pending, there is nothing to decode.
if (data.g() == 0)
{
return;
}

data.y();

// Peer encoder instructions go to frameRouter.R, and any bytes it produces are written to our
// decoder stream.
if (id == peerEncoderStreamId)
{
VarIntBuffer headerDecodedInstructions = new VarIntBuffer();
frameRouter.R(data, headerDecodedInstructions);
if (headerDecodedInstructions.g() > 0)
{
gza.D(ourDecoderStreamId, headerDecodedInstructions.M(), 0, headerDecodedInstructions.g(), false);
}
return;
}

if (id == peerDecoderStreamId)
{
frameRouter.j(data);
return;
}

// Frames are read until ReadFrame returns null for an incomplete frame; the buffer stays in
// streamBuffers, so those bytes remain for the next call.
if (id == peerControlStreamId || pushStreams.ContainsKey(id) || requestStreams.ContainsKey(id))
{
while(data.L() > 0)
{
Http3Frame frame = Http3Frame.ReadFrame(data);
if (frame == null)
{
break;
}
HandleFrame(id, frame);
}
}
else
{
// Data on an unregistered stream is only logged.
Log(3, "Unknown stream(id=" + id + "), ignore the data", "Info");
}

}
catch (Exception e)
{
Log(1, "Error: " + PgpException.c(e), "Info");
client.SetError(e);
}
}

/// <summary>
/// Only the tables are cleaned up; a closed control, encoder or decoder stream keeps its id in the
/// fields.
/// </summary>
public void OnStreamClosed(long id)
{
Log(3, GetStreamName(id) + " is close(id=" + id + ")", "Info");

if (requestStreams.ContainsKey(id))
{
requestStreams.Remove(id);
}
if (streamBuffers.ContainsKey(id))
{
streamBuffers.Remove(id);
}
if (pushStreams.ContainsKey(id))
{
pushStreams.Remove(id);
}

}

public void ReportWarning(string trailing)
{
client.raiseDisplayMessage(trailing);
}

public void VerifyCertificate(byte[] cookie, string cookieDomain, string cookiePath, string cookieName, bool[] cookieAttrs)
{
client.raiseCertificateEvent(cookie, cookieDomain, cookiePath, cookieName, cookieAttrs);
}

public void OnConnectionError(int c, string m)
{
client.raiseStatusEvent(c, m);
}

public void OnRequestError(string a, int b, string c)
{
client.raiseHeaderEvent(a, b, c, "");
}

public void CloseConnection(int c, String m)
{
// A code of 0 or below, or exactly 0x100, only raises the error event; any other code also sets a
// PgpException on the client.
if (c > 0 && c != 0x100)
{
client.SetError(new PgpException(c, m));
}
client.raiseErrorEvent(c, m);
}

public void OnProtocolError(int code, string msg)
{
client.raiseFailure(code, msg);
}

public void LogQuic(int severity, String msg, String detail)
{
// Log lines coming from the QUIC layer are marked with a "[QUIC]" prefix.
client.raiseLogEvent(severity, "[QUIC]" + msg, detail);
}

public void OnStreamReset(long id) { }
}



/// <summary>
/// Base frame: a type number and a payload; subclasses turn their fields into the payload and back.
/// </summary>
internal class Http3Frame
{
protected internal long frameType = 0;
protected internal byte[] payload = ConfigurableBase.EmptyBytes;

public Http3Frame() { }

public long GetFrameType()
{
return this.frameType;
}

/// <summary>
/// EncodeFields runs first so subclasses can rebuild payload from their fields; DATA and HEADERS do
/// not override it and write payload as set.
/// </summary>
public void Encode(VarIntBuffer buff)
{
this.EncodeFields();
buff.D(this.frameType);
buff.M(this.payload);
}

/// <summary>
/// DecodeFields is skipped for an empty payload, so the subclass fields keep their defaults, such
/// as push id -1.
/// </summary>
public void Decode(byte[] buffer)
{
this.payload = StringUtil.T(buffer);
if (payload.Length > 0)
{
DecodeFields();
}
}

protected internal virtual void EncodeFields()
{ }
protected internal virtual void DecodeFields()
{ }

/// <summary>
/// A null buffer becomes the shared empty array, so payload is never null.
/// </summary>
protected internal void StorePayload(byte[] buffer)
{
if (buffer == null) payload = ConfigurableBase.EmptyBytes;
else payload = StringUtil.T(buffer);
}

/// <summary>
/// Returns the next known frame, or null when no whole frame is available; frames of unknown type
/// are consumed and skipped by the loop.
/// </summary>
public static Http3Frame ReadFrame(VarIntBuffer rs) {
while (true) {
// Fewer than two bytes cannot hold even the smallest type and length pair.
if (rs.g() < 2) {
return null;
}
long type = -1;
long rawLen = -1;
int len = -1;
/*
  0                   1                   2                   3
  0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
 +---------------+---------------+-----------------------+---
 |     Type (i)  |   Length (i)  |    Frame Payload (*)      ...
 +---------------+---------------+-----------------------+---
*/
int currentPos = rs.D();
Http3Frame rst = null;
try
{
// If reading the type or length varint throws, rs.s gets back the position saved before them and
// null is returned.
type = rs.R();
rawLen = rs.R();
}
catch (Exception)
{
rs.s(currentPos);
return null;
}
// Lengths that are negative or too big for an int throw FormatException instead of being cast.
if (rawLen < 0 || rawLen > int.MaxValue)
{
throw new FormatException("Invalid HTTP/3 frame length: " + rawLen);
}
len = (int)rawLen;
// A frame whose payload has not fully arrived returns null after rs.s(currentPos), as the existing
// note says.
if (rs.L() < len)
{
// No enough data for doing a short frame.
rs.s(currentPos);
return null;
}
switch (type) {
case 0: // DATA
rst = new DataFrame();
break;
case 1: // HEADERS
rst = new HeadersFrame();
break;
case 3: // CANCEL_PUSH
rst = new CancelPushFrame();
break;
case 4: // SETTINGS
rst = new SettingsFrame();
break;
case 5: // PUSH_PROMISE
rst = new PushPromiseFrame();
break;
case 7: // GOAWAY
rst = new GoawayFrame();
break;
case 13: // MAX_PUSH_ID
rst = new MaxPushIdFrame();
break;
// The payload of an unknown type is read and dropped, then the loop continues with the next frame.
default: // Unknown type
if (len > 0) rs.tx(len);
// Re-sync position and type field.
rs.O(0, rs.D());
rs.y();
continue;
}

// Decode receives exactly len payload bytes.
rst.Decode(rs.tx(len));
rs.O(0, rs.D());
rs.y();
return rst;
}
}
}
internal sealed class DataFrame : Http3Frame
{
public DataFrame()
{
this.frameType = 0x00;
}

public byte[] GetData()
{
return this.payload;
}

public void SetData(byte[] buffer)
{
this.StorePayload(buffer);
}

public override String ToString()
{
StringBuilder sb = new StringBuilder();
sb.Append("[Http3.Data] Length(" + this.payload.Length + "), Payload(" + StringUtil.ni(this.payload) + ")");
return sb.ToString();
}
}
internal sealed class HeadersFrame : Http3Frame
{
public HeadersFrame()
{
this.frameType = 0x01;
}

public byte[] GetEncodedFieldSection()
{
return this.payload;
}

public void SetEncodedFieldSection(byte[] buffer)
{
this.StorePayload(buffer);
}

public override String ToString()
{
StringBuilder sb = new StringBuilder();
sb.Append("[Http3.Headers] Length(" + this.payload.Length + "), EncodedFieldSection(" +  StringUtil.ni(this.payload) + ")");
return sb.ToString();
}
}

internal sealed class CancelPushFrame : Http3Frame
{
private long pushId = (-1);
/*
0                   1                   2                   3
  0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
  +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
  |                       Push ID (i)                           ...
  +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+

                        Figure 6: CANCEL_PUSH Frame Payload
*/
public CancelPushFrame()
{
this.frameType = 0x03;
}

protected internal override void EncodeFields()
{
VarIntBuffer output = new VarIntBuffer();
output.D(this.pushId);
StorePayload(output.M());
}

protected internal override void DecodeFields()
{
VarIntBuffer inP = new VarIntBuffer(payload);
this.pushId = inP.R();
}

public override String ToString()
{
StringBuilder sb = new StringBuilder();
sb.Append("[Http3.CancelPush] Length(" + this.payload.Length + "), PushId(" + this.pushId + ")");
return sb.ToString();
}
}

internal sealed class SettingsFrame : Http3Frame
{
private long maxFieldSectionSize = (-1);
private long qpackMaxTableCapacity = 0;
/// <summary>
/// Defaults decide what EncodeFields writes: -1 and 0 leave those settings out, while 10 blocked
/// streams is written.
/// </summary>
private long qpackMaxBlockedStreams = 10;

public SettingsFrame()
{
this.frameType = 0x04;
}

public long GetMaxFieldSectionSize()
{
return this.maxFieldSectionSize;
}

public long GetQpackMaxTableCapacity()
{
return this.qpackMaxTableCapacity;
}

public void SetQpackMaxTableCapacity(long maxTableCapacity)
{
this.qpackMaxTableCapacity = maxTableCapacity;
}

public long GetQpackMaxBlockedStreams()
{
return this.qpackMaxBlockedStreams;
}

public void SetQpackMaxBlockedStreams(long maxBlockedStreams)
{
this.qpackMaxBlockedStreams = maxBlockedStreams;
}

/// <summary>
/// Each setting is written as an identifier varint followed by a value varint: 0x06 for field
/// section size, 0x01 for QPACK table capacity, 0x07 for QPACK blocked streams.
/// </summary>
protected internal override void EncodeFields()
{
VarIntBuffer output = new VarIntBuffer();
if (maxFieldSectionSize >= 0)
{
output.D(0x06);
output.D(maxFieldSectionSize);
}
if (qpackMaxTableCapacity > 0)
{
output.D(0x01);
output.D(qpackMaxTableCapacity);
}
if (qpackMaxBlockedStreams > 0)
{
output.D(0x07);
output.D(qpackMaxBlockedStreams);
}
StorePayload(output.M());
}

protected internal override void DecodeFields()
{
VarIntBuffer inO = new VarIntBuffer(payload);
// Blocked streams are reset to 0 before parsing, so a peer that omits setting 0x07 is read as 0
// rather than the default 10.
qpackMaxBlockedStreams = 0;
int pos = 0;
while (pos < payload.Length)
{
// The top two bits of a varint's first byte give its length 1 << bits: 0x06 has bits 00, so 1
// byte; a first byte of 0x40 to 0x7F has bits 01, so 2 bytes.
pos += 1 << (payload[pos] >> 6);
long type = inO.R();
pos += 1 << (payload[pos] >> 6);
long value = inO.R();
if (type == 0x06)
{
maxFieldSectionSize = value;
}
else if (type == 0x01)
{
qpackMaxTableCapacity = value;
}
else if (type == 0x07)
{
qpackMaxBlockedStreams = value;
}
// Ignore the unknown type.
}
}

public override String ToString()
{
StringBuilder sb = new StringBuilder();
sb.Append("[Http3.Settings] Length(" + this.payload.Length + "), MaxFieldSectionSize(" + this.maxFieldSectionSize + "), ");
sb.Append("QPackMaxTableCapacity(" + this.qpackMaxTableCapacity + "), QPackMaxBlockedStreams(" + this.qpackMaxBlockedStreams + ")");
return sb.ToString();
}
}

internal sealed class PushPromiseFrame : Http3Frame
{
private long pushId = (-1);
private byte[] encodedFieldSection = ConfigurableBase.EmptyBytes;
/*
   PUSH_PROMISE Frame {
     Type (i) = 0x5,
     Length (i),
     Push ID (i),
     Encoded Field Section (..),
   }
*/
public PushPromiseFrame()
{
this.frameType = 0x05;
}

public byte[] GetEncodedFieldSection()
{
return this.encodedFieldSection;
}

/// <summary>
/// The payload is the push id varint followed directly by the encoded field section.
/// </summary>
protected internal override void EncodeFields()
{
VarIntBuffer output = new VarIntBuffer();
output.D(this.pushId);
byte[] head = output.M();
byte[] all = new byte[head.Length + this.encodedFieldSection.Length];
System.Buffer.BlockCopy(head, 0, all, 0, head.Length);
System.Buffer.BlockCopy(this.encodedFieldSection, 0, all, head.Length, this.encodedFieldSection.Length);
StorePayload(all);
}

protected internal override void DecodeFields()
{
VarIntBuffer inP = new VarIntBuffer(payload);
this.pushId = inP.R();
// Whatever follows the push id is taken as the field section.
this.encodedFieldSection = inP.tx(inP.L());
}

public override String ToString()
{
StringBuilder sb = new StringBuilder();
sb.Append("[Http3.PushPromiseFrame] Length(" + this.payload.Length + "), PushId(" + this.pushId + "), EncodedFieldSection(" + StringUtil.ni(this.encodedFieldSection) + ")");
return sb.ToString();
}

}

internal sealed class GoawayFrame : Http3Frame
{
/*
   GOAWAY Frame {
     Type (i) = 0x7,
     Length (i),
     Stream ID / Push ID (..),
   }
*/
private long streamOrPushId = (-1);

public GoawayFrame()
{
this.frameType = 7;
}

protected internal override void EncodeFields()
{
VarIntBuffer output = new VarIntBuffer();
output.D(this.streamOrPushId);
StorePayload(output.M());
}

protected internal override void DecodeFields()
{
VarIntBuffer inT = new VarIntBuffer(payload);
this.streamOrPushId = inT.R();
}

public override String ToString()
{
StringBuilder sb = new StringBuilder();
sb.Append("[Http3.Goaway] Length(" + this.payload.Length + "), PushId/StreamId(" + this.streamOrPushId + ")");
return sb.ToString();
}
}

internal sealed class MaxPushIdFrame : Http3Frame
{
/*
   MAX_PUSH_ID Frame {
     Type (i) = 0xD,
     Length (i),
     Push ID (i),
   }
*/
private long pushId = (-1);

public MaxPushIdFrame()
{
this.frameType = 13;
}

public void SetPushId(long id)
{
this.pushId = id;
}

protected internal override void EncodeFields()
{
VarIntBuffer output = new VarIntBuffer();
output.D(this.pushId);
StorePayload(output.M());
}

protected internal override void DecodeFields()
{
VarIntBuffer inP = new VarIntBuffer(payload);
this.pushId = inP.R();
}

public override String ToString()
{
StringBuilder sb = new StringBuilder();
sb.Append("[Http3.MaxPushId] Length(" + this.payload.Length + "), PushId(" + this.pushId + ")");
return sb.ToString();
}

}
}
