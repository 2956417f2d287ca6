/*
 * Single void method taking a string.
 */
namespace rxo220u
{
    internal interface WcA
    {
        void tN(string input);

    }
}
