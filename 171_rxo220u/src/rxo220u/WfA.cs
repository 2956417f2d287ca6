/*
 * Joins WfW, WRe and WRt and adds QF, which returns a WRc.
 */
namespace rxo220u
{
    internal interface WfA : WfW, WRe, WRt
    {
        WRc QF();

    }
}
