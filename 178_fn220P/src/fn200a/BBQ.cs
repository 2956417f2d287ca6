/*
 * Declares five void methods that take byte arrays, strings, numbers and bool arrays; BBC extends
 * this interface.
 */
namespace fn200a
{
    internal interface BBQ
    {
        void ab(byte[] p0, string p1, long p2, int p3);
        void tY(string[] p0, bool[] p1);
        void di(string p0, int p1, int p2, string p3, bool[] p4);
        void tc(int p0, bool[] p1);
        void qE(int p0);
    }
}
