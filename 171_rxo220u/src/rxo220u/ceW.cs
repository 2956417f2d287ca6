/*
 * Single void method ku taking a cRl.
 */
namespace rxo220u
{
    internal interface ceW
    {
        void ku(cRl input);

    }
}
