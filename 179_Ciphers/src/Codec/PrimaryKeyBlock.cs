/*
 * Reads two length-prefixed blocks from a stream into Body then Header and initializes the store
 * with the given name, mapping read failures to DecodeException 280.
 */
namespace Codec
{
    internal sealed class PrimaryKeyBlock : RecordStore
    {
        public PrimaryKeyBlock(DataStream stream, string name)
        {
            try
            {
                Body = new BitReader(1, stream.ReadPrefixedBytes());
                Header = new BitReader(1, stream.ReadPrefixedBytes());
            }
            catch (System.Exception)
            {
                System.Collections.Generic.IEnumerable<char> message = CollectionVisitor.DecodeString(1539194017, 13, 2, 'ô');
                throw new DecodeException(280, (string)(object)message);
            }
            Initialize(name);
        }


        static PrimaryKeyBlock() => PacketCodec.RegisterResourceResolver();
    }
}
