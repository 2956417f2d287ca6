/*
 * Combines WRe, WRt and WRO and adds Qy, which returns a WRc.
 */
namespace rxo220u
{
    internal interface WRu : WRe, WRt, WRO
    {
        WRc Qy();

    }
}
