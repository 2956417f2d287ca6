/*
 * Single void method taking a string.
 */
namespace rxo220u
{
    internal interface WcB
    {
        void te(string input);

    }
}
