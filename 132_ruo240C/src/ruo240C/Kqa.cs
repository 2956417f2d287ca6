namespace ruo240C;

/// <summary>
/// Runs the Niv engine in mode 2 without a key, or in mode 13 with a key, and shares one engine
/// across calls.
/// </summary>
internal sealed class Kqa
{
    private Niv engine;

    public Kqa()
    {
        engine = new Niv();
    }

    public byte[] E(byte[] data)
    {
        engine.k(2);
        engine.y(false);
        engine.G(data);
        engine.q();
        byte[] result = engine.H();
        return result;
    }

    public byte[] I(byte[] key, byte[] data)
    {
        engine.k(13);
        engine.y(false);
        engine.C(key);
        engine.G(data);
        engine.q();
        byte[] result = engine.H();
        return result;
    }
}
