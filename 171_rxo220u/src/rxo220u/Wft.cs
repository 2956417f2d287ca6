/*
 * Single parameterless member QQ returning an int.
 */
namespace rxo220u
{
    internal interface Wft
    {
        int QQ();

    }
}
