/*
 * Single member QJ returning a WfS, inherited by WfA and WfB.
 */
namespace rxo220u
{
    internal interface WfW
    {
        WfS QJ();

    }
}
