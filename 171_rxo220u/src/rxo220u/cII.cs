/*
 * kN takes a cOY, ke takes a cMu, and JB returns a string.
 */
namespace rxo220u
{
    internal interface cII
    {
        void kN(cOY input);
        void ke(cMu input);
        string JB();

    }
}
