/*
 * Single method JB, which maps a cef to a string.
 */
namespace rxo220u
{
    internal interface Spk
    {
        string JB(cef input);

    }
}
