/*
 * Combines cdc, cdY, cpZ and cpG, adding uZ, which returns a JhI, and kL, which returns a JnM.
 */
namespace rxo220u
{
    internal interface cdZ : cdc, cdY, cpZ, cpG
    {
        JhI uZ();
        JnM kL();

    }
}
