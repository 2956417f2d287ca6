/*
 * Two x overloads and one d method; only d takes a byte array.
 */
namespace fn200a
{
    internal interface BSm
    {
        void x(int p0, string p1);
        void x(string p0, string p1, string p2, string p3);
        void d(string p0, string p1, string p2, byte[] p3);
    }
}
