/*
 * Single void method that takes an int and a string.
 */
namespace fn200a
{
    internal interface BWO
    {
        void tu(int p0, string p1);
    }
}
