/*
 * FI returns a cGV, and MD takes a cOY.
 */
namespace rxo220u
{
    internal interface cfp
    {
        cGV FI();
        void MD(cOY input);

    }
}
