/*
 * Mt returns a cOG, so calls can be chained, and NN returns a cGY for a string and an int.
 */
namespace rxo220u
{
    internal interface cOG
    {
        cOG Mt(string input);
        cGY NN(string input, int input2);

    }
}
