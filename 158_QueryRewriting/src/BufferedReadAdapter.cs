using System.Data.Common;
namespace QueryRewriting{
/// The new input stream reader.
internal sealed class BufferedReadAdapter:CipherStream{
/// Constructor for the new stream reader.
public BufferedReadAdapter(PacketChannel channel):base(new BufferedReadStream(channel)){
}
}
}
