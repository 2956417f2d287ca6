/*
 * Single void method taking an int and a string.
 */
namespace rxo220u
{
    internal interface WSB
    {
        void oo(int input1, string input2);

    }
}
