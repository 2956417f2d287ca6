/*
 * Extends BWv, and through it jg, with six methods that mostly take strings; m has eleven
 * parameters, and H has seven that mix int, long and strings.
 */
namespace fn200a
{
    internal interface BpW : BWv, jg
    {
        void aH(string p0, string p1, string p2, string p3);
        void WE(int p0, int p1, bool[] p2);
        void ts(string p0, string p1);
        void m(string p0, string p1, string p2, long p3, string p4, string p5, string p6, string p7, string p8, bool p9, bool p10);
        void H(int p0, string p1, string p2, long p3, string p4, string p5, string p6);
        void tP(string p0, string p1);
    }
}
