/*
 * Holds three caller-set strings, a flag, and a NEE given the constructor's bytes; f returns its
 * O().
 */
namespace ruo240C;

internal sealed class Kqi
{
    public string I;

    public string u;

    public string x;

    public bool H;

    private NEE content;

    public Kqi(byte[] data)
    {
        content = new NEE();
        content.S(data);
    }

    public string f()
    {
        string result = content.O();
        return result;
    }
}
