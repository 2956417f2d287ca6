/*
 * Pairs a packet header with a byte array; the default constructor builds a new header.
 */
namespace ruo240C;

internal class KqU
{
    public PacketHeader I;

    public byte[] dlt;

    public KqU()
        : this(new PacketHeader())
    {
    }

    public KqU(PacketHeader header)
    {
        I = header;
    }
}
