/*
 * Two void methods, one taking an int and a string, the other a long and an int.
 */
namespace fn200a
{
    internal interface BWt
    {
        void ti(int p0, string p1);
        void tb(long p0, int p1);
    }
}
