/*
 * sL takes a cef with the same signature as St's sL, and ss takes a JQl of cOA.
 */
namespace rxo220u
{
    internal interface Sn
    {
        void sL(cef input);
        void ss(JQl<cOA> input);

    }
}
