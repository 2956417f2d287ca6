/*
 * Single method h mapping a string to a string.
 */
namespace rxo220u
{
    internal interface dB
    {
        string h(string input);

    }
}
