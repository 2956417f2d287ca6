/*
 * Wraps a kuV created in the constructor and forwards both overrides, Im and Ch, returning its
 * results unchanged.
 */
namespace rfo150e {
internal
class kuC : ul
{
    private
    kuV inner = null;
    public
    kuC()
    {
        inner = new kuV();
    }

    public override
    klT<string> Im()
    {
        klT<string> result = inner.Im();
        return result;
    }

    public override
    string Ch(string key, bR options)
    {
        string result = inner.Ch(key,options);
        return result;
    }
}
}
