/*
 * Single void method that takes an int and a string.
 */
namespace fn200a
{
    internal interface BSk
    {
        void E(int p0, string p1);
    }
}
