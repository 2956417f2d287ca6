/*
 * Declares eleven members; one takes a BFk, one a byte array with two ints, and the others take
 * single simple values or nothing.
 */
namespace fn200a
{
    internal interface BFa
    {
        void qq(int p0);
        void ql(bool p0);
        void qj(BFk p0);
        void jO();
        void qz(bool p0);
        void WW(byte[] p0, int p1, int p2);
        void Ex(int p0);
        void jY();
        void Vq();
        void lx(string p0);
        void ld(long p0);
    }
}
