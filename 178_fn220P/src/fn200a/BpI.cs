/*
 * Extends Bpp with one method taking two strings and three bools.
 */
namespace fn200a
{
    internal interface BpI : Bpp
    {
        void b(string p0, string p1, bool p2, bool p3, bool p4);
    }
}
