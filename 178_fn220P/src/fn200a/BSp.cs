/*
 * Two void methods, one taking an int and a string, the other a long and an int.
 */
namespace fn200a
{
    internal interface BSp
    {
        void E(int p0, string p1);
        void G(long p0, int p1);
    }
}
