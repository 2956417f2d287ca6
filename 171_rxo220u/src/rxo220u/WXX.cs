/*
 * Three parameterless members, each returning an fV.
 */
namespace rxo220u
{
    internal interface WXX
    {
        fV Pv();
        fV Pu();
        fV Pk();

    }
}
