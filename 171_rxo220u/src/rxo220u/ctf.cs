/*
 * yP and uX take a cOA and return strings, while Jk and JM are parameterless.
 */
namespace rxo220u
{
    internal interface ctf
    {
        string yP(cOA input1, string[] input2);
        string uX(cOA input);
        string Jk();
        string JM();

    }
}
