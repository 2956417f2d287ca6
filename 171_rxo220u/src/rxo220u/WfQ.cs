/*
 * Single member QB returning a Wfn, inherited by WfV and WfX.
 */
namespace rxo220u
{
    internal interface WfQ
    {
        Wfn QB();

    }
}
