/*
 * Builds on BWv and jg and adds three x overloads plus a ten-parameter Y method.
 */
namespace fn200a
{
    internal interface BWh : BWv, jg
    {
        void x(string p0, string p1, string p2, string p3);
        void x(string p0, string p1);
        void Y(string p0, string p1, long p2, string p3, string p4, string p5, string p6, string p7, bool p8, bool p9);
        void x(string p0);
    }
}
