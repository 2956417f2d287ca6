/*
 * JL returns and vc takes an int; vB takes a clS, and Js returns a JQl of clS.
 */
namespace rxo220u
{
    internal interface cXJ
    {
        int JL();
        void vc(int input);
        void vB(clS input);
        JQl<clS> Js();

    }
}
