/*
 * Joins WRe, WRt and WfQ and adds QP, which returns a WRc.
 */
namespace rxo220u
{
    internal interface WfX : WRe, WRt, WfQ
    {
        WRc QP();

    }
}
