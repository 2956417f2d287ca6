/*
 * Single void method that accepts a byte array and two ints.
 */
namespace fn200a
{
    internal interface Bpn
    {
        void Wc(byte[] p0, int p1, int p2);
    }
}
