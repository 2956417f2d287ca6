namespace ruo240C;

internal class PacketHeader
{
    public short I;

    public short u;

    public int dlu;

    public int dlv;

    public short x;

    public byte dlw;
}
