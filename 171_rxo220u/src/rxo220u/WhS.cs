/*
 * w takes a string, a cOA and a Whc, and Y returns a cOA array for a string and a cOA.
 */
namespace rxo220u
{
    internal interface WhS
    {
        void w(string input1, cOA input2, Whc input3);
        cOA[] Y(string input1, cOA input2);

    }
}
