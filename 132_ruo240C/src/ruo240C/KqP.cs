/*
 * Collects Kqi entries through l(byte[], string, string, string, bool), which copies the three
 * strings and the flag onto an entry built from the bytes, and returns them from k. Every other
 * method here has an empty body.
 */
namespace ruo240C;

internal sealed class KqP : Rl
{
    private vaG<Kqi> entries;

    public void K(byte[] data, string text1, string text2, string text3, int value1, int value2)
    {
    }

    public void l(byte[] data, string first, string second, string third, bool flag)
    {
        Kqi entry;
        // The list is created on the first add, and k returns an empty array while it is still
        // absent.
        if (entries == null)
        {
            entries = new vaG<Kqi>();
        }

        entry = new Kqi(data);
        entry.I = first;
        entry.u = second;
        entry.x = third;
        entry.H = flag;
        entries.Add(entry);
    }

    public void sF(int code, string text)
    {
    }

    public void l(string text1, int value1, string text2, int value2)
    {
    }

    public void Z(int code, string text1, string text2)
    {
    }

    public void sc(string text)
    {
    }

    public Kqi[] k()
    {
        if (entries == null)
        {
            return new Kqi[0];
        }
        Kqi[] sized = new Kqi[entries.Rl()];
        Kqi[] result = entries.S(typeof(Kqi));
        return result;
    }
}
