/*
 * Declares nine members that mix a byte array plus two ints, string checks, bool flags and
 * parameterless calls.
 */
namespace fn200a
{
    internal interface BFL
    {
        void la(bool p0);
        void Wq(byte[] p0, int p1, int p2);
        void lm(int p0);
        void jc();
        void jE();
        void lW(string p0);
        bool lH(string p0);
        void jV();
        bool jk();
    }
}
