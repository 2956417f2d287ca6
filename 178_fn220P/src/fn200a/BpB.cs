/*
 * Declares five methods, and C and u share the same signature: a string, a byte array and two
 * ints.
 */
namespace fn200a
{
    internal interface BpB
    {
        void C(string p0, byte[] p1, int p2, int p3);
        bool l();
        void u(string p0, byte[] p1, int p2, int p3);
        int i();
        void e(int p0, string p1, string p2);
    }
}
