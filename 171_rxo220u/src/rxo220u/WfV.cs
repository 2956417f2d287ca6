/*
 * Joins WRI, WRt and WfQ and adds Qt, which returns a Wfh.
 */
namespace rxo220u
{
    internal interface WfV : WRI, WRt, WfQ
    {
        Wfh Qt();

    }
}
