using System.Data.Common;
namespace QueryRewriting{
/// The new output stream writer.
internal sealed class BufferedWriteAdapter:CipherStream{
/// Constructor for the new stream writer.
public BufferedWriteAdapter(PacketChannel channel):base(new BufferedWriteStream(channel)){
}
}
}
