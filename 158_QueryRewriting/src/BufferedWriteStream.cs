using System.IO;
using System.Data.Common;
namespace QueryRewriting{
/// A stream which buffers written data and sends it to a packet channel.
internal sealed class BufferedWriteStream:System.IO.Stream{
PacketChannel channel;
TextBuffer buffer;
/// Constructor 
internal BufferedWriteStream(PacketChannel target):base(){
buffer=new TextBuffer();
channel=target;
}
/// Writes a block of bytes to this stream using data from a byte array.
public override void Write(byte [] data, int offset, int count){
// Data builds up in buffer and is sent only once 131072 bytes are held, so small writes are
// batched into larger packets.
buffer.F(StringHelper.L(data,offset,count),count);
if(buffer.q()>=131072)
Flush();
return;
}
/// Clears all buffers for this stream and causes any buffered data to be written to the underlying device.
public override void Flush(){
// An empty buffer is never sent, so repeated flushes send nothing extra.
if(buffer.q()>0){
channel.VQJ(buffer);
buffer.v();
}
return;
}
/// Closes the current stream and releases any resources (such as sockets and file handles) associated with the current stream.
public override void Close(){
// Pending data goes out first; the cleared buffer is then passed to VQJ once more as a final,
// empty send.
Flush();
buffer.v();
channel.VQJ(buffer);
return;
}
/// Reading is not supported.
public override int Read(byte [] data, int offset, int count){
throw new As4Exception(508,"Not implemented");
}
/// Seeking is not supported.
public override long Seek(long offset, SeekOrigin origin){
throw new As4Exception(508,"Not implemented");
}
/// Setting the length is not supported.
public override void SetLength(long value){
throw new As4Exception(508,"Not implemented");
}
/// Gets a value indicating whether the current stream supports reading.
public override bool CanRead{
get{
bool b=false;
return b;
}
}
/// Gets a value indicating whether the current stream supports seeking.
public override bool CanSeek{
get{
bool b=false;
return b;
}
}
/// Gets a value indicating whether the current stream supports writing.
public override bool CanWrite{
get{
bool b=true;
return b;
}
}
/// Gets the length in bytes of the stream.
public override long Length{
get{
long length=0;
return length;
}
}
/// Gets or sets the position within the current stream.
public override long Position{
set{
}
get{
long pos=0;
return pos;
}
}
}
}
