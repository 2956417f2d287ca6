/*
 * Extends jg with seven void methods; most start with an int, and aW also carries a long, an int
 * and a byte array.
 */
namespace fn200a
{
    internal interface BWv : jg
    {
        void qs(int p0);
        void tW(int p0, string p1);
        void tH(string p0, string p1);
        void WY(int p0, string p1, string p2);
        void am(int p0, long p1, long p2, int p3);
        void qP(int p0);
        void aW(int p0, long p1, int p2, byte[] p3);
    }
}
