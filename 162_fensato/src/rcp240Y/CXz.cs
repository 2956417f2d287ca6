/*
 * Splits the incoming byte stream into frames and routes each frame's bytes to the COl registered
 * under its stream id. X(byte[], ...) first assembles a header, possibly across calls through
 * headerBuffer. It then copies body bytes until the frame length read from the header is used up.
 * wl repeats this until a chunk is consumed. A stream must be registered with X(string, COl)
 * before its frames arrive, or X throws.
 */
using System;
using System.IO;
namespace rcp240Y {
// Inbound Stream
internal class CXz : CXu {
private COl currentStream;
private Ciw bufferPool;
private int remaining;
private Gtt<string, COl> streams = new Gtt<string, COl>();
private Cbq headerBuffer = new Cbq();
public CXz() : base() {
this.Reset();
this.bufferPool = new Ciw(16384, 32768, 65536);
}
public bool wl(byte[] buffer, int offset, int count) {
int read;
// The count check keeps X from reading buffer[offset] on an empty chunk.
while (count != 0 && (read = this.X(buffer, offset, count)) > 0) {
offset += read;
count -= read;
}
return true;
}
public int X(byte[] buffer, int offset, int count) {
int consumed = 0;
int available;
byte first;
byte[] pending;
int headerLength;
byte[] header;
int pendingLength, copied;
Csd frame;
string streamId;
if (this.currentStream == null) {
pending = headerBuffer.O();
if (pending.Length> 0) {
available = pending.Length + count;
first = (byte)(pending[0] & 127);
} else {
available = count;
first = (byte)(buffer[offset] & 127);
}
// The low seven bits of the first byte select the header length.
headerLength = COq.F(first);
if (available < headerLength) {
headerBuffer.h(buffer, offset, count);
return count;
}
header = new byte[headerLength];
pendingLength = pending.Length;
Cas.V(pending,0,header,0,pendingLength);
// With a 9-byte header, 4 bytes pending and 10 new bytes, 5 complete the header and 5 remain for
// the body.
copied = headerLength - pendingLength;
Cas.V(buffer,offset,header,pendingLength,copied);
offset += copied;
count -= copied;
consumed += copied;
frame = COq.V(new Cia(header));
streamId = "" + frame.dgq;
if (!this.streams.ContainsKey(streamId)) {
throw new System.Exception("Unable to find the stream id '" + frame.dgq + "'");
}
this.currentStream = this.streams.F(streamId);
// The stream's buffer holds the header plus the body, so the header is written into it first.
this.currentStream.S(this.bufferPool.P(header.Length + frame.x));
this.currentStream.a(header,0,header.Length);
this.remaining = frame.x;
// A frame with no body ends here.
if (this.remaining == 0) {
this.Reset();
return consumed;
}
}
if (count == 0) {
return consumed;
}
if (this.remaining <= count) {
this.currentStream.a(buffer,offset,this.remaining);
consumed += this.remaining;
this.Reset();
return consumed;
} else {
this.currentStream.a(buffer,offset,count);
this.remaining -= count;
return consumed + count;
}
}
public void X(string streamId, COl stream) {
this.streams.n(streamId, stream);
}
public void X(string streamId) {
this.streams.X(streamId);
}
private void Reset() {
this.currentStream = null;
this.remaining = 0;
this.headerBuffer.I();
}
}
}
