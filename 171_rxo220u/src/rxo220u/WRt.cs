/*
 * Single member QD returning a byte array, inherited by WRG, WRk, WRu, WfA, WfB, WfV and WfX.
 */
namespace rxo220u
{
    internal interface WRt
    {
        byte[] QD();

    }
}
