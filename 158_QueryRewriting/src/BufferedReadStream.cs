using System.IO;
using System.Data.Common;
namespace QueryRewriting{
/// A class which handles getting a stream of data from a packet channel.
internal sealed class BufferedReadStream:Stream{
/// <summary>
/// Bytes in data from position up to count are unread; position equal to count means the block is
/// used up and must be refilled.
/// </summary>
int position=0,count=0;
PacketChannel channel;
TextBuffer buffer;
byte [] data=new byte[131072];
/// Constructor for the input stream.
internal BufferedReadStream(PacketChannel source):base(){
buffer=new TextBuffer();
channel=source;
}
/// Read a byte of data from the packet.
public int ReadNextByte(){
int value=-1;
if(position>=count){
this.RefillBuffer();
if(count==0)return value;
}
// Masking keeps the result in 0..255 so -1 stays free as the end-of-data marker.
value=data[position++]&0xff;
return value;
}
/// See Read().
public override int Read(byte [] buf, int off, int len){
// The first byte is read on its own so that an exhausted channel returns zero.
int first=this.ReadNextByte();
if(first==-1)
return 0;
buf[off]=(byte)first;
int ret=1;
--len;
while(len>0){
if(position>=count){
this.RefillBuffer();
if(count==0)
return ret;
}
// Copy whichever is smaller: what the caller still wants or what the block still holds.
int min=len<count-position?len:count-position;
CryptoUtil.t(data,position,buf,ret+off,min);
len-=min;
position+=min;
ret+=min;
}
return ret;
}
/// Get the number of bytes left.
public int GetLengthValue(){
int length=0;
return length;
}
/// Flushing is not supported.
public override void Flush(){
throw new As4Exception(508,"Not implemented");
}
/// Seek to position (not implemented).
public override long Seek(long off, SeekOrigin orig){
throw new As4Exception(508,"Not implemented");
}
/// See Length.
/// Get the length of the input stream.
public override long Length{
get{
long length=this.GetLengthValue();
return length;
}
}
/// See SetLength().
public override void SetLength(long length){
throw new As4Exception(508,"Not implemented");
}
/// Test to see if you can read from the packet.
public override bool CanRead{
get{
bool b=true;
return b;
}
}
/// Test to see if you can seek in the stream.
public override bool CanSeek{
get{
bool b=false;
return b;
}
}
/// Test to see if you can write.
public override bool CanWrite{
get{
bool b=false;
return b;
}
}
/// See Write().
public override void Write(byte [] buf, int off, int len){
throw new As4Exception(508,"Not implemented");
}
/// See Position.
/// Get/set the position in the input stream.
public override long Position{
set{
}
get{
long pos=0;
return pos;
}
}
/// Internal method which gets the next block of data to read.
internal void RefillBuffer(){
// The index is reset before refilling, so a refill that gets no data leaves count at zero, which
// callers treat as end of data.
position=count=0;
if(buffer.q()<=0)
channel.VQb(buffer);
if(buffer.q()>0){
count=buffer.q();
// A channel block larger than the 131072-byte local array is split; the rest stays in buffer and
// is taken by later refills before the channel is asked again.
if(count>131072)
count=131072;
CryptoUtil.t(buffer.M(),0,data,0,count);
buffer.Jx(count);
}
}
}
}
