namespace ruo240C;

internal class Kqm
{
    public short I;

    public short u;

    public int dlu;

    public int dlv;

    public short x;

    public byte dlw;
}
