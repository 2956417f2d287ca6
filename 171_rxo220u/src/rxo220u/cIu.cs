/*
 * ko takes a string; aI and kr take a cOY, and kr returns a cfu.
 */
namespace rxo220u
{
    internal interface cIu
    {
        void ko(string input);
        void aI(cOY input1, bool input2);
        cfu kr(cOY input);

    }
}
