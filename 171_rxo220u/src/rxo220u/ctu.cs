/*
 * yQ takes a cOA and a string array, the same shape as ctf's yP; JJ returns a string.
 */
namespace rxo220u
{
    internal interface ctu
    {
        string yQ(cOA input1, string[] input2);
        string JJ();

    }
}
