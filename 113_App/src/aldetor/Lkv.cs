/*
 * Extends Lkp with one parameterless member, aP, returning an LIg.
 */
namespace aldetor
{
    internal interface Lkv : Lkp
    {
        LIg aP();
    }
}
