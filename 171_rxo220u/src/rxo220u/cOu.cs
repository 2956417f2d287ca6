/*
 * Extends cOG with Fc, which returns a cek.
 */
namespace rxo220u
{
    internal interface cOu : cOG
    {
        cek Fc();

    }
}
