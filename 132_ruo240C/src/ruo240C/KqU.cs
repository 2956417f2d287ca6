namespace ruo240C;

/// <summary>
/// Pairs a header with its payload bytes; the default constructor creates an empty header.
/// </summary>
internal class KqU
{
    public Kqm I;

    public byte[] dlt;

    public KqU()
        : this(new Kqm())
    {
    }

    public KqU(Kqm header)
    {
        I = header;
    }
}
