/*
 * Single member QI returning a WRc, inherited by WRG, WRk and WRu.
 */
namespace rxo220u
{
    internal interface WRO
    {
        WRc QI();

    }
}
