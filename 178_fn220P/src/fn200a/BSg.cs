/*
 * Declares thirteen void methods, and every one takes at least one string; x, d, a and m are each
 * overloaded and differ by parameter count or types.
 */
namespace fn200a
{
    internal interface BSg
    {
        void x(string p0);
        void d(string p0);
        void x(string p0, string p1, string p2, bool p3);
        void a(string p0);
        void x(int p0, string p1);
        void d(string p0, string[] p1);
        void m(string p0);
        void W(string p0);
        void H(string p0);
        void a(string p0, string p1);
        void d(string p0, string p1, string p2, bool p3);
        void m(string p0, string p1);
        void n(string p0);
    }
}
