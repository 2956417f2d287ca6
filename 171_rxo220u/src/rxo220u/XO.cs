/*
 * Two parameterless members, each returning a bool.
 */
namespace rxo220u
{
    internal interface XO
    {
        bool IZ();
        bool HL();

    }
}
