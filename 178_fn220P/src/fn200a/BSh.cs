/*
 * Two void methods, one taking an int and a string, the other a long and an int.
 */
namespace fn200a
{
    internal interface BSh
    {
        void x(int p0, string p1);
        void d(long p0, int p1);
    }
}
