/*
 * Extends WRu and restates WRe, WRt and WRO, which WRu already includes, then adds six
 * WRc-returning members.
 */
namespace rxo220u
{
    internal interface WRk : WRu, WRe, WRt, WRO
    {
        WRc Qa();
        WRc QN();
        WRc Qe();
        WRc Qo();
        WRc Qr();
        WRc Qv();

    }
}
