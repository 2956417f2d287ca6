/*
 * Every method takes a cOY and a cII, and J also takes an Af.
 */
namespace rxo220u
{
    internal interface ctB
    {
        void V(cOY input1, cII input2);
        void l(cOY input, cII input2);
        void J(cOY input1, cII input2, Af input3);
    }
}
