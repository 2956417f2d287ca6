/*
 * Extends cdY, cpZ and cpG with two bool members, uW and uD.
 */
namespace rxo220u
{
    internal interface cdc : cdY, cpZ, cpG
    {
        bool uW();
        bool uD();
    }
}
