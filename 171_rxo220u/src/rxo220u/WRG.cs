/*
 * Joins WRI, WRt and WRO and adds QH, which returns a WRc.
 */
namespace rxo220u
{
    internal interface WRG : WRI, WRt, WRO
    {
        WRc QH();

    }
}
