/*
 * Ir takes a cef, an Xl and a cOA, and cB takes nothing.
 */
namespace rxo220u
{
    internal interface Slk
    {
        void Ir(cef input1, Xl input2, cOA input3);
        void cB();

    }
}
