/*
 * Single void method sL taking a cef; Sn declares the same signature.
 */
namespace rxo220u
{
    internal interface St
    {
        void sL(cef input);

    }
}
