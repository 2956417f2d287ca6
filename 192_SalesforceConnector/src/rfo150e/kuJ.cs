/*
 * Iu calls d, clears L and passes a new kgq with l to fW; Lu returns empty, and jN ignores every
 * item.
 */
namespace rfo150e {
internal
class kuJ : kyT, aT, yf
{
    public
    void Iu(kfZ context)
    {
        d(context);

        kWS service=(kWS)E.OE("language.service");
        kVh connection=service.OC("_connection");

        L.Clear();
        context.fW(new kgq(), l, this);
    }

    public
    string Lu()
    {
        string result = "";
        return result;
    }

    public
    void jN(kVh item)
    {
    }
}
}
