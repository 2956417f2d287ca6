/*
 * Ia takes three strings, and Na returns a cGY for a string and an int, the same shape as cOG's
 * NN.
 */
namespace rxo220u
{
    internal interface cOO
    {
        void Ia(string input1, string input2, string input3);
        cGY Na(string input1, int input2);

    }
}
