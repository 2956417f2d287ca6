/*
 * Joins WfW, WRI and WRt and adds Qc, which returns a WRc.
 */
namespace rxo220u
{
    internal interface WfB : WfW, WRI, WRt
    {
        WRc Qc();

    }
}
