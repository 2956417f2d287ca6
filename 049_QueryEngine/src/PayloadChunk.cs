/*
 * Holds a count and a byte array. Serialize writes Count, the data length (0 when Data is null)
 * and then the bytes, and the reader constructor reads them back in that order.
 */
namespace QueryEngine {
internal sealed class PayloadChunk {
public int Count = 0;
public byte[] Data = ByteUtil.W;
internal PayloadChunk(PacketReader reader) {
Count = reader.d();
int length = reader.d();
Data = reader.xi(length);
}
public PayloadChunk() {
Count = 0;
}
public PayloadChunk(int count, byte[] data) {
Count = count;
Data = data;
}
public byte[] Serialize() {
PacketWriter writer = new PacketWriter();writer.xk(Count);
int length = Data == null ?0 : Data.Length;
writer.xk(length);
if(length > 0)writer.g(Data);
byte[] result = writer.R();
return result;
}}}
