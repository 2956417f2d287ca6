/*
 * Splits an incoming byte stream into frames and routes each frame, header included, into the HHM
 * registered under its stream id. A header may arrive in pieces, so its bytes wait in pending
 * until the length from HLR.E is reached. After that, current and remaining track the body until
 * it is complete, and Reset clears all three.
 */
using System;
namespace rcp200q {
internal class HHu 	: HHO {	
private HHM current;
private int remaining;
private kDA pending;
private kev<string, HHM> streams = new kev<string, HHM>();


public  HHu()
{
    this.Reset();
}public bool uG(byte[] data)
{
   int count, offset, read;
   bool done;
if (data.Length == 0){
done = true;
}else{
count = data.Length;
offset = 0;
// J returns at the end of each frame, so the loop keeps calling it until every byte is consumed.
while ((read = this.J(data, offset, count)) > 0){
offset += read;
count -= read;
if (count == 0){
break;
}
}
done = true;
}
return done;
}

public int J(byte[] data, int offset, int count )
{
   int consumed = 0;
   int available;
   byte type;
byte[] buffered;
   int headerLength;
   byte[] header;
   int bufferedLength, needed;
HnI frame;
   string key;
if (current == null){
buffered = pending.R();
if (buffered.Length > 0 ){
available = buffered.Length + count;
type = (byte)(buffered[0] & 127);
}else{
available = count;
type = (byte)(data[offset] & 127);
}
headerLength = HLR.E(type);
// A partial header is stored whole and reported as fully consumed.
if (available < headerLength ){
pending.Ir(data, offset, count);
return  count;
}
header = new byte[headerLength];
bufferedLength = buffered.Length;
kgA.d(buffered, 0, header, 0, bufferedLength);
needed = headerLength - bufferedLength;
kgA.d(data, offset, header, bufferedLength, needed);
offset += needed;
count -= needed;
consumed += needed;
frame = HLR.f(new Hwe(header));
key = string.Concat(frame.C);
// The bound keeps header.Length + frame.k from overflowing int when the stream's buffer is sized.
if (frame.k < 0 || frame.k > int.MaxValue - header.Length){
  throw new Exception("Invalid frame body length '" + frame.k + "' for the stream id '" + frame.C + "'");
}
if (streams.ContainsKey(key)){
current = streams.P(key);
current.C(header.Length + frame.k);
current.y(header, 0, header.Length);
remaining = frame.k;
}else{
  throw new Exception("Unable to find the stream id '" + frame.C + "'");
}
}
// With a 9-byte header and a 5-byte body, a 20-byte chunk returns 14, and uG passes the last 6
// bytes to the next call.
if (remaining <= count ){
current.y(data, offset, remaining);
consumed += remaining;
this.Reset();
return  consumed;
}
current.y(data, offset, count);
remaining -= count;
return  consumed + count;
}

public void K(string key, HHM stream)
{
streams.C(key, stream);
}

public void S(string key)
{
streams.h(key);
}

private void Reset(){
this.current = null;
this.remaining = 0;
if (pending == null){
pending = new kDA();
}else{
pending.x();
}
}
}
}
