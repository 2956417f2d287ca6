/*
 * Four methods share a signature of a byte array, two ints and a bool; qc takes one string.
 */
namespace fn200a
{
    internal interface Bph
    {
        void au(byte[] p0, int p1, int p2, bool p3);
        void at(byte[] p0, int p1, int p2, bool p3);
        void aF(byte[] p0, int p1, int p2, bool p3);
        void ai(byte[] p0, int p1, int p2, bool p3);
        void qc(string p0);
    }
}
