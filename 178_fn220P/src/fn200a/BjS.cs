/*
 * Declares four void methods; h takes two byte arrays, each alongside strings and ints.
 */
namespace fn200a
{
    internal interface BjS
    {
        void u(int p0, string p1);
        void N(int p0, string p1, string p2, bool p3, string p4, string p5, string p6);
        void s(int p0, int p1);
        void h(byte[] p0, string p1, byte[] p2, string p3, int p4, int p5);
    }
}
